/// <summary>
///     An enumeration of all possible ranks.
/// </summary>
public enum Rank
{
    /// <summary>
    /// Ranks in ascending order from Novice to Master.
    /// </summary>
    Novice,
    Beginner,
    Advanced,
    Master
}
