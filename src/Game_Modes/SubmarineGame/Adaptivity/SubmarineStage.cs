/*
 * Builds and caches the adaptivity items for one submarine stage. These items are circular
 * checkpoints laid on a grid over a square, or over a cube for XYZ, whose side comes from the
 * reference size. The constructor fixes the size and axis type and rejects single-axis types.
 * GenItems fills the items list on its first call and returns that same list afterwards. Each
 * checkpoint takes its difficulty, discriminating power and guessing probability from the supplied
 * functions, or from the SubItemFunctions defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AdaptivityCore;
using UnityEngine;

namespace Game_Modes.SubmarineGame.Adaptivity
{
    [Serializable]
    public class SubmarineStage : IAdaptivityStage
    {
        /// <summary>
        /// GenItems accepts an ability only if its numeric value lies in this inclusive range, so
        /// these members must stay in order in AbilityType.
        /// </summary>
        private const int FirstSupportedAbility = (int)AbilityType.SubmarineAxisXYTime;
        private const int LastSupportedAbility = (int)AbilityType.SubmarineAxisXYZTime;

        /// <summary>
        /// Set only in the constructor and true just for XYZ, which adds the loop over z.
        /// </summary>
        private readonly bool is3D;
        [SerializeField] private float referenceSize;

        [SerializeField] private AxisType axisType;

        [SerializeField] private string guid;

        [SerializeField] private string taskId;
        [SerializeField] private List<AdaptivityItem> items = new List<AdaptivityItem>();

        /// <summary>
        /// Number of grid steps per side; with referenceSize 11 the side is 10 and each step is 1.
        /// </summary>
        [SerializeField] private int sliceCount = 10;

        /// <summary>
        /// A value of -1 means no pool index has been assigned yet; see the one-time setter below.
        /// </summary>
        [SerializeField] private int poolIdx = -1;

        private string stageIdprefix = "submarinestage";

        public SubmarineStage(float referenceSize, AxisType axisType)
        {
            taskId = stageIdprefix + "_" + referenceSize + "_" + axisType;
            Guid = System.Guid.NewGuid().ToString();
            this.referenceSize = referenceSize;
            this.axisType = axisType;
            is3D = axisType == AxisType.XYZ;
            // Only XY, XZ, ZY and XYZ pass this check; X, Y and Z throw.
            if (!is3D && axisType != AxisType.XY && axisType != AxisType.XZ && axisType != AxisType.ZY)
                throw new InvalidEnumArgumentException("The AxisType " + axisType + " is not supported for the Submarine Game Mode!");
        }

        public string TaskId
        {
            get { return taskId; }
            set { taskId = value; }
        }

        public int PoolIdx
        {
            get { return poolIdx; }
            set
            {
                // The index can be assigned only while it is still negative, and later assignments
                // are silently ignored.
                if (poolIdx < 0)
                    poolIdx = value;
            }
        }

        public float ReferenceSize => referenceSize;

        public List<AdaptivityItem> Items => items;

        public int SliceCount => sliceCount;

        public string Guid
        {
            get => guid;
            set => guid = value;
        }

        public List<AdaptivityItem> GenItems(AbilityType ability, Func<List<float>, float> difficultyFunc = null,
            Func<List<float>, float> discriminationFunc = null, Func<List<float>, float> guessingProbFunc = null)
        {
            int abilityIndex = (int)ability;
            bool isSupported = abilityIndex >= FirstSupportedAbility && abilityIndex <= LastSupportedAbility;

            if (!isSupported)
                throw new InvalidEnumArgumentException("The ability type " + ability + " is not supported!");

            // A non-empty list is returned as it is, so functions passed on later calls have no
            // effect.
            if (items != null && items.Any())
                return items;
            
            difficultyFunc ??= SubItemFunctions.Difficulty;
            discriminationFunc ??= SubItemFunctions.DiscriminationFunction;
            guessingProbFunc ??= SubItemFunctions.GuessingProbability;


            // For example, referenceSize 11 gives side 10, limits -5 and 5 and slice 1, so x and y
            // each step through -5, -4 … 4, which is ten values, and the upper limit is excluded.
            float sideLength = referenceSize - 1.0f;
            float negativeLimit = -0.5f * sideLength;
            float positiveLimit = 0.5f * sideLength;
            float sliceSize = sideLength / sliceCount;

            float[] radii = { 0.5f, 1.5f, 2.5f };

            for (float x = negativeLimit; x < positiveLimit; x += sliceSize)
            {
                for (float y = negativeLimit; y < positiveLimit; y += sliceSize)
                {
                    if (is3D)
                    {
                        for (float z = negativeLimit; z < positiveLimit; z += sliceSize)
                        {
                            // Radii are tried from smallest to largest. Once a coordinate's
                            // absolute value is below a radius, larger radii fail too, so the loop
                            // stops. At x=-2, y=-5, radii 0.5 and 1.5 are added, and 2.5 stops the
                            // loop.
                            foreach (var radiusSize in radii)
                            {
                                if (Math.Abs(x) < radiusSize || Math.Abs(y) < radiusSize || Math.Abs(z) < radiusSize)
                                    break;

                                var newElement = InitCheckpoint(difficultyFunc, discriminationFunc, guessingProbFunc, x,
                                    y, z, radiusSize, negativeLimit, positiveLimit, sliceSize);

                                items.Add(newElement);
                            }
                        }
                    }
                    else
                    {
                        foreach (var radiusSize in radii)
                        {
                            if (Math.Abs(x) < radiusSize || Math.Abs(y) < radiusSize)
                                break;

                            // The 2D case always passes z as 0, whichever of XY, XZ or ZY the
                            // stage uses.
                            var newElement = InitCheckpoint(difficultyFunc, discriminationFunc, guessingProbFunc, x, y, 0,
                                radiusSize, negativeLimit, positiveLimit, sliceSize);

                            items.Add(newElement);
                        }
                    }
                }
            }

            return items;
        }

        public void UpdateItemParameter(AbilityType a)
        {
            // Always throws; item parameters are set only when GenItems creates the items.
            throw new InvalidOperationException();
        }

        private AdaptivityCheckpoint InitCheckpoint(Func<List<float>, float> difficultyFunc,
            Func<List<float>, float> discriminationFunc,
            Func<List<float>, float> guessingProbFunc, float x, float y, float z, float radiusSize, float negativeLimit,
            float positiveLimit, float sliceSize)
        {
            // Each function gets its own copy of the arguments: slice count, x, y, z and radius,
            // in that order.
            var args = new float[] { sliceCount, x, y, z, radiusSize };
            var newElement = new AdaptivityCheckpoint(x, y, z, radiusSize)
            {
                Difficulty = difficultyFunc(new List<float>(args)),
                DiscriminatingPower = discriminationFunc(new List<float>(args)),
                GuessingProbability = guessingProbFunc(new List<float>(args)),
                Stage = this,
                StageGuid = Guid,
                Outcome = AdaptivityItem.AnswerState.Undefined
            };
            // The task id encodes position, grid limits, slice size, radius and dimension,
            // appended to the stage's own task id.
            newElement.TaskId = taskId + "_checkpoint_" + x + "_" + y + "_" + z + "_" +
                                negativeLimit + "_" + positiveLimit + "_" + sliceSize + "_" + radiusSize + "_" + is3D;
            return newElement;
        }
    }
}
