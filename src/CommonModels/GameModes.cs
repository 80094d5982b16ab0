namespace CommonModels
{
    /// <summary>
    /// The game mode numbers that BaseRunData.GameModeNumber returns and scene names are built from.
    /// </summary>
    public enum GameModes
    {
        Submarine = 1,
        /// <summary>
        /// The dart game, whose results are GM2RunData.
        /// </summary>
        SubmarineTimeTrial = 2,
        Pinata = 5,
        ShellGame = 42,
        UFO = 100
    }
}
