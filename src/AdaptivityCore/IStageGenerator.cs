using System.Collections.Generic;

namespace AdaptivityCore
{
    /// <summary>
    /// Builds the stages of an item pool.
    /// </summary>
    public interface IStageGenerator
    {
        List<IAdaptivityStage> GenerateStages();
    }
}
