using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Run data of the UFO game (mode 100), played on the XZ plane.
/// </summary>
[Serializable]
public class UfoRunData : BaseRunData
{
    /// <summary>
    /// 0 draws a random seed for the city and the humans.
    /// </summary>
    [SerializeField]
    private int seed;
    /// <summary>
    /// Number of human colours, 1 to 5.
    /// </summary>
    [SerializeField]
    private int humanGroups = 5;
    /// <summary>
    /// Seconds per game.
    /// </summary>
    [SerializeField]
    private float maxPlayTime = 120f;
    /// <summary>
    /// Adaptive mode: distances below which a human's distance text is hidden, from the minimum
    /// in steps up to the maximum.
    /// </summary>
    [SerializeField]
    private float textMaxDistance = 10f, textDistanceStep = 2f, textMinDistance = 4f;
    /// <summary>
    /// Adaptive mode: humans per colour. StageGeneratorUfo2D drops colours from the end and reads
    /// the keys by position, so the order must follow its mesh order: red, yellow, dark blue,
    /// light blue, green. Not saved by JsonUtility.
    /// </summary>
    private Dictionary<string, int> humanColorDistribution = new Dictionary<string, int>()
    {
        { "redHumans", 3 },
        { "yellowHumans", 3 },
        { "darkBlueHumans", 3 },
        { "lightBlueHumans", 3 },
        { "greenHumans", 3 }
    };

    public UfoRunData() : base(AxisType.XZ)
    {
    }

    public override int GameModeNumber => 100;
    public override string GameModeName => LanguageHelper.GetText("practiceMenu_UfoGame");
    public override AxisType[] XAxisTypeValues => new AxisType[] { AxisType.XZ };

    public int Seed { get => seed; }
    public int HumanGroups { get => humanGroups; }
    public float MaxPlayTime { get => maxPlayTime; }
    public float TextMaxDistance { get => textMaxDistance; }
    public float TextDistanceStep { get => textDistanceStep; }
    public float TextMinDistance { get => textMinDistance; }
    public Dictionary<string, int> HumanColorDistribution { get => humanColorDistribution; }

    /// <summary>
    /// The score is the number of humans caught. Values: caught, wrong humans, seed.
    /// </summary>
    public void SetValues(int caughtHumans, int wrongHumans, int seed)
    {
        ScoreOfRun = caughtHumans;
        Values = new string[] { caughtHumans.ToString(), wrongHumans.ToString(), seed.ToString() };
    }
}
