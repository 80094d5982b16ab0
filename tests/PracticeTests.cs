/*
 * Walks through the practice menu: the welcome dialog, the game panels, the Pinata difficulty
 * screen with its high scores for each axis, and the how-to-play sheets of every game. Tutorial
 * flags on the current profile decide whether Start shows the sheets or loads the game directly.
 * The tests therefore check each flag after it is set and then check how Start behaves afterwards.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    public class PracticeTests
    {
        [Fact]
        public void PracticePinataStartsThroughTheCheatSheetsOnceThenLoadsGame5Directly()
        {
            using TestGame game = TestGame.FirstStart();
            Assert.Contains("Welcome to practice mode", game.Run("click Practice", "screen"));
            game.Run("click Confirm", "click PinataGamePanel", "wait 0.5");
            // After the click, only the third of the five panels is in the OpenGamePanel animator
            // state.
            Assert.Equal(new[] { false, false, true, false, false },
                game.Host.Active<ShowGameOptionsMenu>().Select(p => p.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("OpenGamePanel")));
            // The axis dropdown starts on x.
            Assert.Contains("Dropdown: <x> {x|y|z}", game.Run("click PlayPinataGame", "screen"));

            string sheets = game.Run("click Start", "screen");
            Assert.Contains("Pinata: you are blindfolded.", sheets);
            // On the first of five sheets, Previous is disabled, and Start stays disabled until
            // the last sheet is shown.
            Assert.Contains("[Previous] (disabled)\n[Next]\n[Back]\n[Start] (disabled)", sheets);
            // Four clicks on Next reach the fifth sheet, where Next becomes disabled and Start
            // becomes enabled.
            Assert.Contains("[Next] (disabled)\n[Back]\n[Start]\n", game.Run("click Next", "click Next", "click Next", "click Next", "screen"));
            // Going back one sheet disables Start again, so Start needs the last sheet to be
            // showing.
            Assert.Contains("[Start] (disabled)", game.Run("click Previous", "screen"));
            Assert.Contains("Loading ...", game.Run("click Next", "click Start", "screen"));
            game.Run("wait 2.5");
            Assert.Equal("Game5", Engine.ActiveScene);
            Assert.True(PersistenceManager.Instance.CurrentProfile.HasSeenPinataTutorial);
            // Going through the sheets marks the Pinata tutorial as seen, and practice runs are
            // loaded with adaptivity switched on.
            Assert.True(GameManager.Instance.RunDataToLoad.IsAdaptivityEnabled);

            game.Host.Wait(2.5f);
            int hits = 0;
            for (int round = 0; round < 4; round++)
            {
                // Even rounds aim at the target and odd rounds at the opposite end, and the
                // predicted hits are counted for the score check.
                hits += PinataTests.Round(game, round % 2 == 0 ? PinataTests.Target : PinataTests.Target > 0 ? -1f : 1f) ? 1 : 0;
            }
            // Each hit is worth 100 points on the score display.
            Assert.Contains("Score\n" + hits * 100 + "\n", game.Run("wait 1.1", "screen"));

            Assert.Contains("Game settings", game.Run("key Escape", "frames 2", "click Back to menu", "wait 2.5", "screen"));
            string start = game.Run("click Start", "screen");
            Assert.Contains("Loading ...", start);
            // Because the tutorial has been seen, Start now loads the game at once without showing
            // the sheets.
            Assert.DoesNotContain("How to play", start);
            game.Run("wait 2.5", "key Escape", "frames 2", "click Back to menu", "wait 2.5");
            // The second return from the game lands on the practice list, with Submarine as its
            // first entry.
            Assert.Contains("Practice\n[<]\n[Submarine]", game.Screen());
        }

        private static PinataRunData Result(AxisType axis, int score)
        {
            var run = new PinataRunData { AxisType = axis };
            // The values are hits, rounds and score: 300 points become 3 hits out of 10 rounds.
            run.SetValues(score / 100, 10, score);
            return run;
        }

        [Fact]
        public void DifficultySelectShowsEachProfilesBestForTheChosenAxisAndStartsWithIt()
        {
            using TestGame game = TestGame.FirstStart();
            PersistenceManager persistence = PersistenceManager.Instance;
            persistence.SendResult(Result(AxisType.X, 300));
            persistence.SendResult(Result(AxisType.X, 500));
            persistence.SendResult(Result(AxisType.Y, 200));
            persistence.AddProfile("Ben");
            // AddProfile makes Ben the current profile, so this result of 400 is stored as his.
            persistence.SendResult(Result(AxisType.X, 400));

            string x = game.Run("click Practice", "click Confirm", "click PlayPinataGame", "screen");
            // Axis X shows each profile's best score, highest first: Anna's 500 replaces her 300,
            // and Ben's 400 follows.
            Assert.Contains("High scores\nName\nScore\nAnna\n500\nBen\n400\n", x);
            string y = game.Run("choose Dropdown 1", "screen");
            // On axis Y only Anna's 200 is listed, followed directly by a button.
            Assert.Contains("High scores\nName\nScore\nAnna\n200\n[", y);
            Assert.Contains("Pinata: you are blindfolded.", game.Run("click Start", "screen"));
            // The axis chosen in the dropdown is written into the run data that gets loaded.
            Assert.Equal(AxisType.Y, GameManager.Instance.RunDataToLoad.AxisType);
        }

        [Fact]
        public void CheatSheetsOpenFromEachPracticePanelWithoutStartingAGame()
        {
            using TestGame game = TestGame.FirstStart();
            game.Run("click Practice", "click Confirm");
            foreach (var (show, first, cards) in new[]
            {
                ("ShowSubmarineCheatSheets", "Submarine: steer", 9), ("ShowDartCheatSheets", "Darts: one segment", 6),
                ("ShowPinataCheatSheets", "Pinata: you are", 5), ("ShowShellCheatSheets", "Shell game: a nut", 5), ("ShowUfoCheatSheets", "UFO: a human", 6),
            })
            {
                string screen = game.Run("click " + show, "screen");
                Assert.Contains(first, screen);
                Assert.DoesNotContain("[Start]", screen);
                // Next is disabled only on the last card, that is, when card equals cards minus 1.
                for (int card = 1; card < cards; card++) Assert.Equal(card == cards - 1, game.Run("click Next", "screen").Contains("[Next] (disabled)"));
                Assert.Contains("Practice\n[<]", game.Run("click Back", "screen"));
            }
            Profile profile = PersistenceManager.Instance.CurrentProfile;
            Assert.True(profile.HasSeenSubmarineTutorial && profile.HasSeenDartTutorial && profile.HasSeenPinataTutorial && profile.HasSeenShellTutorial && profile.HasSeenUfoTutorial);
            // Only viewing the sheets still sets every tutorial flag and never leaves the MainMenu
            // scene.
            Assert.Equal("MainMenu", Engine.ActiveScene);
        }
    }
}
