namespace AdaptivityCore
{
    /// <summary>
    /// Rates how much an item tells about an ability; the session serves the item rated highest.
    /// </summary>
    public interface IInformationCriteria
    {
        /// <summary>
        /// The information of an item with the given parameters at the ability. The difficulty is
        /// on the ability's scale and the discrimination is the slope per unit of that scale.
        /// </summary>
        float GetInformation(float ability, float discrimination, float difficulty, float guessing);
    }
}
