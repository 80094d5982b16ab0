using System;
using UnityEngine;

/// <summary>
/// Run data of the pinata game (mode 5), played on one axis.
/// </summary>
[Serializable]
public class PinataRunData : BaseRunData
{
    /// <summary>
    /// Hit tolerance outside adaptivity, in the game's normalised units (targets lie in -1 to 1).
    /// </summary>
    [SerializeField]
    private float tolerance = 0.3f;

    public PinataRunData() : base(AxisType.X)
    {
    }

    public override int GameModeNumber => 5;
    public override string GameModeName => LanguageHelper.GetText("practiceMenu_PinataGame");
    public override AxisType[] XAxisTypeValues => new AxisType[] { AxisType.X, AxisType.Y, AxisType.Z };

    public float Tolerance { get => tolerance; }

    /// <summary>
    /// The score is the pinata score. Values: hits, rounds, score.
    /// </summary>
    public void SetValues(int hits, int maxRounds, int score)
    {
        ScoreOfRun = score;
        Values = new string[] { hits.ToString(), maxRounds.ToString(), score.ToString() };
    }
}
