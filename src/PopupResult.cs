/// <summary>
///     A simple enumeration containing all possible popup results.
/// </summary>
public enum PopupResult
{
    /// <summary>
    /// NONE means no answer has been given yet.
    /// </summary>
    NONE,
    YES,
    NO
}
