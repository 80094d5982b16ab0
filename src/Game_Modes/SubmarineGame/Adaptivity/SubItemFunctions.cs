/*
 * Scores a checkpoint from a flat float list read by the positions in ParamIndexes: slice count,
 * then x, y, z and radius size, so callers must pass at least five entries in that order.
 * Difficulty grows exponentially with the absolute coordinates, is lowered for each coordinate at
 * zero and is scaled by the radius size. GuessingProbability is one over the slice count raised to
 * the number of nonzero coordinates, scaled by the same radius factors. DiscriminationFunction
 * returns the default value held by the VallelioAdaptivityManager instance.
 */
using System;
using System.Collections.Generic;

namespace Game_Modes.SubmarineGame.Adaptivity
{
    /// <summary>
    /// Implements formulations of possible functions mentioned in CPT formulation.
    /// </summary>
    public abstract class SubItemFunctions
    {
        /// <summary>
        /// Coordinates whose absolute value is below this count as zero in Difficulty, and only
        /// those above it count in Dimensionality.
        /// </summary>
        private const float FloatComparisonThreshold = 0.000001f;

        #region CPT essentials definition, utility enum, constant

        public enum ParamIndexes { SLICE_COUNT, X, Y, Z, RADIUSSIZE };

        #endregion

        #region CPT essential items methods

        public static float Difficulty(List<float> args)
        {
            float x = args[(int)ParamIndexes.X];
            float y = args[(int)ParamIndexes.Y];
            float z = args[(int)ParamIndexes.Z];
            float radiusSize = args[(int)ParamIndexes.RADIUSSIZE];
            float xCoord = Math.Abs(x);
            float yCoord = Math.Abs(y);
            float zCoord = Math.Abs(z);

            // A coordinate at zero still adds 2^0 = 1 here, so it is counted again below through
            // the flatness coefficient.
            float dimDifficulty = (float)(Math.Pow(2, xCoord) + Math.Pow(2, yCoord) + Math.Pow(2, zCoord));

            float[] checkpointCoordinates = {xCoord, yCoord, zCoord};

            float flatnessCoefficient = 1;
            float numberOfZeroElements = 0;
            foreach (float coordinate in checkpointCoordinates)
            {
                if (coordinate < FloatComparisonThreshold)
                {
                    numberOfZeroElements = numberOfZeroElements + 1;
                }
            }

            // True whenever at least one coordinate is zero; each zero takes 0.3 off, so three
            // zeros leave a coefficient of 0.1.
            if (numberOfZeroElements > FloatComparisonThreshold)
            {
                flatnessCoefficient = flatnessCoefficient - 0.3f * numberOfZeroElements;
            }

            // Only these exact radius values change the result, with the smallest radius scaled up
            // most; any other radius keeps a factor of 1. For x=1, y=0, z=2 and radius 0.5:
            // 2+1+4=7, one zero gives 0.7, and 0.7*7*1.25 = 6.125.
            if (radiusSize == 0.5f)
            {
                return (flatnessCoefficient * (dimDifficulty)) * 1.25f;
            }
            if (radiusSize == 1.5f)
            {
                return (flatnessCoefficient * (dimDifficulty)) * 1f;
            }
            if (radiusSize == 2.5f)
            {
                return (flatnessCoefficient * (dimDifficulty)) * 0.75f;
            }
            return (flatnessCoefficient * dimDifficulty);
        }
        #endregion

        #region CPT non essentials items
        /*The values are based on the elements that should be recalculated at the runtime in the final game*/

        public static float GuessingProbability(List<float> args)
        {
            int dimensionality = Dimensionality(args);
            float radiusSize = args[(int)ParamIndexes.RADIUSSIZE];
            // For slice count 4, two nonzero coordinates and radius 2.5: 1/4^2 = 0.0625, times
            // 0.75 gives 0.046875. With all coordinates zero the power is 0, so the base value is
            // 1.
            if (radiusSize == 0.5f)
            {
                return (float)(1 / Math.Pow(args[(int)ParamIndexes.SLICE_COUNT], dimensionality) * 1.25);
            }
            if (radiusSize == 1.5f)
            {
                return (float)(1 / Math.Pow(args[(int)ParamIndexes.SLICE_COUNT], dimensionality)) * 1f;
            }
            if (radiusSize == 2.5f)
            {
                return (float)(1 / Math.Pow(args[(int)ParamIndexes.SLICE_COUNT], dimensionality)) * 0.75f;
            }
            return (float)(1 / Math.Pow(args[(int)ParamIndexes.SLICE_COUNT], dimensionality));
        }

        public static float DiscriminationFunction(List<float> args)
        {
            return VallelioAdaptivityManager.Instance.DefaultDiscriminationPower;
        }

        private static int Dimensionality(List<float> args)
        {
            int result = 0;
            float x = args[(int)ParamIndexes.X];
            float y = args[(int)ParamIndexes.Y];
            float z = args[(int)ParamIndexes.Z];
            foreach (float item in new float[] { x, y, z })
            {
                if (Math.Abs(item) > FloatComparisonThreshold)
                {
                    result += 1;
                }
            }
            return result;
        }

        #endregion


    }
}
