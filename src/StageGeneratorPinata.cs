/*
 * Builds the whole pinata stage pool as a grid: each axis, tolerances from 0.05 up to 1 in steps
 * of 0.05, and targets from -1 up to 1 in steps of 0.1.
 */
using AdaptivityCore;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Responsible to create the stages for the Pinata Minigame.
/// </summary>
public class StageGeneratorPinata : IStageGenerator
{

    private float stepSize = .1f;
    private float minTolerance = .05f;
    private float maxTolerance = 1f;
    private float stepSizeTolerance = .05f;
    public List<IAdaptivityStage> GenerateStages()
    {
        List<IAdaptivityStage> stages = new List<IAdaptivityStage>();
        List<AxisType> axisTypes = new List<AxisType>();
        axisTypes.Add(AxisType.X);
        axisTypes.Add(AxisType.Y);
        axisTypes.Add(AxisType.Z);
        foreach (var a in axisTypes)
        {
            for (float t = minTolerance; t <= maxTolerance; t += stepSizeTolerance)
            {
                for(float i=-1;i<=1;i+=stepSize)
                {
                    // Stages are built with randomTarget false, so every call produces the same
                    // targets and tolerances; only each stage's Guid differs.
                    PinataStage s = new PinataStage(a,t,i,false);
                    stages.Add(s);
                }
            }
        }
        return stages;
    }
}
