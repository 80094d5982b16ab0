using System;
using UnityEngine;

/// <summary>
/// Run data of the submarine game (mode 1). The score is the time needed, so lower is better.
/// </summary>
[Serializable]
public class SubmarineGameRunData : BaseRunData
{
    [SerializeField]
    private int maxLives = 3;
    /// <summary>
    /// Seconds the light can be used.
    /// </summary>
    [SerializeField]
    private float maxCameraCharge = 10f;

    public SubmarineGameRunData() : base(AxisType.XY)
    {
    }

    public override int GameModeNumber => 1;
    public override string GameModeName => LanguageHelper.GetText("practiceMenu_SubmarineGame");
    public override bool SortAscending => true;
    /// <summary>
    /// The 2D scene plays XY, XZ and ZY; XYZ loads the 3D scene. Single axes are not supported.
    /// </summary>
    public override AxisType[] XAxisTypeValues => new AxisType[] { AxisType.XY, AxisType.XZ, AxisType.ZY, AxisType.XYZ };

    public int MaxLives { get => maxLives; }
    public float MaxCameraCharge { get => maxCameraCharge; set => maxCameraCharge = value; }

    /// <summary>
    /// Values: time needed and camera charge left, rounded to two decimals, and lives lost.
    /// </summary>
    public void SetValues(float timeNeeded, int livesLost, float cameraChargeLeft)
    {
        ScoreOfRun = timeNeeded;
        Values = new string[] { Math.Round(timeNeeded, 2).ToString(), livesLost.ToString(), Math.Round(cameraChargeLeft, 2).ToString() };
    }
}
