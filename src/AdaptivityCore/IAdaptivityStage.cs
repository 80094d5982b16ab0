using System;
using System.Collections.Generic;

namespace AdaptivityCore
{
    /// <summary>
    /// A stage of an item pool: it generates the items of one task for an ability.
    /// </summary>
    public interface IAdaptivityStage
    {
        /// <summary>
        /// The stage's index in the pool, set by EstimationSession.SetStagePool.
        /// </summary>
        int PoolIdx { get; set; }

        /// <summary>
        /// Generates the stage's items for the ability; null functions mean the stage's defaults.
        /// </summary>
        List<AdaptivityItem> GenItems(AbilityType a, Func<List<float>, float> difficultyFunc = null, Func<List<float>, float> discriminationFunc = null, Func<List<float>, float> guessingProbFunc = null);

        /// <summary>
        /// Recalculates the parameters of the stage's items for the ability.
        /// </summary>
        void UpdateItemParameter(AbilityType a);
    }
}
