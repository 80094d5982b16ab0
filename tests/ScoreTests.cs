/*
 * Fills profiles with results through SendResult and reads them back on the high-score screen and
 * on each profile's own score screen. It then checks that an adaptive Pinata game unlocks
 * achievements that are still there after a restart. The helpers always send results for the
 * current profile, so the order of calls to them and to AddProfile decides whose results they
 * become.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ScoreTests
    {
        private static void Pinata(AxisType axis, int hits)
        {
            var run = new PinataRunData { AxisType = axis };
            // A run of 10 rounds worth 100 points per hit.
            run.SetValues(hits, 10, hits * 100);
            PersistenceManager.Instance.SendResult(run);
        }

        /// <summary>A submarine run as its game stores it: under the name of the level played.</summary>
        private static void Submarine(float seconds)
        {
            var run = new SubmarineGameRunData { AxisType = AxisType.XY, LevelName = "Random level" };
            // The values are time, lives lost and light left, matching the column headers checked
            // below.
            run.SetValues(seconds, 1, 5);
            PersistenceManager.Instance.SendResult(run);
        }

        [Fact]
        public void HighScoresListEachProfilesOwnBestPerModeAndAxisInTheModesOrder()
        {
            using TestGame game = TestGame.FirstStart();
            Pinata(AxisType.X, 3);
            Pinata(AxisType.X, 5);
            Pinata(AxisType.Y, 9);
            Submarine(95);
            Submarine(120);
            PersistenceManager.Instance.AddProfile("Ben");
            Pinata(AxisType.X, 4);
            Submarine(80);
            // Cleo has no results, so she must appear on no list.
            PersistenceManager.Instance.AddProfile("Cleo");

            Assert.Contains("High scores\n[<]\n[Submarine]\n[Pinata]\n", game.Run("click High scores", "screen"));
            Assert.Contains("[<]\n[Horizontal]\n[Vertical]\n", game.Run("click Pinata", "screen"));
            // Each profile's best score is listed, highest first: Anna's 500 replaces her 300, and
            // Ben's 400 comes after it.
            Assert.Contains("[<]\nName\nScore\nAnna\n500\nBen\n400\n", game.Run("click Horizontal", "screen"));
            Assert.Contains("[<]\nName\nScore\nAnna\n900\n", game.Run("click <", "click Vertical", "screen"));
            string submarine = game.Run("click <", "click <", "click Submarine", "click Horizontal and vertical", "screen");
            // Submarine ranks by time, lowest first: Ben's 80 comes before Anna's 95, and Anna's
            // worse time of 120 is not listed.
            Assert.Contains("[<]\nName\nTime\nBen\n80\nAnna\n95\n", submarine);
            Assert.DoesNotContain("Cleo", submarine);
        }

        [Fact]
        public void AProfilesScoresShowEachRunsValuesPerModeAndAxis()
        {
            using TestGame game = TestGame.FirstStart();
            Pinata(AxisType.X, 3);
            Pinata(AxisType.X, 5);
            Pinata(AxisType.Y, 9);
            Submarine(95);
            game.Run("click Profiles", "click Scores");
            Assert.Contains("Scores\n[<]\n[Submarine]\n[Pinata]\n", game.Screen());
            // A profile's own screen lists every run on the axis, here with the later 500 run
            // above the 300 one.
            Assert.Contains("[<]\nHits\nRounds\nScore\n5\n10\n500\n3\n10\n300\n", game.Run("click Pinata", "click Horizontal", "screen"));
            Assert.Contains("[<]\nTime\nLives lost\nLight left\n95\n1\n5\n", game.Run("click <", "click <", "click Submarine", "click Horizontal and vertical", "screen"));
        }

        [Fact]
        public void AnAdaptiveGameReachingAThresholdUnlocksAndSavesTheAchievementShownOnTheAchievementsScreen()
        {
            string data;
            using (TestGame game = PinataTests.Start(new PinataRunData { IsAdaptivityEnabled = true }))
            {
                // Ten hits give 1000 points, enough to unlock every Pinata achievement from Novice
                // up to Master.
                for (int round = 0; round < 10; round++) Assert.True(PinataTests.Round(game, PinataTests.Target));
                string screen = game.Run("wait 4", "screen");
                Assert.Contains("Achievement unlocked!\nPinata: Novice\n", screen);
                Assert.Contains("Pinata: Master\n", screen);
                data = game.Data;
            }
            using TestGame again = new TestGame(data);
            again.Run("click Profiles", "click Achievements");
            Image[] medals = Object.FindObjectOfType<ShowAchievementsMenu>().GetComponentsInChildren<Image>().Where(i => i.name == "Medal").ToArray();
            // After the reload, medals 5 to 8 are white, which shows the unlocks were saved with
            // the profile.
            Assert.Equal(Enumerable.Range(0, 21).Select(id => id >= 5 && id <= 8), medals.Select(m => m.color == Color.white));
        }
    }
}
