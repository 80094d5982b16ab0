/*
 * Drives the in-game pause, game-over and settings overlays, and sets Time.timeScale from their
 * state. ChangeMenu instantiates settings-type menus under menuPosition after the base class
 * stores the menu being closed. BackToPreviousMenu pops that stored menu, shows it again and
 * destroys the closing one, while settingsMenusOpen counts how many are open. Update turns focus
 * loss, the OpenMenu button or a CallForPauseMenu request into changes of Paused and shows the
 * matching menus. LateUpdate then derives isGamePlaying, which the next Update uses to freeze or
 * run time. DeclareGameOver sets GameOver once, and from then on only the game-over menu is
 * driven.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IngameMenuManager : MenuManager
{
    public static IngameMenuManager Instance { get; private set; }
    /// <summary>
    /// Toggled in Update by the OpenMenu button or a pending CallForPauseMenu request, and forced
    /// to true while the application is paused or unfocused.
    /// </summary>
    public bool Paused { get; set; }
    /// <summary>
    /// Set only by DeclareGameOver and never cleared here, so Update keeps showing the game-over
    /// menu and time stays frozen.
    /// </summary>
    public bool GameOver { get; private set; }
    private GameManager gameManager;
    private bool applicationIsPaused;
    private bool applicationHasFocus = true;
    /// <summary>
    /// Pending pause-toggle request. Update consumes it only while no settings menu is open, so it
    /// can wait across frames.
    /// </summary>
    private bool callForPauseMenu;

    [SerializeField]
    private TextMeshProUGUI textPrefab;

    [SerializeField]
    private Transform menuPosition;

    [SerializeField]
    private GameObject pauseMenu;

    [SerializeField]
    private GameObject gameOverMenu;

    [SerializeField]
    private TextMeshProUGUI topBarTextField;

    [SerializeField]
    private TextMeshProUGUI statsTextField;

    [SerializeField]
    private GameObject settingsMenu;

    [SerializeField]
    private GameObject cheatSheetsMenu;

    [SerializeField]
    private GameObject audioMenu;

    [SerializeField]
    private GameObject languageMenu;

    [SerializeField]
    private GameObject displayMenu;

    [SerializeField]
    private GameObject controlsMenu;

    [SerializeField]
    private GameObject permissionsMenu;

    [SerializeField]
    private GameObject restartPauseButton;

    [SerializeField]
    private GameObject backToMainMenuPauseButton;

    [SerializeField]
    private GameObject restartGameOverButton;

    [SerializeField]
    private GameObject backToMainMenuGameOverButton;

    [SerializeField]
    private EventSystem gameOverMenuEventSystem;

    /// <summary>
    /// Count of settings-type menus created by ChangeMenu and not yet closed by BackToPreviousMenu.
    /// Above zero, it hides the pause menu and disables the selectables in the pause and game-over
    /// menus.
    /// </summary>
    private int settingsMenusOpen = 0;
    /// <summary>
    /// Written in LateUpdate, so Update reads the previous frame's state. A pause toggled in Update
    /// changes the time scale one frame later.
    /// </summary>
    private bool isGamePlaying = false;

    private TransitionManager transManager;

    public void UpdateFontColor(bool needsWhiteColor)
    {
        // In the non-white case the text gets the prefab's color, not a fixed color.
        pauseMenu.GetComponentsInChildren<TextMeshProUGUI>().ToList().ForEach(x => x.color = needsWhiteColor ? Color.white : textPrefab.color);
        gameOverMenu.GetComponentsInChildren<TextMeshProUGUI>().ToList().ForEach(x => x.color = needsWhiteColor ? Color.white : textPrefab.color);
    }

    public override void BackToPreviousMenu(Menu toBeClosedMenu)
    {
        // With nothing stacked, no menu is reshown, but the closing menu is still destroyed and
        // the counter still decremented.
        if (ClosedMenus.Count > 0)
        {
            Menu lastMenu = ClosedMenus.Pop();
            if (lastMenu != null)
            {
                lastMenu.gameObject.SetActive(true);
                LayoutRebuilder.ForceRebuildLayoutImmediate(lastMenu.gameObject.GetComponent<RectTransform>());
            }
        }

        settingsMenusOpen--;
        Destroy(toBeClosedMenu.gameObject);
    }

    public override Menu GetPreviousMenu()
    {
        if (ClosedMenus.Count > 0)
        {
            return ClosedMenus.Peek();
        }
        return null;
    }

    public override GameObject ChangeMenu(Menu toBeClosedMenu, MenuType menuToStart)
    {
        // CloseAndSaveMenu runs before the type is checked, so an unlisted MenuType still closes
        // the given menu but returns null and leaves the counter unchanged.
        CloseAndSaveMenu(toBeClosedMenu);

        GameObject newMenu = null;

        switch (menuToStart)
        {
            case MenuType.SettingsView:
                newMenu = Instantiate(settingsMenu, menuPosition);
                break;
            case MenuType.CheatSheetsView:
                newMenu = Instantiate(cheatSheetsMenu, menuPosition);
                break;
            case MenuType.AudioSettingsView:
                newMenu = Instantiate(audioMenu, menuPosition);
                break;
            case MenuType.LanguageSettingsView:
                newMenu = Instantiate(languageMenu, menuPosition);
                break;
            case MenuType.DisplaySettingsView:
                newMenu = Instantiate(displayMenu, menuPosition);
                break;
            case MenuType.ControlsSettingsView:
                newMenu = Instantiate(controlsMenu, menuPosition);
                break;
            case MenuType.PermissionsSettingsView:
                newMenu = Instantiate(permissionsMenu, menuPosition);
                break;
            default:
                return null;
        }

        // Reached only when a menu was created, which keeps the counter paired with the decrement
        // in BackToPreviousMenu. The layout is rebuilt at once so the new menu is positioned
        // before it is first drawn.
        settingsMenusOpen++;
        LayoutRebuilder.ForceRebuildLayoutImmediate(newMenu.GetComponent<RectTransform>());
        return newMenu;
    }

    public void StartSettingsMenu()
    {
        ChangeMenu(null, MenuType.SettingsView);
    }

    public void StartCheatSheetsMenu()
    {
        // The static flag is set before ChangeMenu instantiates the cheat sheets menu.
        CheatSheetManager.ShowStartButton = false;

        ChangeMenu(null, MenuType.CheatSheetsView);
    }

    public void ReloadScene()
    {
        transManager.TransitionToNewScene(SceneManager.GetActiveScene().name, true);
    }

    public void CancelGameAndRestart()
    {
        // The run data is flagged as canceled only for the SendResult call and reset right after,
        // so the flag does not stay set on the object GameManager keeps.
        BaseRunData runData = GameManager.Instance.RunDataToLoad;
        if (runData.IsAdaptivityEnabled)
        {
            VallelioAdaptivityManager.Instance.FinishAllSessions();
        }

        runData.IsCanceledGame = true;
        PersistenceManager.Instance.SendResult(runData);
        runData.IsCanceledGame = false;

        transManager.TransitionToNewScene(SceneManager.GetActiveScene().name, true);
    }

    public bool IsGamePlaying()
    {
        return isGamePlaying;
    }

    public void DeclareGameOver(string topBarText = "GAME OVER", string statsText = "", bool useRestartButtonOverride = false)
    {
        // Ignored while paused or after a game over, so the first call wins and later texts are
        // dropped.
        if (!GameOver && !Paused)
        {
            GameOver = true;

            // Restart is shown outside campaigns, or in a campaign only with the override, and the
            // default selection follows the same rule. Example: campaign with no override hides
            // restart and selects the back-to-menu button.
            restartGameOverButton.SetActive(!IsCampaign() | useRestartButtonOverride);
            backToMainMenuGameOverButton.GetComponentInChildren<TextMeshProUGUI>().text = LanguageHelper.GetText(IsCampaign() ? "pause_BackToCampaignMenu" : "pause_BackToMenu");
            gameOverMenuEventSystem.firstSelectedGameObject = IsCampaign() && !useRestartButtonOverride ? backToMainMenuGameOverButton : restartGameOverButton;

            // A null argument keeps the field's current text. A supplied title is upper-cased like
            // the default.
            if (topBarText != null)
                topBarTextField.text = topBarText.ToUpper();

            if (statsText != null)
                statsTextField.text = statsText;

        }
    }

    public void CallForPauseMenu()
    {
        callForPauseMenu = true;
    }

    public bool IsCampaign()
    {
        // Returns false when no run data is loaded, so it can be called before a run is chosen.
        return GameManager.Instance.RunDataToLoad != null && GameManager.Instance.RunDataToLoad.IsCampaignLevel;
    }

    public void QuitToMenu()
    {
        StopAudio();
        if (IsCampaign())
        {
            QuitToCampaignMenu();
            return;
        }

        QuitToMainMenu();
    }

    private void QuitToCampaignMenu()
    {
        // MainMenu reads this on enable and opens the campaign view instead of its main view.
        gameManager.MenuToOpenInMainMenu = MenuType.CampaignView;
        transManager.TransitionToNewScene("MainMenu", true);
    }

    private void QuitToMainMenu()
    {
        if (GameManager.Instance.RunDataToLoad.IsAdaptivityEnabled)
        {
            VallelioAdaptivityManager.Instance.FinishAllSessions();
        }

        transManager.TransitionToNewScene("MainMenu", true);
    }

    private void StopAudio()
    {
        AudioManager.Instance.GameModeMutedSonification = true;
        AudioManager.Instance.PlayerMutedSound = false;
    }

    /// <summary>
    /// Called from Unity events.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        applicationHasFocus = hasFocus ? true : false;
    }

    /// <summary>
    /// Called from Unity events.
    /// </summary>
    private void OnApplicationPause(bool isPaused)
    {
        applicationIsPaused = isPaused ? true : false;
    }

    private void Update()
    {
        if (!GameOver)
        {
            // Focus loss or an application pause only ever sets Paused. Regaining focus does not
            // unpause, so the player must toggle it back.
            if (applicationIsPaused || !applicationHasFocus)
            {
                Paused = true;
            }

            bool areSettingsMenusOpened = settingsMenusOpen > 0;
            // menuPosition is the parent of the instantiated settings menus, so it is active only
            // while at least one is open.
            menuPosition.gameObject.SetActive(areSettingsMenusOpened);

            // inactive interactable children are not properly interactable (prevent click on restart btn but recognized neighbors arrows etc.)
            foreach (Selectable selectable in pauseMenu.GetComponentsInChildren<Selectable>())
            {
                selectable.interactable = !areSettingsMenusOpened;
            }

            foreach (Selectable selectable in gameOverMenu.GetComponentsInChildren<Selectable>())
            {
                selectable.interactable = !areSettingsMenusOpened;
            }

            if (!areSettingsMenusOpened)
            {
                // While a settings menu is open the toggle is blocked, and a CallForPauseMenu
                // request stays pending until all are closed.
                if (hInput.GetButtonDown("OpenMenu") || callForPauseMenu)
                {
                    callForPauseMenu = false;
                    Paused = !Paused;
                }
            }

            pauseMenu.SetActive(Paused && !areSettingsMenusOpened);
        }
        else
        {
            // After a game over the settings counter no longer affects this menu: it is kept
            // active and all its selectables are re-enabled every frame.
            gameOverMenu.SetActive(true);
            foreach (Selectable selectable in gameOverMenu.GetComponentsInChildren<Selectable>())
            {
                selectable.interactable = true;
            }
        }

        // A time scale of 0 stops scaled time whenever the last LateUpdate found the game paused
        // or over.
        if (!IsGamePlaying())
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
            // The sound toggle key is read only while the game runs.
            HandleIngameSoundInteraction();
        }
    }

    private void LateUpdate()
    {
        isGamePlaying = !Paused && !GameOver;
    }

    private void HandleIngameSoundInteraction()
    {
        if (hInput.GetButtonDown("ToggleSound"))
        {
            AudioManager audioManager = AudioManager.Instance;
            audioManager.PlayerMutedSound = !audioManager.PlayerMutedSound;
        }
    }

    private void OnDestroy()
    {
        // Restores normal time, so leaving a paused or finished game does not leave the next scene
        // frozen.
        Time.timeScale = 1;
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            // Destroy removes only this component, not its GameObject, and the rest of Awake still
            // runs for the duplicate.
            Destroy(this);
        }

        gameManager = GameManager.Instance;
        // The TransitionManager must be on the same GameObject, because ReloadScene,
        // CancelGameAndRestart and both quit paths call it.
        transManager = GetComponent<TransitionManager>();

        // The ## prefix marks a language key, so the label's TranslateText translates it in Start.
        backToMainMenuPauseButton.GetComponentInChildren<TextMeshProUGUI>().text = IsCampaign() ? "##pause_BackToCampaignMenu" : "##pause_BackToMenu";
    }
}
