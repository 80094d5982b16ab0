/*
 * Holds one shared instance that carries data between scenes: a run to load, the menu to open in
 * the main menu, and a first-profile flag. On Start it corrects the screen resolution and sets the
 * frame-rate target. It then chooses the start menu from the persisted language, permission and
 * profile state. PersistenceManager.Instance must already exist when Start runs.
 */
using System.Linq;

using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    public BaseRunData RunDataToLoad { get; set; }

    public MenuType MenuToOpenInMainMenu { get; set; }

    [SerializeField]
    private GameSettings gameSettings = default;

    public bool FirstProfileCreation { get; set; }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(this);
        }
    }

    private void Start()
    {
        // A zero-sized screen is reset to the display's native size before the saved resolution is
        // checked.
        if (Screen.width == 0 || Screen.height == 0)
            Screen.SetResolution(Display.main.systemWidth, Display.main.systemHeight, Screen.fullScreenMode);

        // A saved width or height of 0 counts as no saved resolution. SetResolution is called only
        // when the saved size differs from the current one.
        if (gameSettings.ResolutionWidth != 0 && gameSettings.ResolutionHeight != 0)
            if (Screen.width != gameSettings.ResolutionWidth || Screen.height != gameSettings.ResolutionHeight)
                Screen.SetResolution(gameSettings.ResolutionWidth, gameSettings.ResolutionHeight, Screen.fullScreenMode);

        // Without vsync the frame rate is capped at 60. With vsync, -1 leaves the rate to the
        // platform default.
        Application.targetFrameRate = QualitySettings.vSyncCount == 0 ? 60 : -1;

        var persistenceManager = PersistenceManager.Instance;

        bool firstLanguageSetting = false;
        if (persistenceManager.CurrentLanguage == Language.Undefined)
        {
            // When no language is set yet, German is chosen if the system language is German and
            // English otherwise, and the language settings menu is queued.
            persistenceManager.CurrentLanguage = Application.systemLanguage == SystemLanguage.German ? Language.German : Language.English;
            firstLanguageSetting = true;
        }
        // Runs after CurrentLanguage has a value, so it never runs while the language is
        // Undefined.
        LanguageHelper.GetXmlLanguageDocument();
        // The checks go in priority order: language, then permissions, then profile. Only the
        // first unmet step chooses the menu.
        if (firstLanguageSetting == true)
        {
            MenuToOpenInMainMenu = MenuType.LanguageSettingsView;
        }
        else if (gameSettings.HasAskedForPermissions == false)
        {
            MenuToOpenInMainMenu = MenuType.PermissionsSettingsView;
        }
        else if (persistenceManager.CurrentProfile == null)
        {
            if (persistenceManager.Profiles.Any() == false)
            {
                FirstProfileCreation = true;
                MenuToOpenInMainMenu = MenuType.AddProfileView;
            }
            else
            {
                // When profiles exist but none is selected, the first entry's Value becomes
                // current. MenuToOpenInMainMenu is left unchanged in this branch.
                persistenceManager.CurrentProfile = persistenceManager.Profiles.First().Value;
            }
        }
        else
        {
            MenuToOpenInMainMenu = MenuType.MainView;
        }
    }

}
