/*
 * Tests the campaign map through text commands. A node's state is read from its button sprite's
 * name, and completed levels from the profile file on disk. Completing node 0, the tutorial,
 * unlocks 10, 20 and 30. Playing a node shows the cheat sheets once and then loads the level. A
 * win stores the node as completed, while a loss offers a restart of the same run data. Completing
 * node 120 unlocks achievement 0, reveals node 130 and shows a congratulations message one time
 * only.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class CampaignTests
    {
        /// <summary>
        /// The node ids in the order the map lists them, which is not numeric order, so that Map
        /// and States give their entries in the same sequence.
        /// </summary>
        private static readonly int[] Ids = { 0, 10, 20, 30, 40, 50, 60, 70, 80, 71, 81, 100, 110, 90, 120 };

        /// <summary>Each shown node with the state its sprite shows, in map order.</summary>
        private static string States(TestGame game) =>
            string.Join(" ", game.Host.Active<Node>().Select(n => n.Id + ":" + n.GetComponent<Button>().image.sprite.name.Substring(4)));

        /// <summary>
        /// Completed wins over unlocked; for example, Map(new[] { 0 }, 10, 20, 30) gives
        /// "0:Completed 10:Unlocked 20:Unlocked 30:Unlocked 40:Locked …", and every other id is
        /// Locked.
        /// </summary>
        private static string Map(int[] completed, params int[] unlocked) =>
            string.Join(" ", Ids.Select(id => id + ":" + (completed.Contains(id) ? "Completed" : unlocked.Contains(id) ? "Unlocked" : "Locked")));

        /// <summary>
        /// Single throws unless exactly one profile file exists in the data folder.
        /// </summary>
        private static string ProfileFile(TestGame game) => File.ReadAllText(Directory.GetFiles(game.Data, "profile_*.psop").Single());

        [Fact]
        public void NewProfileSeesOnlyTheTutorialUnlockedClosingItUnlocksTheFirstRowAndAPreviewShowsModeAxisAndGoal()
        {
            using TestGame game = TestGame.FirstStart();
            game.Run("click Campaign");
            Assert.Equal(Map(new int[0], 0), States(game));
            // A locked node opens no preview and leaves the run data unset.
            Assert.DoesNotContain("Score to reach", game.Run("click node 40", "screen"));
            Assert.Null(GameManager.Instance.RunDataToLoad);

            Assert.Contains("Welcome!\nPlay the levels one after another.", game.Run("click node 0", "screen"));
            Assert.DoesNotContain("Welcome!", game.Run("click Close", "screen"));
            Assert.Equal(Map(new[] { 0 }, 10, 20, 30), States(game));
            Assert.Contains("\"completedLevels\":[0]", ProfileFile(game));
            Image[] lines = Object.FindObjectOfType<CampaignMenu>().GetComponentsInChildren<Image>().Where(i => i.name.Contains('-')).ToArray();
            // Connection images are the ones named with a '-'; only lines starting at node 0 are
            // white, and every other line is grey (0.6).
            Assert.All(lines, l => Assert.Equal(l.name.StartsWith("0-") ? Color.white : new Color(0.6f, 0.6f, 0.6f), l.color));

            Assert.Contains("Pinata | Horizontal\nGoal\nScore to reach:\n400\n[Play]\n[How to play]\n[Close]", game.Run("click node 20", "screen"));
            Assert.True(GameManager.Instance.RunDataToLoad.IsCampaignLevel);
        }

        [Fact]
        public void PlayShowsTheCheatSheetsFirstThenAWinCompletesTheNodeAndBackReopensTheMap()
        {
            using TestGame game = TestGame.FirstStart();
            game.Run("click Campaign", "click node 0", "click Close", "click node 20");
            Assert.Contains("Pinata: you are blindfolded.", game.Run("click Play", "screen"));
            // Four clicks on Next page through the cheat sheets before Start loads the Pinata
            // scene.
            Assert.Contains("== scene Game5", game.Run("click Next", "click Next", "click Next", "click Next", "click Start", "wait 2.5"));
            game.Host.Wait(2.5f);
            // Each round aims at the target, and four hits give the 400 points needed to reach the
            // goal.
            for (int round = 0; round < 4; round++) Assert.True(PinataTests.Round(game, PinataTests.Target));
            Assert.Contains("Score: 400 | Level complete!", game.Run("wait 4", "screen"));
            Assert.Contains("\"completedLevels\":[0,20]", ProfileFile(game));

            Assert.Contains("== scene MainMenu", game.Run("click Back to campaign", "wait 2.5"));
            Assert.Contains("Campaign\n[<]", game.Screen());
            Assert.Equal(Map(new[] { 0, 20 }, 10, 30, 50), States(game));
        }

        [Fact]
        public void ASeenGameStartsDirectlyAndALostLevelOffersARetryOfTheSameRun()
        {
            using TestGame game = TestGame.FirstStart();
            PersistenceManager.Instance.AddCompletedLevel(0);
            PersistenceManager.Instance.CurrentProfile.HasSeenPinataTutorial = true;
            string start = game.Run("click Campaign", "click node 20", "click Play", "screen");
            Assert.Contains("Loading ...", start);
            Assert.DoesNotContain("blindfolded", start);
            BaseRunData run = GameManager.Instance.RunDataToLoad;
            game.Host.Wait(5f);
            // Aiming at the side opposite the target makes all ten rounds miss, leaving the score
            // at 0.
            for (int round = 0; round < 10; round++) Assert.False(PinataTests.Round(game, PinataTests.Target > 0 ? -1f : 1f));
            string screen = game.Run("wait 4", "screen");
            Assert.Contains("Score: 0 | Level not completed. Try again!\n[Restart]\n[Back to campaign]", screen);

            Assert.Contains("== scene Game5", game.Run("click Restart", "wait 2.5"));
            // Restart reuses the same run data object, and the loss adds no completed level.
            Assert.Same(run, GameManager.Instance.RunDataToLoad);
            Assert.Equal(new[] { 0 }, PersistenceManager.Instance.CurrentProfile.CompletedLevels);
        }

        [Fact]
        public void CompletingNode120UnlocksTheAchievementShowsNode130AndTheCongratulations()
        {
            using TestGame game = TestGame.FirstStart();
            // The first 14 ids are completed, so 120 is the last node still open.
            foreach (int id in Ids.Take(14)) PersistenceManager.Instance.AddCompletedLevel(id);
            Assert.Contains("Submarine | All three axes (3D)\nGoal\nReach the target", game.Run("click Campaign", "click node 120", "frames 1", "screen"));
            game.Run("click Play");
            while (game.Host.Active<Button>().Any(b => b.name == "Next" && b.interactable)) game.Run("click Next");
            game.Run("click Start", "wait 2.5");
            Assert.Equal("3D-Game1", Engine.ActiveScene);
            SubmarineTests.ReachAll(game, (KeyCode.D, KeyCode.A), (KeyCode.W, KeyCode.S), (KeyCode.E, KeyCode.Q));
            string screen = game.Run("click Back to campaign", "wait 2.5", "screen");
            Assert.Contains("Achievement unlocked!\nCampaign complete", screen);
            Assert.True(PersistenceManager.Instance.IsAchievementUnlocked(0));
            // Node 130 is listed first and is already completed, followed by all 15 ids completed.
            Assert.Equal("130:Completed " + Map(Ids), States(game));
            Assert.Contains("Congratulations!\nYou have completed the campaign.", game.Run("frames 1", "screen"));
            // Reopening the map does not show the congratulations again.
            Assert.DoesNotContain("Congratulations!", game.Run("click Close", "click <", "click Campaign", "frames 2", "screen"));
        }
    }
}
