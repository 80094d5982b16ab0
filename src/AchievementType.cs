/// <summary>
/// Enumerates achievement kinds: five named ones plus one for a completed campaign.
/// </summary>
public enum AchievementType
{
    Dart,
    Pinata,
    Shell,
    Submarine,
    Ufo,
    CompletedCampaign
}
