using UnityEngine;

/// <summary>
/// Sits on a preset submarine level prefab and names it in the level and difficulty menus.
/// </summary>
public class LevelInfo : MonoBehaviour
{
    [SerializeField]
    private int levelID;
    /// <summary>
    /// Language key of the level's name; "{0}" in its text is replaced by the level id.
    /// </summary>
    [SerializeField]
    private string levelName;
    /// <summary>
    /// Language key of the level's description.
    /// </summary>
    [SerializeField]
    private string description;

    public int LevelID { get => levelID; }
    public string LevelName { get => levelName; }
    public string Description { get => description; }
}
