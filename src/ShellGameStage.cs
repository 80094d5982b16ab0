using AdaptivityCore;
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * @brief   Class defining a stage for the shell game pool
 */
[Serializable]
internal class ShellGameStage : IAdaptivityStage
{

    /// <summary>
    /// Flags recording which item sets this stage has already generated.
    /// </summary>
    private Abilities abilitiesReady = Abilities.none;

    [SerializeField]
    private string taskId;

    [SerializeField]
    private string guid;
    /// <summary>
    ///     Shuffle methods available in the shell game minigame.
    /// </summary>
    public enum ShuffleMethod { slow, fast, instant }

    [SerializeField]
    public ShuffleMethod StageShuffleMethod { get; private set; }

    /// <summary>
    /// Moons on the Z axis weigh 1.5 times as much as X or Y.
    /// </summary>
    static (float, float, float) difficultiesAxes = (1f, 1f, 1.5f);

    private int swapAmount;
    private float swapDelay;
    private float shuffleStartTime;
    private float shuffleSpeed;

    /**
     * Represents the config of stage, already in the optimal format for AdaptivityManager
     */
    [SerializeField]
    private List<AdaptivityItem> items = new List<AdaptivityItem>();
    [SerializeField]
    private int poolIdx = -1;

    private string stageIdprefix = "shellstage";

    /// <summary>
    /// Initializes a stage for the shell game.
    /// </summary>
    /// <param name="x">Moon amount on the x axis.</param>
    /// <param name="y">Moon amount on the y axis.</param>
    /// <param name="z">Moon amount on the z axis.</param>
    /// <param name="swapAmount">Amount of swaps during shuffling.</param>
    /// <param name="swapDelay">Delay between swaps during shuffling.</param>
    /// <param name="shuffleStartTime">Time until shuffling starts.</param>
    public ShellGameStage(int x, int y, int z, int swapAmount, float swapDelay, float shuffleStartTime)
    {
        X = x;
        Y = y;
        Z = z;
        this.swapAmount = swapAmount;
        this.swapDelay = swapDelay;
        this.shuffleStartTime = shuffleStartTime;
        //XYZ_SasD?_SstD?
        this.taskId = stageIdprefix + "_x_" + x + "_y_" + y + "_z_" + z + "_sa_" + swapAmount + "_sd_" + swapDelay + "_sst_" + shuffleStartTime;
        this.guid = System.Guid.NewGuid().ToString();
    }

    public List<AdaptivityItem> Items => items;

    /// <summary>
    /// Moon amount on the x axis of this stage.
    /// </summary>
    [SerializeField]
    public int X { get; private set; }

    /// <summary>
    /// Moon amount on the y axis of this stage.
    /// </summary>
    [SerializeField]
    public int Y { get; private set; }

    /// <summary>
    /// Moon amount on the z axis of this stage.
    /// </summary>
    [SerializeField]
    public int Z { get; private set; }

    public string TaskId {
        get => taskId;
        set
        {
            if(taskId == null)
            {
                taskId = value;
            }
        }
    }
    public int PoolIdx {
        get => poolIdx;
        set
        {
            if(poolIdx < 0)
            {
                poolIdx = value;
            }
        }
    }

    public int SwapAmount { get => swapAmount; set => swapAmount = value; }
    public float SwapDelay { get => swapDelay; set => swapDelay = value; }
    public float ShuffleStartTime { get => shuffleStartTime; set => shuffleStartTime = value; }
    public float ShuffleSpeed { get => shuffleSpeed; set => shuffleSpeed = value; }
    public string Guid
    {
        get => guid;

        set
        {
            guid = value;
        }
    }

    public List<AdaptivityItem> GenItems(AbilityType a,
                                         Func<List<float>, float> difficultyFunc = null,
                                         Func<List<float>, float> discriminationFunc = null,
                                         Func<List<float>, float> guessingProbFunc = null)
    {
        switch (a)
        {
            case AbilityType.Time:
            case AbilityType.SelectX:
            case AbilityType.SelectY:
            case AbilityType.SelectZ:
            case AbilityType.SelectXY:
            case AbilityType.SelectXZ:
            case AbilityType.SelectYZ:
            case AbilityType.SelectXYZ:
            case AbilityType.GameShell:
            case AbilityType.GameShellX:
            case AbilityType.GameShellY:
            case AbilityType.GameShellZ:
            case AbilityType.GameShellXY:
            case AbilityType.GameShellXZ:
            case AbilityType.GameShellZY:
                // All listed abilities share one item. After the first call the same list is
                // returned.
                if (this.abilitiesReady.HasFlag(Abilities.general))
                {
                    return Items;
                }
                else
                {
                    // Example: X = 2, Y = 2, Z = 1, swapDelay 0.5, shuffleStartTime 1 gives 2 + 2
                    // + 1.5 + 1 - 0.5 + 1 = 7. Shorter delays and later starts raise the
                    // difficulty.
                    float difficulty = X * difficultiesAxes.Item1 +
                                       Y * difficultiesAxes.Item2 +
                                       Z * difficultiesAxes.Item3 +
                                       1f - swapDelay +
                                       shuffleStartTime;
                    AdaptivityItem stageItem = new AdaptivityItem();

                    stageItem.Difficulty = difficulty;
                    stageItem.DiscriminatingPower = VallelioAdaptivityManager.Instance.DefaultDiscriminationPower;
                    // The chance of a blind guess is one over the product of the moon counts. For
                    // example, 2 * 2 * 1 gives 0.25.
                    stageItem.GuessingProbability = 1f/(X*Y*Z);
                    stageItem.Outcome = AdaptivityItem.AnswerState.NotSet;
                    stageItem.Stage = this;
                    stageItem.StageGuid = Guid;
                    stageItem.TaskId = CreateTaskId(0);
                    items.Add(stageItem);

                    abilitiesReady |= Abilities.general;
                    return Items;
                }
            default:
                // Any other ability throws.
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// The item's parameters follow from the stage's fixed values, so there is nothing to recalculate.
    /// </summary>
    public void UpdateItemParameter(AbilityType a)
    {
    }

    private string CreateTaskId(int suffix)
    {
        return TaskId + "_item_" + suffix;
    }

    /// <summary>
    /// Defines all possible combinations of abilities to be generated in a stage.
    /// </summary>
    [Flags]
    private enum Abilities
    {
        /// <summary>
        /// Bit flags, so several ability sets can be combined in one value.
        /// </summary>
        none = 0b0000,      // Stage is defined, but no abilities
        general = 0b0001,   // ... General ability is ready
        xy = 0b0010,        // ...     and x-Select-ability, and so on
        xz = 0b0100,        //         (xy and yz) == (xy;-1z;yz) means stage is viable for x select and y and z time
        yz = 0b1000,
    }
}
