using AdaptivityCore;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents a stage in the Pinata Game.<br />
/// Has different parameters including Axis, Tolerance and Target which are used to created Items.
/// </summary>
[Serializable]
public class PinataStage : IAdaptivityStage
{
    [SerializeField]
    private string taskId;

    [SerializeField]
    private List<AdaptivityItem> items = new List<AdaptivityItem>();
    /// <summary>
    /// -1 means unassigned. The PoolIdx setter accepts only the first value.
    /// </summary>
    private int poolIdx = -1;

    [NonSerialized]
    string stageIdprefix = "pinatastage";

    /// <summary>
    /// Value representing where the pinata should start.<br />
    /// Value can be between -1 and 1 where 0 is the centre.
    /// </summary>
    public float TargetValue { get; set; }
    /// <summary>
    /// Axis along which the pinata will be spawned/moved.
    /// </summary>
    public AxisType AxisType { get; set; }
    /// <summary>
    /// Value representing the tolerance range.<br />
    /// How big the distance must be between target and select to be still counted as "true".
    /// </summary>
    public float Tolerance { get; set; }

    public List<AdaptivityItem> Items => items;
    private Dictionary<AbilityType, bool> wereItemsGenerated = new Dictionary<AbilityType, bool>();
    [SerializeField]
    private string guid;

    public PinataStage(AxisType axisType,
                       float tolerance = 0.3f,
                       float targetValue = 0f,
                       bool randomTarget = false)
    {
        AxisType = axisType;
        Tolerance = tolerance;
        TargetValue = randomTarget ? UnityEngine.Random.Range(-1f, 1f) : targetValue;
        foreach(AbilityType c in Enum.GetValues(typeof(AbilityType)))
        {
            wereItemsGenerated.Add(c, false);
        }
        // The id is built from the targetValue argument, so with randomTarget it does not reflect
        // the drawn TargetValue.
        TaskId = stageIdprefix + "_" + axisType + "_" + tolerance + "_" + targetValue;
        Guid = System.Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Generates a list of items for the given ability using the given difficulty, discrimination power and guessing probability functions.
    /// </summary>
    /// <param name="a">Abiltiy to generate items for. Returns the presently known items (if applicable) otherwise.</param>
    /// <param name="diffFunc">Function to used to calculate difficulty parameter of items.<br/>Uses default value if set to <see langword="null"/>.</param>
    /// <param name="discrFunc">Function to used to calculate discriminating power parameter of items. Uses default value if set to <see langword="null"/>.</param>
    /// <param name="probrFunc">Function to used to calculate guessing probability parameter of items. Uses default value if set to <see langword="null"/>.</param>
    /// <returns>An item list for the given ability.</returns>
    /// <exception cref="NotImplementedException">Thrown when the given ability does not affect one of this stages parameters.</exception>
    public List<AdaptivityItem> GenItems(AbilityType a,
                                         Func<List<float>, float> diffFunc = null,
                                         Func<List<float>, float> discrFunc = null,
                                         Func<List<float>, float> probrFunc = null)
    {
        if(a == AbilityType.PinataAll ||
           a == AbilityType.PinataX ||
           a == AbilityType.PinataY ||
           a == AbilityType.PinataZ
            )
        {
            // At most one item is added per ability. Later calls return the same list, which holds
            // items for every ability generated so far.
            if (!wereItemsGenerated[a])
            {
                AdaptivityItem item = new AdaptivityItem();
                // Wider tolerances are treated as easier to guess, with the guessing probability
                // capped at 1.
                item.GuessingProbability = Mathf.Clamp01(this.Tolerance);

                float axisDifficultyModifier = 0;
                switch (AxisType)
                {
                    case AxisType.X:
                        axisDifficultyModifier = 1;
                        break;
                    case AxisType.Y:
                        axisDifficultyModifier = 1.5f;
                        break;
                    case AxisType.Z:
                        axisDifficultyModifier = 2f;
                        break;
                    default:
                        break;
                }

                float targetValueModifier = Mathf.Abs(TargetValue);
                float weightAxis = 20;
                float weightTolerance = 78;
                float weightTarget = 2;
                // Example: X axis, tolerance 0.3, target -0.5 gives 20 + 0.7 * 78 + 0.5 * 2 =
                // 75.6. Tolerance carries most of the weight.
                item.Difficulty = (axisDifficultyModifier*weightAxis) + ((1f - this.Tolerance)*weightTolerance) + (targetValueModifier*weightTarget);
                item.DiscriminatingPower = VallelioAdaptivityManager.Instance.DefaultDiscriminationPower;
                item.Outcome = AdaptivityItem.AnswerState.NotSet;
                item.Stage = this;
                item.StageGuid = Guid;
                item.TaskId = CreateTaskId();
                items.Add(item);
                wereItemsGenerated[a] = true;
            }
            return items;
        }
        
        // Abilities other than the four Pinata ones throw.
        throw new NotImplementedException();
    }

    /// <summary>
    /// The item's parameters follow from the stage's fixed values, so there is nothing to recalculate.
    /// </summary>
    public void UpdateItemParameter(AbilityType a)
    {
    }

    public int PoolIdx
    {
        get => poolIdx;
        set
        {
            // Write-once: later assignments are ignored while an index is set.
            if (poolIdx < 0)
            {
                poolIdx = value;
            }
        }
    }

    public string TaskId
    {
        get => taskId;
        set
        {
            // Write-once: the constructor sets the id, so later assignments have no effect.
            if(taskId == null)
            {
                taskId = value;
            }
        }
    }

    public string Guid
    {
        get => guid;

        set
        {
            guid = value;
        }
    }

    private string CreateTaskId()
    {
        return TaskId + "_item";
    }
}
