/*
 * Drives each settings screen — audio, display, language, controls and permissions — and checks
 * the live effect on the mixer, the screen, quality, input and the data manager, as well as the
 * JSON written to the settings file. Slider and dropdown changes act at once, Cancel brings back
 * the earlier values, and Reset to default asks before restoring the defaults. Some tests restart
 * a TestGame on the same data folder to show that saved values come back, and the controls test
 * ends by playing the shell game with the rebound key.
 */
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Tests.ProfileMenuTests;

namespace Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Reads an exposed parameter of the start scene's mixer, ignoring the success flag that
        /// GetFloat returns.
        /// </summary>
        private static float Mixer(string parameter)
        {
            StartScene.Mixer.GetFloat(parameter, out float value);
            return value;
        }

        [Fact]
        public void AudioSlidersSetMixerAndSonificationVolumesWithResetCancelAndSave()
        {
            using TestGame game = TestGame.FirstStart();
            game.Run("click Settings", "click Audio", "choose MusicVolume 0", "choose SFXVolume 0.5", "choose PDVolume 0.4");
            // A volume of 0 maps to -80 dB, and 0.5 gives 20·log10(0.5), about -6.02 dB.
            Assert.Equal(-80f, Mixer("MusicVolume"));
            Assert.Equal(-6.02f, Mixer("SFXVolume"), 2);
            // The PD slider at 0.4 ends up in SharpDataManager's private masterVolume field as
            // 0.02.
            Assert.Equal(0.02f, Build.Get<float>(Object.FindObjectOfType<SharpDataManager>(), "masterVolume"), 4);

            Assert.Contains("Reset the audio settings to their defaults?", game.Run("click Reset to default", "screen"));
            // Confirming the reset puts the sliders straight back to their defaults of 0.9.
            Assert.Contains("MusicVolume: 0.9 (0..1)\nSound effects\nSFXVolume: 0.9", game.Run("click Confirm", "screen"));
            game.Run("choose MusicVolume 0.2", "click Cancel");
            // Cancel undoes the change to 0.2 and returns to the settings list.
            Assert.Equal(0.9f, StartScene.Settings.MusicVolume);
            Assert.Contains("[Permissions]", game.Screen());

            game.Run("click Audio", "choose MusicVolume 0.5", "click Save");
            Assert.Contains("\"musicVolume\":0.5", Settings(game));
            // Saving leaves the mixer at the level for 0.5, again about -6.02 dB.
            Assert.Equal(-6.02f, Mixer("MusicVolume"), 2);
        }

        [Fact]
        public void DisplaySettingsActOnScreenAndQualityAndResolutionReturnsAtNextStart()
        {
            string data;
            using (TestGame game = TestGame.FirstStart())
            {
                data = game.Data;
                string screen = game.Run("click Settings", "click Display", "screen");
                Assert.Contains("Resolution: <1920 x 1080> {1280 x 720|1600 x 900|1920 x 1080}", screen);
                Assert.Contains("ScreenMode: <Fullscreen window>", screen);
                Assert.Contains("Quality: <High>", screen);
                GameObject particles = Object.FindObjectOfType<Utility.QualityEnabler>().transform.GetChild(0).gameObject;
                game.Run("choose Resolution 0", "choose ScreenMode 3", "choose Quality 1");
                // Each dropdown takes effect at once: index 0 is 1280 x 720, ScreenMode index 3 is
                // Windowed, and quality index 1 is applied.
                Assert.Equal((1280, 720, FullScreenMode.Windowed, 1), (Screen.width, Screen.height, Screen.fullScreenMode, QualitySettings.GetQualityLevel()));
                Assert.True(particles.activeSelf);
                game.Run("click Save");
                // The QualityEnabler's child keeps its state while the screen is open and is
                // hidden only after Save at quality 1.
                Assert.False(particles.activeSelf);

                game.Run("click Display", "click Reset to default", "click Confirm", "frames 1");
                // The defaults are 1920 x 1080, exclusive fullscreen and quality level 2, shown as
                // Medium, which differs from the fullscreen window of the first start.
                Assert.Equal((1920, 1080, FullScreenMode.ExclusiveFullScreen, 2), (Screen.width, Screen.height, Screen.fullScreenMode, QualitySettings.GetQualityLevel()));
                Assert.Contains("Quality: <Medium>", game.Screen());
                game.Run("choose Resolution 1", "choose Quality 4", "click Cancel");
                // Cancel puts resolution and quality back to the values from the reset.
                Assert.Equal((1920, 1080, 2), (Screen.width, Screen.height, QualitySettings.GetQualityLevel()));
                game.Run("click Display", "choose Resolution 0", "click Save", "quit");
            }
            using TestGame again = new TestGame(data);
            // The next start applies the saved resolution of 1280 x 720 along with the screen mode
            // and quality from the reset.
            Assert.Equal((1280, 720), (Screen.width, Screen.height));
            string restarted = again.Run("click Settings", "click Display", "screen");
            Assert.Contains("ScreenMode: <Fullscreen>", restarted);
            Assert.Contains("Quality: <Medium>", restarted);
        }

        [Fact]
        public void LanguageSwitchRetranslatesEveryLabelAndDropdownAtOnce()
        {
            using TestGame game = TestGame.FirstStart();
            string screen = game.Run("click Settings", "click Language", "choose Language 1", "screen");
            // Choosing Deutsch retranslates the labels even before the change is saved.
            Assert.Contains("Sprache\n[<]\nLanguage: <Deutsch> {English|Deutsch}\n[Speichern]", screen);
            Assert.Contains("[Anzeige]\n[Steuerung]", game.Run("click Speichern", "screen"));
            screen = game.Run("click Anzeige", "screen");
            // The dropdown options are retranslated too, and the current selection is kept.
            Assert.Contains("ScreenMode: <Vollbildfenster> {Vollbild|Vollbildfenster|Maximiertes Fenster|Fenster}", screen);
            Assert.Contains("Quality: <Hoch>", screen);
        }

        [Fact]
        public void ControlsRebindInvertResetCancelAndNavigationTogglesAreSaved()
        {
            string data;
            using (TestGame game = TestGame.FirstStart())
            {
                data = game.Data;
                string screen = game.Run("click Settings", "click Controls", "screen");
                // Each action lists two bindings.
                Assert.Contains("Confirm\n[Return]\n[Space]\nCancel / back\n[Escape]\n[Backspace]", screen);
                Assert.Contains("Right\n[D]\n[RightArrow]", screen);

                game.Run("click Navigate menus with keyboard or controller", "click Keep the mouse pointer while using a controller");
                // The two toggles are written to the settings file straight away, before any Save.
                Assert.Contains("\"forceKeyboardControllerNavigation\":true,\"keepMouseDuringControllerUse\":true", Settings(game));
                // Rebinding Return to U and then clicking Cancel brings back Return and also turns
                // both toggles off in the file again.
                game.Run("click Return", "key U", "click Cancel");
                Assert.Contains("Confirm\n[Return]\n[Space]", game.Run("click Controls", "screen"));
                Assert.Contains("\"forceKeyboardControllerNavigation\":false,\"keepMouseDuringControllerUse\":false", Settings(game));

                game.Run("click Backspace", "key K", "click Invert camera (mouse)");
                Assert.Contains("Cancel / back\n[Escape]\n[K]", game.Screen());
                // Inverting the camera applies to hInput immediately.
                Assert.True(hInput.GetAxisInvert("lookY_mouse"));
                game.Run("click Reset to default", "click Confirm");
                // One frame after the reset, the bindings and the inversion are back at their
                // defaults.
                Assert.Contains("Cancel / back\n[Escape]\n[Backspace]", game.Run("frames 1", "screen"));
                Assert.False(hInput.GetAxisInvert("lookY_mouse"));

                // Rebinds the Right key from D to J and saves, then quits so that the next
                // TestGame loads the new binding.
                game.Run("click D", "key J", "click Save", "quit");
            }

            using TestGame again = new TestGame(data);
            again.Run("mouse 5 5");
            again.Play(new ShellGameRunData { AxisType = AxisType.X }, "Game42");
            ShellTests.Until(again, ShellGameManager.ShellGameState.Select);
            again.Run("key D", "wait 0.3");
            Assert.True(ShellTests.Highlighted(ShellSpawner.Instance.Shells[0, 0, 0]));
            again.Run("key J", "wait 0.3");
            // D no longer moves the highlight off the first shell, while J moves it to the next
            // one along the first index.
            Assert.True(ShellTests.Highlighted(ShellSpawner.Instance.Shells[1, 0, 0]));
        }

        [Fact]
        public void PermissionsDisableWifiOnlyWithoutSavingAndSaveCancelAndReset()
        {
            using TestGame game = TestGame.FirstStart();
            game.Run("click Settings", "click Permissions", "click Send anonymous research data", "click Only via Wi-Fi");
            Assert.Contains("[x] Send anonymous research data\n[x] Only via Wi-Fi\n", game.Screen());
            // Turning research data off disables Only via Wi-Fi and clears it.
            Assert.Contains("[ ] Only via Wi-Fi (disabled)", game.Run("click Send anonymous research data", "screen"));
            game.Run("click Send anonymous research data", "click Only via Wi-Fi", "click Save");
            // Save writes both flags to the file.
            Assert.Contains("\"isDbSavingAllowed\":true,\"isDbSavingAllowedViaWifiOnly\":true", Settings(game));

            // Cancel keeps the saved Only via Wi-Fi value.
            Assert.Contains("[x] Only via Wi-Fi", game.Run("click Permissions", "click Only via Wi-Fi", "click Cancel", "click Permissions", "screen"));
            Assert.Contains("Reset the permissions?", game.Run("click Reset to default", "screen"));
            Assert.Contains("[ ] Send anonymous research data\n[ ] Only via Wi-Fi (disabled)", game.Run("click Confirm", "screen"));
            // Reset clears both boxes and also changes the live settings object.
            Assert.False(StartScene.Settings.IsDbSavingAllowed);
        }

        [Fact]
        public void SettingsScreensWorkFromThePauseMenu()
        {
            using TestGame game = TestGame.FirstStart();
            // Registers a scene containing only the in-game menu, so the settings screens can be
            // reached from the pause menu without a running game.
            Engine.RegisterScene("PauseTest", () => IngameMenu.Build());
            Engine.LoadScene("PauseTest");
            game.Run("frames 2", "key Escape", "frames 1", "click Settings", "frames 1", "click Audio", "frames 1", "choose MusicVolume 0.5");
            // Opened from the pause menu, the audio screen still offers Cancel, Reset to default
            // and Save.
            Assert.Contains("[Cancel]\n[Reset to default]\n[Save]", game.Screen());
            Assert.Contains("[Permissions]", game.Run("click Save", "screen"));
            Assert.Contains("\"musicVolume\":0.5", Settings(game));
            // The < button goes back to the pause menu rather than the main menu.
            Assert.Contains("[Resume]", game.Run("click <", "frames 1", "screen"));
        }
    }
}
