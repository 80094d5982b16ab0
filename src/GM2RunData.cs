using System;
using UnityEngine;

/// <summary>
/// Run data of the dart game (mode 2). Outside adaptivity the board starts with MinPieces pieces
/// and MinRings rings and gets harder in the rounds listed in the Increase and Reduce arrays.
/// </summary>
[Serializable]
public class GM2RunData : BaseRunData
{
    [SerializeField]
    private int minPieces = 3, minRings = 1;
    [SerializeField]
    private int maxLives = 3;
    /// <summary>
    /// Seconds per round at the start; each round listed in reduceTime takes timeReduction off.
    /// </summary>
    [SerializeField]
    private float maxTime = 10f, timeReduction = 1f;
    /// <summary>
    /// Round numbers, ascending, in which a piece or ring is added or the time is reduced.
    /// </summary>
    [SerializeField]
    private int[] increasePieces = { 3, 6, 9 }, increaseRings = { 5, 10 }, reduceTime = { 4, 8, 12 };
    /// <summary>
    /// 3D only: the round in which the 2x2x2 arena becomes 3x3x3; a leading 0 starts with 3x3x3.
    /// Must not be empty.
    /// </summary>
    [SerializeField]
    private int[] increaseCubes = { 5 };

    public GM2RunData() : base(AxisType.XY)
    {
    }

    public override int GameModeNumber => 2;
    public override string GameModeName => LanguageHelper.GetText("practiceMenu_DartGame");
    /// <summary>
    /// XY plays the 2D board, XYZ the 3D cubes.
    /// </summary>
    public override AxisType[] XAxisTypeValues => new AxisType[] { AxisType.XY, AxisType.XYZ };

    public int MinPieces { get => minPieces; }
    public int MinRings { get => minRings; }
    public int MaxLives { get => maxLives; }
    public float MaxTime { get => maxTime; }
    public float TimeReduction { get => timeReduction; }
    public int[] IncreasePieces { get => increasePieces; }
    public int[] IncreaseRings { get => increaseRings; }
    public int[] ReduceTime { get => reduceTime; }
    public int[] IncreaseCubes { get => increaseCubes; }

    /// <summary>
    /// The score is the number of hits. Values: hits, rounds, lives lost.
    /// </summary>
    public void SetValues(int hits, int rounds, int livesLost)
    {
        ScoreOfRun = hits;
        Values = new string[] { hits.ToString(), rounds.ToString(), livesLost.ToString() };
    }
}
