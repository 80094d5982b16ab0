/// <summary>
///     Enum that tells whose position is sent to the <see cref="PDManager" />.
/// </summary>
public enum Address
{
    /// <summary>
    /// Whether a position is the player's or the target's.
    /// </summary>
    Player,
    Target
}
