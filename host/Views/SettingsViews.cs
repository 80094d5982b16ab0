/*
 * Builds the settings hub and its audio, display and controls screens. The hub's icon buttons
 * switch menus by MenuType. Each sub-screen hands its controls to its menu component by field
 * name, and has Cancel, reset-to-default and Save buttons that call ResetToBackup, ResetToDefault
 * and SaveAndQuit. The audio screen takes StartScene's mixer and settings from the shared Assets
 * cache, and the controls screen carries the row prefabs for its bindings list.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>The settings screen and its audio, display and controls screens (main menu and pause menu).</summary>
    public static partial class Views
    {
        public static GameObject SettingsView() => Prefab(() =>
        {
            var (root, menu) = Screen<Menu>("SettingsView", "##settingsMenu_Title");
            BackArrow(root.transform);
            // Each icon button passes its MenuType to ChangeMenu as an int.
            IconButton(root.transform, "##settingsMenu_Audio", menu, MenuType.AudioSettingsView);
            IconButton(root.transform, "##settingsMenu_Display", menu, MenuType.DisplaySettingsView);
            IconButton(root.transform, "##settingsMenu_Controls", menu, MenuType.ControlsSettingsView);
            IconButton(root.transform, "##settingsMenu_Language", menu, MenuType.LanguageSettingsView);
            IconButton(root.transform, "##settingsMenu_Permissions", menu, MenuType.PermissionsSettingsView);
            return root;
        });

        /// <summary>A button whose focus frame IconButtonHelper shows while it is the selected icon button.</summary>
        private static void IconButton(Transform parent, string label, Menu menu, MenuType menuType)
        {
            Button button = Button(parent, label, menu, "ChangeMenu", (int)menuType);
            // The Focus image is made on the button and handed to IconButtonHelper as the object
            // it toggles.
            Add<IconButtonHelper>(button.gameObject, "objectToToggle", Image(button.transform, "Focus").gameObject);
        }

        public static GameObject AudioSettingsView() => Prefab(() =>
        {
            var (root, menu) = Screen<AudioSettingsMenu>("AudioSettingsView", "##audioSettingsMenu_Title");
            // Mixer and Settings come from the Assets cache, so within one run they are the same
            // objects that AudioManager and the other managers received in the start scene.
            Set(menu, "audioMixer", StartScene.Mixer);
            Set(menu, "settings", StartScene.Settings);
            Text(root.transform, "##audioSettingsMenu_Music");
            // Each volume slider runs from 0 to 1 and calls its own setter on the menu.
            Set(menu, "musicSlider", Slider(root.transform, "MusicVolume", 0f, 1f, menu, "SetMusicVolume"));
            Text(root.transform, "##audioSettingsMenu_SFX");
            Set(menu, "sfxSlider", Slider(root.transform, "SFXVolume", 0f, 1f, menu, "SetSFXVolume"));
            Text(root.transform, "##audioSettingsMenu_PD");
            Set(menu, "pdSlider", Slider(root.transform, "PDVolume", 0f, 1f, menu, "SetPDVolume"));
            Button(root.transform, "##standard_Cancel", menu, "ResetToBackup");
            Button(root.transform, "##standard_ResetToDefault", menu, "ResetToDefault");
            Button(root.transform, "##standard_Save", menu, "SaveAndQuit");
            return root;
        });

        /// <summary>Screen modes in FullScreenMode order, quality names in quality level order.</summary>
        public static GameObject DisplaySettingsView() => Prefab(() =>
        {
            var (root, menu) = Screen<GraphicsSettingsMenu>("DisplaySettingsView", "##displaySettingsMenu_Title");
            Text(root.transform, "##displaySettingsMenu_Resolution");
            // The resolution dropdown starts with an empty option list.
            Set(menu, "resolutionDropdown", Dropdown(root.transform, "Resolution", new string[0], menu, "SetResolution"));
            Text(root.transform, "##displaySettingsMenu_ScreenMode");
            // Option i lines up with FullScreenMode value i: ExclusiveFullScreen 0,
            // FullScreenWindow 1, MaximizedWindow 2, Windowed 3.
            Set(menu, "screenModeDropdown", Dropdown(root.transform, "ScreenMode", new[]
            {
                "##displaySettingsMenu_ScreenMode_ExclusiveFullScreen", "##displaySettingsMenu_ScreenMode_FullScreenWindow",
                "##displaySettingsMenu_ScreenMode_MaximizedWindow", "##displaySettingsMenu_ScreenMode_Windowed",
            }, menu, "SetFullScreenMode"));
            Text(root.transform, "##displaySettingsMenu_Quality");
            // Six names for quality levels 0 to 5, from VeryLow up to Ultra.
            Set(menu, "qualityDropdown", Dropdown(root.transform, "Quality", new[]
            {
                "##displaySettingsMenu_Quality_VeryLow", "##displaySettingsMenu_Quality_Low", "##displaySettingsMenu_Quality_Medium",
                "##displaySettingsMenu_Quality_High", "##displaySettingsMenu_Quality_VeryHigh", "##displaySettingsMenu_Quality_Ultra",
            }, menu, "SetQuality"));
            Button(root.transform, "##standard_Cancel", menu, "ResetToBackup");
            Button(root.transform, "##standard_ResetToDefault", menu, "ResetToDefault");
            Button(root.transform, "##standard_Save", menu, "SaveAndQuit");
            return root;
        });

        public static GameObject ControlsSettingsView() => Prefab(() =>
        {
            var (root, menu) = Screen<ControlsMenu>("ControlsSettingsView", "##controlsSettingsMenu_Title");
            GameObject scroll = Ui("Bindings", root.transform);
            GameObject content = Ui("Content", scroll.transform);
            Add<ScrollRect>(scroll, "content", content.transform);
            Add<AutoScroll>(scroll);
            Set(menu, "rebindParent", content.transform);
            Set(menu, "scrollbar", Add<Scrollbar>(Ui("Scrollbar", root.transform)));
            Set(menu, "cancelQuitButton", Button(root.transform, "##standard_Cancel", menu, "ResetToBackup"));
            Set(menu, "resetToDefaultButton", Button(root.transform, "##standard_ResetToDefault", menu, "ResetToDefault"));
            Set(menu, "saveAndQuitButton", Button(root.transform, "##standard_Save", menu, "SaveAndQuit"));
            // The number after each row name is how many texts the row gets: one for the header
            // and the label, two for the greyed-out rebind.
            Set(menu, "header", Row("Header", 1));
            Set(menu, "divLabel", Row("Label", 1));
            Set(menu, "greyedOutRebind", Row("GreyedOutRebind", 2));
            // The toggle row is a bare Toggle built with no parent.
            Set(menu, "toggleRebind", Prefab(() => Toggle(null, "ToggleRebind", "").gameObject));
            Set(menu, "keyRebind", Prefab(() =>
            {
                GameObject row = Row("KeyRebind", 1);
                // The key row has one text plus Primary and Alternate buttons, each carrying its
                // own UIRebindKey.
                foreach (string key in new[] { "Primary", "Alternate" }) Add<UIRebindKey>(Button(row.transform, "", name: key).gameObject);
                return row;
            }));
            return root;
        });

        /// <summary>A row prefab of the controls list with a number of texts.</summary>
        private static GameObject Row(string name, int texts) => Prefab(() =>
        {
            GameObject row = Ui(name);
            // Texts are named Text0 up to one less than the count: Row("GreyedOutRebind", 2) gives
            // Text0 and Text1, and a count of 0 gives a row with no texts.
            for (int i = 0; i < texts; i++) Text(row.transform, "", "Text" + i);
            return row;
        });
    }
}
