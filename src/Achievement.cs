/*
 * Serializable description of one achievement: its id, the game type it belongs to, the score it
 * needs and its rank. All four are set in serialized fields and exposed read-only.
 */
using UnityEngine;

[System.Serializable]
public class Achievement
{
    [SerializeField] private int id = default;
    [SerializeField] private AchievementType type = default;
    /// <summary>
    /// PersistenceManager.CheckAchievementsForGame unlocks the achievement once a run's score is at
    /// least this value.
    /// </summary>
    [SerializeField] private float highScore = default;
    [SerializeField] private Rank rank = default;

    public int Id { get { return id; } }
    public AchievementType Type { get { return type; } }
    public float HighScore { get { return highScore; } }
    public Rank Rank { get { return rank; } }
}
