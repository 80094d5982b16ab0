using System;
using System.Collections.Generic;
using AdaptivityCore;
using UnityEngine;

/// <summary>
/// Dart task stage: a board split into pieces and rings, with one goal point per task. Generates a
/// single adaptivity item for DISTANCE (the dart game's ability) or Dexterity.
/// </summary>
[Serializable]
public class Dartboard2D : IAdaptivityStage
{
    [Serializable]
    public enum Dartboard2DStageParamIndices
    {
        /// <summary>
        /// The order must match the indices read in DartItemFunctions.
        /// </summary>
        PIECES, RINGS, X_POSITION, Y_POSITION, DEGREE
     }

    #region Serialization Fields
    [SerializeField]
    private float radius = 5f;

    [SerializeField]
    private int pieces = 3;
    [SerializeField]
    private int rings = 1;
    [SerializeField]
    private int currentRing = 0;

    [SerializeField]
    private float degree = 0;
    /// <summary>
    /// NonSerialized, so after deserialization this prefix is null and only the constructor's value
    /// applies.
    /// </summary>
    [NonSerialized]
    private string stageIdprefix = "dartboard";
    [SerializeField]
    private SerializableVector3 goalPosition;
    [SerializeField]
    private List<AdaptivityItem> items = new List<AdaptivityItem>();
    /// <summary>
    /// Unity's serializer does not store Dictionary fields, so these flags are lost whenever the
    /// stage is serialized by Unity.
    /// </summary>
    [SerializeField]
    private Dictionary<AbilityType, bool> wereItemsGenerated = new Dictionary<AbilityType, bool>();
    [SerializeField]
    private string taskId = null;
    [SerializeField]
    private int poolIdx = -1;
    [SerializeField]
    private string guid;
    #endregion
    #region Properties
    public float Radius => radius;
    public int Pieces => pieces;

    public int Rings => rings;
    public int CurrentRing => currentRing;

    public float Degree => degree;

    /// <summary>
    /// This class depends on pieces and rings
    /// therefore this Tolerance field can also be accessed
    /// </summary>
    public float Tolerance { get; set; }
    public Vector3 GoalPosition { get => goalPosition; set => goalPosition = value; }

    public List<AdaptivityItem> Items => items;

    /// <summary>
    /// Write-once: set only while still null. The constructor always sets it, so after construction
    /// the setter has no effect.
    /// </summary>
    public string TaskId
    {
        get => taskId;
        set
        {
            if (taskId == null) taskId = value;
        }
    }

    /// <summary>
    /// Write-once: set only while the value is negative, that is, unassigned.
    /// </summary>
    public int PoolIdx
    {
        get => poolIdx;
        set
        {
            if (poolIdx < 0) poolIdx = value;
        }
    }

    public string Guid { get => guid; set => guid = value; }
    #endregion
    #region Constructors
    /// <summary>
    /// Standard Constructor
    /// </summary>
    /// <param name="degree">value between 0 and 359(degree value)</param>
    /// <param name="rings">Number of rings. 1 = outer ring</param>
    /// <param name="pieces">Number of pieces on the board</param>
    /// <param name="radius">distance from center(0,0) to end of the board</param>
    /// <param name="currentRing">set the current(goal) ring the player has to shoot at</param>
    public Dartboard2D(float degree = -1f, int rings = 1, int pieces = 3, float radius = 5f, int currentRing = -1)
    {
        this.rings = rings;
        this.pieces = pieces;
        this.radius = radius;
        // Half the angular width of one piece, for example 3 pieces give 60 degrees.
        Tolerance = ((float)360 / Pieces)/2;
        // A degree outside 0 to 359 (including the default -1) picks a random angle.
        this.degree = (degree < 0 || degree > 359)
            ? UnityEngine.Random.Range(0f, 359f)
            : degree;
        // Ring 0 is accepted as given and puts the goal at the center. Values below 0 or above
        // rings are randomized in 1 to rings.
        if (currentRing < 0 || currentRing > rings)
        {
            this.currentRing = UnityEngine.Random.Range(1, Rings+1);    // rings start at 1 so need +1
        }
        else
        {
            this.currentRing = currentRing;
        }

        // The goal lies on the outer edge of the chosen ring, for example radius 5, 2 rings, ring
        // 1 gives 2.5.
        float goalRingRadius = (Radius / Rings) * (CurrentRing);
        goalPosition = AngleCalculator.AngleToPosition2D(Vector3.zero, goalRingRadius, Degree); //calculate position of current ring

        foreach (AbilityType abilityType in Enum.GetValues(typeof(AbilityType)))
        {
            wereItemsGenerated.Add(abilityType, false);
        }
        // Uses the board's own degree and ring, so a randomized one is in the id too.
        taskId = $"{stageIdprefix}_d_{this.degree}_r_{rings}_p_{pieces}_r_{radius}_cr_{this.currentRing}";
        Guid = System.Guid.NewGuid().ToString();
    }
    #endregion

    public List<AdaptivityItem> GenItems(AbilityType a, Func<List<float>, float> difficultyFunc = null, Func<List<float>, float> discrimatingPowerFunc = null, Func<List<float>, float> guessingProbFunc = null)
    {
        switch (a)
        {
            case AbilityType.DISTANCE:
            case AbilityType.Dexterity:
                // Items are generated once per ability; later calls return the existing list.
                if (!wereItemsGenerated[a])
                {
                    AdaptivityItem item = new AdaptivityItem();
                    DartItemFunctions itemFunctions = new DartItemFunctions();
                    // check parameter, set to default, if not set
                    if (difficultyFunc == null) difficultyFunc = itemFunctions.DartboardDiffculty;
                    if (discrimatingPowerFunc == null) discrimatingPowerFunc = itemFunctions.DartboardDiscriminatingPower;
                    if (guessingProbFunc == null) guessingProbFunc = itemFunctions.DartboardGuessingProbability;

                    // set parameters
                    List<float> parameters = new List<float>();
                    // Inserting in ascending index order acts like Add; a different order would
                    // shift the indices.
                    parameters.Insert((int)Dartboard2DStageParamIndices.PIECES, Pieces);
                    parameters.Insert((int)Dartboard2DStageParamIndices.RINGS, Rings);
                    parameters.Insert((int)Dartboard2DStageParamIndices.X_POSITION, goalPosition.X);
                    parameters.Insert((int)Dartboard2DStageParamIndices.Y_POSITION, goalPosition.Y);
                    parameters.Insert((int)Dartboard2DStageParamIndices.DEGREE, Degree);

                    // calculate Parameters via the assigned functions
                    item.Difficulty = difficultyFunc(parameters);
                    item.DiscriminatingPower = discrimatingPowerFunc(parameters);
                    item.GuessingProbability = guessingProbFunc(parameters);
                    // Marks the item as not answered yet.
                    item.Outcome = AdaptivityItem.AnswerState.NULL; // set to undone so it gets a valid unset value

                    item.Stage = this;
                    item.StageGuid = Guid;
                    item.TaskId = CreateTaskId();

                    items.Add(item);
                    wereItemsGenerated[a] = true;
                }
                return items;
            default: throw new ArgumentException("No Item initialized for " + a);
        }
    }

    /// <summary>
    /// The item's parameters follow from the stage's fixed values, so there is nothing to recalculate.
    /// </summary>
    public void UpdateItemParameter(AbilityType a)
    {
    }

    private string CreateTaskId()
    {
        return $"{taskId}_item_gpx_{goalPosition.X}_gpy_{goalPosition.Y}_gpz_{goalPosition.Z}";
    }
}
