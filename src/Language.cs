/// <summary>
///     A simple enumeration containing all possible languages.
/// </summary>
public enum Language
{
    /// <summary>
    /// Undefined comes last as the value for no chosen language.
    /// </summary>
    English,
    German,
    Undefined
}
