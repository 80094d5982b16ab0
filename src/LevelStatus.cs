/// <summary>
/// Lists the three states a level can be in: locked, unlocked or completed.
/// </summary>
public enum LevelStatus
{
    locked, unlocked, completed
}
