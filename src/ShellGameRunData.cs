using System;
using UnityEngine;

/// <summary>
/// Run data of the shell game (mode 42).
/// </summary>
[Serializable]
public class ShellGameRunData : BaseRunData
{
    [SerializeField]
    private int maxLives = 3;

    public ShellGameRunData() : base(AxisType.X)
    {
    }

    public override int GameModeNumber => 42;
    public override string GameModeName => LanguageHelper.GetText("practiceMenu_ShellGame");
    /// <summary>
    /// The shells are laid out along every axis combination; all play in the same scene.
    /// </summary>
    public override AxisType[] XAxisTypeValues => new AxisType[] { AxisType.X, AxisType.Y, AxisType.Z, AxisType.XY, AxisType.XZ, AxisType.ZY, AxisType.XYZ };

    public int MaxLives { get => maxLives; }

    /// <summary>
    /// Values: the score.
    /// </summary>
    public void SetValues(int score)
    {
        ScoreOfRun = score;
        Values = new string[] { score.ToString() };
    }
}
