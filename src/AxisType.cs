/// <summary>
///     Enum which defines all possible axis combinations.
/// </summary>
[System.Serializable]
public enum AxisType
{
    /// <summary>
    /// Single-axis values exist, but the submarine stage rejects them.
    /// </summary>
    X,
    Y,
    Z,
    XY,
    XZ,
    ZY,
    XYZ
}
