/*
 * Builds one scene's in-game menu canvas and returns its IngameMenuManager. The panels and buttons
 * are made first, each button bound to a manager method named by string. After that, the manager's
 * members are filled one by one with Set. Submenus and the loading screen come from Views.Make by
 * view name, and LoadingScreen supplies one such view.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// What every game scene shares: the in-game menu (pause and game-over menus, the settings and
    /// cheat-sheet submenus) with its TransitionManager, the icon bar with the mute icon, and an
    /// EventSystem.
    /// </summary>
    public static class IngameMenu
    {
        public static IngameMenuManager Build()
        {
            GameObject root = Ui("IngameMenu");
            Add<Canvas>(root);
            // The menu's EventSystem, made by MainMenuScene.EventSystemObject, becomes a child of
            // the menu root.
            MainMenuScene.EventSystemObject("EventSystem", root.transform);

            // The menu position, the pause menu and the game-over menu are all built inactive.
            GameObject menuPosition = Ui("MenuPosition", root.transform, false);

            GameObject pause = Ui("PauseMenu", root.transform, false);
            Text(pause.transform, "##pause_Title", "Title");
            GameObject gameOver = Ui("GameOverMenu", root.transform, false);
            TextMeshProUGUI topBar = Text(gameOver.transform, "", "TopBar");
            TextMeshProUGUI stats = Text(gameOver.transform, "", "Stats");
            GameObject gameOverEvents = Go("GameOverEventSystem", gameOver.transform);

            // The manager must exist before the buttons, because each Button call binds it as the
            // target of a method named by string.
            IngameMenuManager manager = Add<IngameMenuManager>(root);
            Add<TransitionManager>(root, "loadingObject", Views.Make("LoadingScreen"));
            Button(pause.transform, "##pause_Resume", manager, "CallForPauseMenu");
            Button restartPause = Button(pause.transform, "##pause_Restart", manager, "CancelGameAndRestart");
            Button(pause.transform, "##pause_Settings", manager, "StartSettingsMenu");
            Button(pause.transform, "##pause_HowToPlay", manager, "StartCheatSheetsMenu");
            Button backPause = Button(pause.transform, "##pause_BackToMenu", manager, "QuitToMenu");
            // The game-over restart calls ReloadScene, whereas the pause restart calls
            // CancelGameAndRestart.
            Button restartGameOver = Button(gameOver.transform, "##pause_Restart", manager, "ReloadScene");
            Button backGameOver = Button(gameOver.transform, "##pause_BackToMenu", manager, "QuitToMenu");
            // A second EventSystem with CustomInputModule sits under the game-over menu and is
            // given to the manager as gameOverMenuEventSystem.
            var events = Add<UnityEngine.EventSystems.EventSystem>(gameOverEvents);
            Add<CustomInputModule>(gameOverEvents);

            Set(manager, "textPrefab", Assets.Get("TextPrefab", () => Text(null, "", "TextPrefab")));
            Set(manager, "menuPosition", menuPosition.transform);
            Set(manager, "pauseMenu", pause);
            Set(manager, "gameOverMenu", gameOver);
            Set(manager, "topBarTextField", topBar);
            Set(manager, "statsTextField", stats);
            // Each submenu is a separate view made by name, not a child of this canvas.
            Set(manager, "settingsMenu", Views.Make("SettingsView"));
            Set(manager, "cheatSheetsMenu", Views.Make("CheatSheetsView"));
            Set(manager, "audioMenu", Views.Make("AudioSettingsView"));
            Set(manager, "languageMenu", Views.Make("LanguageSettingsView"));
            Set(manager, "displayMenu", Views.Make("DisplaySettingsView"));
            Set(manager, "controlsMenu", Views.Make("ControlsSettingsView"));
            Set(manager, "permissionsMenu", Views.Make("PermissionsSettingsView"));
            // The manager receives the buttons' GameObjects rather than their Button components.
            Set(manager, "restartPauseButton", restartPause.gameObject);
            Set(manager, "backToMainMenuPauseButton", backPause.gameObject);
            Set(manager, "restartGameOverButton", restartGameOver.gameObject);
            Set(manager, "backToMainMenuGameOverButton", backGameOver.gameObject);
            Set(manager, "gameOverMenuEventSystem", events);

            GameObject iconBar = Ui("IconBar", root.transform);
            // IconBarManager's iconBar member is its own object, and its mute icon prefab has an
            // image and a label.
            Add<IconBarManager>(iconBar, "iconBar", iconBar, "muteIcon", Assets.Get("MuteIcon", () =>
            {
                GameObject icon = Ui("MuteIcon");
                Add<Image>(icon);
                Text(icon.transform, "(muted)", "Label");
                return icon;
            }));
            // Game2's 3D scene passes this returned manager to MovementCube.
            return manager;
        }
    }

    public static partial class Views
    {
        /// <summary>The loading screen that TransitionManager shows while the next scene loads.</summary>
        public static GameObject LoadingScreen() => Prefab(() =>
        {
            GameObject root = Ui("LoadingScreen");
            Add<Canvas>(root);
            Text(root.transform, "##loadingScreen_Loading", "Label");
            Add<LoadingScreenAnimator>(Ui("Spinner", root.transform));
            return root;
        });
    }
}
