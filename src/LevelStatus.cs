public enum LevelStatus
{
    /// <summary>
    /// Lowercase members; the names are kept as they stand.
    /// </summary>
    locked, unlocked, completed
}
