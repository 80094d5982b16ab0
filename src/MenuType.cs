/// <summary>
///     Enum that stores all possible menu categories.
/// </summary>
[System.Serializable]
public enum MenuType
{
    MainView,
    CampaignView,
    SettingsView,
    AboutView,
    CreditsView,
    PracticeView,
    LevelSelectView,
    DifficultySelectView,
    /// <summary>
    /// Pinned to 9, so value 8 is unused and the following views count on from 10.
    /// </summary>
    ProfileView = 9,
    ShowProfileScoresView,
    EditProfileView,
    AddProfileView,
    HighscoreView,
    /// <summary>
    /// Pinned to 15, so 14 is unused after HighscoreView, which is 13.
    /// </summary>
    AchievementsView = 15,
    DisplaySettingsView,
    AudioSettingsView,
    ControlsSettingsView,
    LanguageSettingsView,
    CheatSheetsView,
    PermissionsSettingsView
}
