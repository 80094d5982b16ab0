/*
 * Computes difficulty, discrimination power and guessing probability for a human item from a
 * parameter list indexed by UfoStage2D.Ufo2DStageParamIndices.
 */
using System.Collections.Generic;

public class UfoItemFunctions
{
	public float HumanDifficulty(List<float> parameters)
    {
		float humansCount = parameters[(int)UfoStage2D.Ufo2DStageParamIndices.HUMAN_COUNT];
		float xDistance = parameters[(int)UfoStage2D.Ufo2DStageParamIndices.X_DISTANCE];
		float zDistance = parameters[(int)UfoStage2D.Ufo2DStageParamIndices.Z_DISTANCE];
		float humanDistance = parameters[(int)UfoStage2D.Ufo2DStageParamIndices.HUMAN_DISTANCE];
		float degree = parameters[(int)UfoStage2D.Ufo2DStageParamIndices.DEGREE];
		float blocks = parameters[(int)UfoStage2D.Ufo2DStageParamIndices.BLOCKS];
        float hideDistanceText = parameters[(int)UfoStage2D.Ufo2DStageParamIndices.HIDE_DISTANCE_TEXT];

        // The part before the plus falls as distance, human count and blocks grow; a denominator
        // of 0 gives infinity under float division.
        float first = 100 / (humanDistance + humansCount * 0.5f + blocks * 0.5f) + 1 * hideDistanceText;

        float colorRatio = parameters[(int)UfoStage2D.Ufo2DStageParamIndices.COLOR_RATIO];

        // Example: sum 20, hideDistanceText 1, colorRatio 2 gives first 6, value 16, result 8.
        float value = first + colorRatio * 5;


        return value * 0.5f;
	}

	public float HumanDiscriminatingPower(List<float> parameters)
    {
		float humansCount = parameters[(int)UfoStage2D.Ufo2DStageParamIndices.HUMAN_COUNT];
		float blocks = parameters[(int)UfoStage2D.Ufo2DStageParamIndices.BLOCKS];

		// Returns the shared default from VallelioAdaptivityManager.Instance whatever the
		// parameters are.
		return VallelioAdaptivityManager.Instance.DefaultDiscriminationPower;
	}

	public float HumanGuessingProbability(List<float> parameters)
    {
		float humansCount = parameters[(int)UfoStage2D.Ufo2DStageParamIndices.HUMAN_COUNT];

		// Four humans give 0.25; a count of 0 gives infinity under float division.
		return 1f / humansCount;
	}
}
