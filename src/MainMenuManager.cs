/*
 * Main-menu implementation of MenuManager: it maps each MenuType to a serialized view prefab and
 * instantiates that prefab under its own transform. ChangeMenu first hides and stacks the menu
 * being left, then builds the new one and forces its layout to rebuild immediately. A static
 * Instance, set in Awake, lets any Menu reach this manager, and Start opens the main view.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuManager : MenuManager
{
    /// <summary>
    /// Each view field is a prefab assigned in the Inspector. ChangeMenu instantiates a new copy
    /// every time, so the state from an earlier visit lives only in the hidden instance on the
    /// stack.
    /// </summary>
    [SerializeField]
    private GameObject mainView;
    [SerializeField]
    private GameObject settingsView;
    [SerializeField]
    private GameObject audioSettingsView;
    [SerializeField]
    private GameObject displaySettingsView;
    [SerializeField]
    private GameObject controlsSettingsView;
    [SerializeField]
    private GameObject difficultySelectView;
    [SerializeField]
    private GameObject levelSelectView;
    [SerializeField]
    private GameObject profileView;
    [SerializeField]
    private GameObject addProfileView;
    [SerializeField]
    private GameObject editProfileView;
    [SerializeField]
    private GameObject showProfileScoresView;
    [SerializeField]
    private GameObject highScoreView;
    [SerializeField]
    private GameObject aboutView;
    [SerializeField]
    private GameObject practiceView;
    [SerializeField]
    private GameObject creditsView;
    [SerializeField]
    private GameObject campaignView;
    [SerializeField]
    private GameObject languageSettingsView;
    [SerializeField]
    private GameObject achievementsView;
    [SerializeField]
    private GameObject cheatSheetsView;
    [SerializeField]
    private GameObject permissionsSettingsView;

    private GameManager gameManager;

    /// <summary>
    /// The first instance to wake sets this. Menu checks it before the in-game manager, so when
    /// both exist this manager handles navigation.
    /// </summary>
    public static MainMenuManager Instance { get; private set; }

    public override GameObject ChangeMenu(Menu toBeClosedMenu, MenuType menuToStart)
    {
        // The old menu is hidden and pushed before the switch runs, so even an unlisted MenuType,
        // which returns null, leaves that menu hidden on the stack.
        CloseAndSaveMenu(toBeClosedMenu);
        GameObject newMenu = null;
        switch (menuToStart)
        {
            case MenuType.MainView:
                // Passing this transform as the parent places each new menu under this manager's
                // object.
                newMenu = Instantiate(mainView, base.gameObject.transform);
                break;
            case MenuType.SettingsView:
                newMenu = Instantiate(settingsView, base.gameObject.transform);
                break;
            case MenuType.CreditsView:
                newMenu = Instantiate(creditsView, base.gameObject.transform);
                break;
            case MenuType.DifficultySelectView:
                newMenu = Instantiate(difficultySelectView, base.gameObject.transform);
                break;
            case MenuType.LevelSelectView:
                newMenu = Instantiate(levelSelectView, base.gameObject.transform);
                break;
            case MenuType.CampaignView:
                newMenu = Instantiate(campaignView, base.gameObject.transform);
                break;
            case MenuType.ProfileView:
                newMenu = Instantiate(profileView, base.gameObject.transform);
                break;
            case MenuType.AddProfileView:
                newMenu = Instantiate(addProfileView, base.gameObject.transform);
                break;
            case MenuType.EditProfileView:
                newMenu = Instantiate(editProfileView, base.gameObject.transform);
                break;
            case MenuType.HighscoreView:
                newMenu = Instantiate(highScoreView, base.gameObject.transform);
                break;
            case MenuType.AudioSettingsView:
                newMenu = Instantiate(audioSettingsView, base.gameObject.transform);
                break;
            case MenuType.AboutView:
                newMenu = Instantiate(aboutView, base.gameObject.transform);
                break;
            case MenuType.PracticeView:
                newMenu = Instantiate(practiceView, base.gameObject.transform);
                break;
            case MenuType.ShowProfileScoresView:
                newMenu = Instantiate(showProfileScoresView, base.gameObject.transform);
                break;
            case MenuType.LanguageSettingsView:
                newMenu = Instantiate(languageSettingsView, base.gameObject.transform);
                break;
            case MenuType.AchievementsView:
                newMenu = Instantiate(achievementsView, base.gameObject.transform);
                break;
            case MenuType.CheatSheetsView:
                newMenu = Instantiate(cheatSheetsView, base.gameObject.transform);
                break;
            case MenuType.DisplaySettingsView:
                newMenu = Instantiate(displaySettingsView, base.gameObject.transform);
                break;
            case MenuType.ControlsSettingsView:
                newMenu = Instantiate(controlsSettingsView, base.gameObject.transform);
                break;
            case MenuType.PermissionsSettingsView:
                newMenu = Instantiate(permissionsSettingsView, base.gameObject.transform);
                break;
            default:
                return null;
        }

        // Forces layout sizes to be computed now instead of at the end of the frame, so code that
        // uses the returned object sees the final sizes.
        LayoutRebuilder.ForceRebuildLayoutImmediate(newMenu.GetComponent<RectTransform>());
        return newMenu;
    }

    private void Awake()
    {
        // A second instance destroys only its own MainMenuManager component, not its GameObject,
        // and Instance keeps pointing at the first instance.
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
            Destroy(this);
    }

    private void Start()
    {
        // Passing null skips CloseAndSaveMenu, so the stack stays empty and going back from the
        // main view does nothing.
        ChangeMenu(null, MenuType.MainView);
    }
}
