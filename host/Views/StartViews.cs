/*
 * Builds the main menu, the first-start screens and the popups as object trees in code, each
 * through a Prefab builder. Screen makes every screen's root with its Menu script and an optional
 * title. The other builders attach buttons, toggles, dropdowns and fields to that menu by string
 * method and field names, so those strings must match the menu classes. PopupResources maps the
 * three popup builders to resource paths so they can be loaded by path.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>The main view, the first-start screens (language, permissions, add profile) and the popups.</summary>
    public static partial class Views
    {
        /// <summary>A screen's root: a RectTransform with its Menu script and a title.</summary>
        public static (GameObject root, T menu) Screen<T>(string name, string title) where T : Menu
        {
            GameObject root = Ui(name);
            T menu = Add<T>(root);
            // A null title adds no title text, which is how MainView gets by without one.
            if (title != null) Text(root.transform, title, "Title");
            return (root, menu);
        }

        public static Button BackArrow(Transform parent)
        {
            GameObject arrow = Ui("BackArrow", parent);
            Add<Image>(arrow);
            Button button = Add<Button>(arrow);
            ArrowBackButton back = Add<ArrowBackButton>(arrow);
            // The click is routed by the method name "InvokeBackButton" to the ArrowBackButton on
            // the same object, so renaming that method breaks the link.
            UnityEngine.StandIn.Engine.Listen(button.onClick, back, "InvokeBackButton");
            Text(arrow.transform, "<", "Label");
            return button;
        }

        public static GameObject MainView() => Prefab(() =>
        {
            var (root, menu) = Screen<MainMenu>("MainView", null);
            // The controller's fields are set by name: timeForEachBackground to 8 and backgrounds
            // to the three sprites, shown in that order.
            Add<BackgroundImageController>(Image(root.transform, "Background").gameObject, "timeForEachBackground", 8f,
                "backgrounds", new object[] { Sprite("Background1"), Sprite("Background2"), Sprite("Background3") });
            // The MenuType values are cast to int and passed to ChangeMenu. High scores and quit
            // instead call their own parameterless methods.
            Button(root.transform, "##mainMenu_Campaign", menu, "ChangeMenu", (int)MenuType.CampaignView);
            Button(root.transform, "##mainMenu_Practice", menu, "ChangeMenu", (int)MenuType.PracticeView);
            Button(root.transform, "##mainMenu_HighScores", menu, "StartHighScoreMenu");
            Button(root.transform, "##mainMenu_Profiles", menu, "ChangeMenu", (int)MenuType.ProfileView);
            Button(root.transform, "##mainMenu_Settings", menu, "ChangeMenu", (int)MenuType.SettingsView);
            Button(root.transform, "##mainMenu_About", menu, "ChangeMenu", (int)MenuType.AboutView);
            Button(root.transform, "##mainMenu_Quit", menu, "QuitGame");
            return root;
        });

        public static GameObject LanguageSettingsView() => Prefab(() =>
        {
            var (root, menu) = Screen<LanguageSettingsMenu>("LanguageSettingsView", "##languageSettingsMenu_Title");
            BackArrow(root.transform);
            // The option order fixes the indices the dropdown reports to ChangeLanguage: 0 is
            // English, 1 is German.
            TMP_Dropdown dropdown = Dropdown(root.transform, "Language", new[] { "##languageSettingsMenu_English", "##languageSettingsMenu_German" }, menu, "ChangeLanguage");
            Set(menu, "languageDropdown", dropdown);
            // The menu reads and saves the shared StartScene.Settings rather than a copy made
            // here.
            Set(menu, "gameSettings", StartScene.Settings);
            Button(root.transform, "##standard_Save", menu, "OnSave");
            return root;
        });

        public static GameObject PermissionsSettingsView() => Prefab(() =>
        {
            var (root, menu) = Screen<PermissionsSettingsMenu>("PermissionsSettingsView", "##permissionsSettingsMenu_Title");
            Text(root.transform, "##permissionsSettingsMenu_Text");
            Set(menu, "isDbSavingAllowedToggle", Toggle(root.transform, "AllowSaving", "##permissionsSettingsMenu_AllowSaving", menu, "OnIsDbSavingAllowedToggled"));
            Toggle wifiOnly = Toggle(root.transform, "WifiOnly", "##permissionsSettingsMenu_WifiOnly", menu, "OnIsDbSavingAllowedViaWifiOnlyToggled");
            // The wifi-only toggle is built not interactable, so on this screen it cannot be
            // clicked at first.
            wifiOnly.interactable = false;
            Set(menu, "isDbSavingAllowedViaWifiOnlyToggle", wifiOnly);
            Set(menu, "gameSettings", StartScene.Settings);
            // Start relies on the order Cancel, Reset, Save.
            Button(root.transform, "##standard_Cancel", menu, "OnCancel");
            Button(root.transform, "##standard_ResetToDefault", menu, "OnResetToDefaults");
            Button(root.transform, "##standard_Save", menu, "OnSave");
            return root;
        });

        public static GameObject AddProfileView() => NameScreen<AddProfileMenu>("AddProfileView", "##addProfileMenu_Title", "##addProfileMenu_Create", "AddProfile");

        /// <summary>A profile name screen: the name field that checks the name when the edit ends, its hidden warning and the confirm button.</summary>
        public static GameObject NameScreen<T>(string name, string title, string confirm, string method) where T : Menu => Prefab(() =>
        {
            var (root, menu) = Screen<T>(name, title);
            BackArrow(root.transform);
            TMP_InputField input = Input(root.transform, "ProfileName", 20);
            // The name is checked only when editing ends, not on every keystroke.
            UnityEngine.StandIn.Engine.Listen(input.onEndEdit, menu, "OnEndEdit");
            Set(menu, "inputField", input);
            TextMeshProUGUI warning = Text(root.transform, "", "Warning");
            // An alpha of 0 hides the warning while keeping it laid out. Showing it means changing
            // its color, not activating it.
            warning.color = new Color(0, 0, 0, 0);
            Set(menu, "warning", warning);
            Button(root.transform, confirm, menu, method);
            return root;
        });

        /// <summary>The popups' canvas, with its own EventSystem: the menu's is off while a dialog waits.</summary>
        public static GameObject BaseCanvas() => Prefab(() =>
        {
            GameObject root = Ui("BaseCanvas");
            Add<Canvas>(root);
            // The popups get their own EventSystem under this canvas so they can take input while
            // the menu's EventSystem is off.
            MainMenuScene.EventSystemObject("PopupEventSystem", root.transform);
            return root;
        });

        /// <summary>Texts in the order Menu.cs sets them: [0] kept, [1] heading, [2] body, [3] button.</summary>
        public static GameObject OneOptionPopup() => Popup("OneOptionPopup", "!", "ConfirmButton");

        /// <summary>Texts [1] heading, [2] body, [3] cancel, [4] confirm; buttons [0] cancel (no), [1] confirm (yes).</summary>
        public static GameObject TwoOptionsPopup() => Popup("TwoOptionsPopup", "?", "CancelButton", "ConfirmButton");

        /// <summary>
        /// Texts are created in a fixed order: icon, heading, body, then one label per button. This
        /// order produces the indices given in the popup summaries, so reordering these lines
        /// shifts those indices.
        /// </summary>
        private static GameObject Popup(string name, string icon, params string[] buttons) => Prefab(() =>
        {
            GameObject root = Ui(name);
            Add<ConfirmationDialog>(root);
            Text(root.transform, icon, "Icon");
            GameObject content = Ui("Content", root.transform);
            Text(content.transform, "", "Heading");
            Text(content.transform, "", "Body");
            // Buttons are created in parameter order with empty labels. TwoOptionsPopup passes
            // cancel before confirm, which makes cancel button [0] and confirm button [1].
            foreach (string button in buttons) Button(root.transform, "", name: button);
            return root;
        });
    }

    public static class PopupResources
    {
        public static void Register()
        {
            // Each path is bound to its builder method. Register must run before any of these
            // paths is loaded.
            UnityEngine.StandIn.Engine.RegisterResource("Prefabs/UI/Popups/BaseCanvas", Views.BaseCanvas);
            UnityEngine.StandIn.Engine.RegisterResource("Prefabs/UI/Popups/OneOptionPopup", Views.OneOptionPopup);
            UnityEngine.StandIn.Engine.RegisterResource("Prefabs/UI/Popups/TwoOptionsPopup", Views.TwoOptionsPopup);
        }
    }
}
