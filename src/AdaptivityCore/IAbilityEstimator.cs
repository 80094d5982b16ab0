using System.Collections.Generic;

namespace AdaptivityCore
{
    /// <summary>
    /// Estimates an ability from answered items.
    /// </summary>
    public interface IAbilityEstimator
    {
        /// <summary>
        /// Estimates the ability within the bounds, starting from the given ability. Each response
        /// holds the item's discrimination (slope per unit of the ability scale), difficulty (on
        /// that scale), guessing probability and score (1 correct, 0 incorrect, 0.5 partial).
        /// </summary>
        float EstimateAbility(List<(float discrimination, float difficulty, float guessing, float score)> responses, float ability, float lowerBound, float upperBound);
    }
}
