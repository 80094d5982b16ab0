/*
 * Checks the pause menu of the Pinata game started by PinataTests.Start: muting, pausing with
 * Escape, opening the how-to-play sheets from the pause menu, and restarting or leaving the scene.
 * Screen text and static state such as PinataGameManager.Instance and Time.timeScale are read
 * after each batch of commands. Every assertion therefore depends on the frames or waits issued
 * before it, which give the game time to react.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    public class IngameMenuTests
    {
        [Fact]
        public void OpenMenuPausesAndResumesAndToggleSoundShowsTheMuteIcon()
        {
            using TestGame game = PinataTests.Start(new PinataRunData());
            // Each press of M toggles mute, and one frame is enough for the mute mark to show in
            // the screen text.
            Assert.Contains("(muted)", game.Run("key M", "frames 1", "screen"));
            Assert.DoesNotContain("(muted)", game.Run("key M", "frames 1", "screen"));

            string paused = game.Run("key Escape", "frames 2", "screen");
            Assert.Contains("Paused\n[Resume]\n[Restart]\n[Settings]\n[How to play]\n[Back to menu]", paused);
            Assert.Equal(0f, Time.timeScale);
            // While the game is paused, Return and M must not reach it: after 30 frames the state
            // is still Select and sound is still unmuted.
            game.Run("key Return", "key M", "frames 30");
            Assert.Equal(PinataGameManager.PinataGameState.Select, PinataGameManager.Instance.GameState);
            Assert.False(AudioManager.Instance.PlayerMutedSound);

            Assert.DoesNotContain("Paused", game.Run("click Resume", "frames 2", "screen"));
            Assert.Equal(1f, Time.timeScale);
            Assert.Contains("Paused", game.Run("key Escape", "frames 2", "screen"));
            // Escape closes the pause menu as well as opening it.
            Assert.DoesNotContain("Paused", game.Run("key Escape", "frames 2", "screen"));
            game.Run("key Return", "frames 1");
            // Once the game is unpaused, Return submits the selection and the game moves on to
            // Waiting.
            Assert.Equal(PinataGameManager.PinataGameState.Waiting, PinataGameManager.Instance.GameState);
        }

        [Fact]
        public void HowToPlayOpensFromThePauseMenuAndClosesBackToIt()
        {
            using TestGame game = PinataTests.Start(new PinataRunData());
            string sheets = game.Run("key Escape", "frames 2", "click How to play", "frames 2", "screen");
            Assert.Contains("Pinata: you are blindfolded.", sheets);
            Assert.DoesNotContain("Paused", sheets);
            Assert.DoesNotContain("[Start]", sheets);
            // Back from the sheets returns to the pause menu, not to the game, and time stays
            // frozen at zero.
            Assert.Contains("Paused\n[Resume]", game.Run("click Next", "click Back", "frames 2", "screen"));
            Assert.Contains("Paused\n[Resume]", game.Run("click How to play", "frames 2", "key Escape", "frames 2", "screen"));
            Assert.Equal(0f, Time.timeScale);
        }

        [Fact]
        public void RestartReloadsTheSceneWithTheSameRunDataAndBackToMenuOpensTheMainMenu()
        {
            var run = new PinataRunData { AxisType = AxisType.Z };
            using TestGame game = PinataTests.Start(run);
            PinataGameManager before = PinataGameManager.Instance;
            // Restart loads Game5 again, and the 2.5-second wait covers the scene change.
            Assert.Contains("== scene Game5", game.Run("key Escape", "frames 2", "click Restart", "wait 2.5"));
            Assert.NotSame(before, PinataGameManager.Instance);
            // A new manager instance shows the scene was rebuilt, while GameManager keeps the very
            // same run object, so the Z axis carries over.
            Assert.Same(run, GameManager.Instance.RunDataToLoad);
            Assert.Equal(AxisType.Z, PinataGameManager.Instance.AxisType);
            // A restart in the middle of a game records no result on the profile.
            Assert.Empty(PersistenceManager.Instance.CurrentProfile.Results);

            string menu = game.Run("frames 2", "key Escape", "frames 2", "click Back to menu", "wait 2.5", "screen");
            Assert.Contains("== scene MainMenu", menu);
            Assert.Contains("[Practice]", menu);
            Assert.Equal("MainMenu", Engine.ActiveScene);
        }
    }
}
