namespace AdaptivityCore
{
    /// <summary>
    /// The abilities an estimation session measures. The values are stored (window folders, session
    /// file extensions, JSON) and used as array indices, so they are distinct, not negative and must
    /// stay stable. SubmarineStage accepts only the values 18 to 21.
    /// </summary>
    public enum AbilityType
    {
        Default = 0,
        DISTANCE = 1,
        Dexterity = 2,
        Time = 3,
        SelectX = 4,
        SelectY = 5,
        SelectZ = 6,
        SelectXY = 7,
        SelectXZ = 8,
        SelectYZ = 9,
        SelectXYZ = 10,
        GameShell = 11,
        GameShellX = 12,
        GameShellY = 13,
        GameShellZ = 14,
        GameShellXY = 15,
        GameShellXZ = 16,
        GameShellZY = 17,
        SubmarineAxisXYTime = 18,
        SubmarineAxisXZTime = 19,
        SubmarineAxisZYTime = 20,
        SubmarineAxisXYZTime = 21,
        PinataAll = 22,
        PinataX = 23,
        PinataY = 24,
        PinataZ = 25,
        Ufo = 26,
        ufo2d = 27,
        ufo3d = 28,
        ufo4d = 29
    }
}
