using System.Collections.Generic;
using UnityEngine;

public class DartItemFunctions
{
    

    #region Const Variables
    /// <summary>
    /// Not initialized, so it is 0 and the distance term has no effect; only the angle term changes
    /// the divisor.
    /// </summary>
    private float distanceWeightArb;
    private float degreeWeightArb = 0.05f;
    private float divisorWeightArb = 0.6f;
    #endregion
    #region Calculate Parameters for DartboardAdaptivity
    /// <summary>
    /// Calculates the Difficulty for the Dartboard stage and should have the range [-3,3]
    /// </summary>
    /// <param name="parameters">
    /// Needed params: PIECES, RINGS, X_POSITION, Y_POSITION, DEGREE 
    /// </param>
    /// <returns></returns>
    public float DartboardDiffculty(List<float> parameters)
    {
        float goalPosX = parameters[(int)Dartboard2D.Dartboard2DStageParamIndices.X_POSITION];
        float goalPosY = parameters[(int)Dartboard2D.Dartboard2DStageParamIndices.Y_POSITION];
        float numOfRings = parameters[(int)Dartboard2D.Dartboard2DStageParamIndices.RINGS];
        float numOfPieces = parameters[(int)Dartboard2D.Dartboard2DStageParamIndices.PIECES];
        float dartDegree = parameters[(int)Dartboard2D.Dartboard2DStageParamIndices.DEGREE];

        var distanceFromCenter = Mathf.Sqrt(goalPosX * goalPosX + goalPosY * goalPosY);
        // Distance of the angle from the nearest multiple of 90, in 0 to 45, for example 100 gives
        // 10 and 80 gives 10.
        var subDegree = dartDegree % 90;
        if (subDegree >= 45) subDegree = 90 - subDegree;

        // Example: 2 rings, 4 pieces gives 2^1.2 * 4 ≈ 9.19; at 30 degrees the subtraction adds
        // 0.6 * 1.5 = 0.9, so the result is about 10.09. The documented [-3,3] range is not
        // enforced.
        var dividend = Mathf.Pow(numOfRings, 1.2f) * numOfPieces;
        var divisor = (divisorWeightArb * ((distanceWeightArb * distanceFromCenter) - (subDegree * degreeWeightArb)));

        float difficulty = dividend - divisor;

        return difficulty;
    }

    /// <summary>
    /// Calculates the Discriminatin-Power for the Dartboard stage, results should have the range [0,2]
    /// </summary>
    /// <param name="parameters">
    /// Not needed for calculation, since its the default value its not determined for this.
    /// </param>
    /// <returns>Default discriminating power from the VallelioAdaptivityManager</returns>
    public float DartboardDiscriminatingPower(List<float> parameters)
    {
        return VallelioAdaptivityManager.Instance.DefaultDiscriminationPower;
    }

    /// <summary>
    /// Calculates the Guessing-Probability for the Dartboard stage, results should have the range [0,1]
    /// </summary>
    /// <param name="parameters">
    /// Needed params: PIECES, RINGS
    /// </param>
    /// <returns></returns>
    public float DartboardGuessingProbability(List<float> parameters)
    {
        float rings = parameters[(int)Dartboard2D.Dartboard2DStageParamIndices.RINGS];
        float pieces = parameters[(int)Dartboard2D.Dartboard2DStageParamIndices.PIECES];

        // Chance of hitting one of pieces × rings equal fields at random, for example 3 × 1 gives
        // 1/3. Zero pieces or rings gives infinity.
        float guess = 1 / (pieces * rings);

        return guess;
    }
    #endregion
}
