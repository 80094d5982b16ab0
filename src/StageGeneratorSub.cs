/*
 * Builds, on first request, a list holding one SubmarineStage made from the reference size and
 * axis type, and caches it so every later GenerateStages call returns that same list instance.
 */
using System.Collections.Generic;
using AdaptivityCore;
using Game_Modes.SubmarineGame.Adaptivity;

/// <summary>
/// Generates all the stages for an SubmarineGame game mode.
/// </summary>
public class StageGeneratorSub : IStageGenerator
{
    private readonly float referenceSize;
    private readonly AxisType axisType;

    private List<IAdaptivityStage> stages;

    public StageGeneratorSub(float referenceSize, AxisType axisType)
    {
        this.referenceSize = referenceSize;
        this.axisType = axisType;
    }

    public List<IAdaptivityStage> GenerateStages()
    {
        if (this.stages == null)
        {
            var stage1 = new SubmarineStage(this.referenceSize, this.axisType);
            this.stages = new List<IAdaptivityStage> {stage1};
        }

        return this.stages;
    }
}
