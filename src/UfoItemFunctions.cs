using System.Collections.Generic;

public class UfoItemFunctions
{
	public float HumanDifficulty(List<float> parameters)
    {
		float humansCount = parameters [0];
		float xDistance = parameters [1];
		float zDistance = parameters [2];
		// Parameter indexes are fixed by the caller's layout; index 8 is read before 3 and 4.
		float humanDistance = parameters [8];
		float degree = parameters [3];
		float blocks = parameters [4];
        float hideDistanceText = parameters[7];

        // The sum below 100 must be nonzero, or the result is infinite.
        float first = 100 / (humanDistance + humansCount * 0.5f + blocks * 0.5f) + 1 * hideDistanceText;

        float colorRatio = parameters[6];

        // Example: sum 20, hideDistanceText 1, colorRatio 2 gives first 6, value 16, result 8.
        float value = first + colorRatio * 5;


        return value * 0.5f;
	}

	public float HumanDiscriminatingPower(List<float> parameters)
    {
		float humansCount = parameters [0];
		float blocks = parameters [4];

		// Always returns the manager's default power; parameters are read but not used.
		return VallelioAdaptivityManager.Instance.DefaultDiscriminationPower;
	}

	public float HumanGuessingProbability(List<float> parameters)
    {
		float humansCount = parameters [0];

		// One correct human out of humansCount; 4 humans gives 0.25, and zero gives infinity.
		return 1f / humansCount;
	}
}
