using System;
using UnityEngine;

/// <summary>
/// Settings and result of one run of a mini game. The menus fill it before the game scene loads,
/// the game manager reads it and stores the result with the subclass's SetValues. Profiles save it
/// with JsonUtility and PersistenceManager copies it with BinaryFormatter, so everything kept lives
/// in serialized fields.
/// </summary>
[Serializable]
public abstract class BaseRunData
{
    [SerializeField]
    private AxisType axisType;
    [SerializeField]
    private bool isAdaptivityEnabled;
    [SerializeField]
    private bool isCampaignLevel;
    [SerializeField]
    private bool isCanceledGame;
    /// <summary>
    /// Campaign goal, compared with the run's score.
    /// </summary>
    [SerializeField]
    private int scoreToReach;
    /// <summary>
    /// Name of the played level, set by the submarine; null compares runs of every level.
    /// </summary>
    [SerializeField]
    private string levelName;
    /// <summary>
    /// Resources path of the chosen submarine level; null plays a random level.
    /// </summary>
    [SerializeField]
    private string levelPath;
    [SerializeField]
    private float scoreOfRun;
    /// <summary>
    /// The run's result as display strings, one per column of the profile statistics row.
    /// </summary>
    [SerializeField]
    private string[] values;

    /// <summary>
    /// Holds the campaign node's callback, a closure that BinaryFormatter cannot copy, so it is left
    /// out of every serialization.
    /// </summary>
    [NonSerialized]
    private Action onCampaignLevelCompleted;

    protected BaseRunData(AxisType defaultAxisType)
    {
        axisType = defaultAxisType;
    }

    /// <summary>
    /// 1 submarine, 2 darts, 5 pinata, 42 shell game, 100 UFO; scene names are built from it.
    /// </summary>
    public abstract int GameModeNumber { get; }
    public abstract string GameModeName { get; }
    /// <summary>
    /// True when a lower score is better.
    /// </summary>
    public virtual bool SortAscending => false;

    /// <summary>
    /// DifficultySelectMenu shows one dropdown per property starting with "X", filled from the
    /// property of the same name ending in "Values", and writes the choice to the property named
    /// without the X. No other public property may start with "X".
    /// </summary>
    public AxisType XAxisType => axisType;
    /// <summary>
    /// The axis types the game can be played on, in dropdown order; the first is the default.
    /// </summary>
    public abstract AxisType[] XAxisTypeValues { get; }

    public AxisType AxisType { get => axisType; set => axisType = value; }
    public string AxisTypeDescription => LanguageHelper.GetText(axisType.ToString());
    public bool IsAdaptivityEnabled { get => isAdaptivityEnabled; set => isAdaptivityEnabled = value; }
    public bool IsCampaignLevel { get => isCampaignLevel; set => isCampaignLevel = value; }
    public bool IsCanceledGame { get => isCanceledGame; set => isCanceledGame = value; }
    public int ScoreToReach { get => scoreToReach; set => scoreToReach = value; }
    public string LevelName { get => levelName; set => levelName = value; }
    public string LevelPath { get => levelPath; set => levelPath = value; }
    public Action OnCampaignLevelCompleted { get => onCampaignLevelCompleted; set => onCampaignLevelCompleted = value; }
    public float ScoreOfRun { get => scoreOfRun; protected set => scoreOfRun = value; }
    /// <summary>
    /// Null until SetValues runs; Profile.AddResult rejects a run without values.
    /// </summary>
    public string[] Values { get => values; protected set => values = value; }
}
