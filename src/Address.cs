/// <summary>
///     Enum that stores all possible choices of the <see cref="BaseChoice{T}" />.
/// </summary>
public enum Address
{
    /// <summary>
    /// Whether a choice refers to the player or the target.
    /// </summary>
    Player,
    Target
}
