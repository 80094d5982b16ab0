/*
 * Plays the shell game through a TestGame by starting it with run data, waiting frame by frame for
 * a game state, and then moving the selection to the shell that holds the nut. The selection is
 * moved either with the arrow and E keys or with mouse moves and clicks. The helpers read the
 * shared singletons (ShellGameManager, ShellSpawner and the adaptivity manager) on every call, so
 * they always see the scene that is loaded now. The tests check the highlight, points worth the
 * difficulty times ten, difficulty going up after a find and down after a miss, lives, game over
 * with saved results, and the end of a campaign level.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AdaptivityCore;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    public class ShellTests
    {
        private static ShellGameManager Manager => ShellGameManager.Instance;
        /// <summary>
        /// The spawner's Shells is indexed in three dimensions (Shells[0, 0, 0]), and Cast flattens
        /// it so that LINQ can search it.
        /// </summary>
        private static ShellBehaviour[] Shells => ShellSpawner.Instance.Shells.Cast<ShellBehaviour>().ToArray();
        /// <summary>
        /// Single throws unless exactly one shell holds a nut, so every caller also checks that
        /// there is exactly one nut.
        /// </summary>
        private static ShellBehaviour NutShell => Shells.Single(s => s.Nut != null);
        /// <summary>
        /// The highlight is read from the shell animator's isSelected flag, not from the game
        /// manager.
        /// </summary>
        internal static bool Highlighted(ShellBehaviour shell) => shell.GetComponent<Animator>().GetBool("isSelected");
        /// <summary>
        /// Reads the current item for GameShellX only, so it matches only runs that use AxisType.X.
        /// </summary>
        private static float Difficulty => VallelioAdaptivityManager.Instance.CurrentItem(AbilityType.GameShellX).Difficulty;

        /// <summary>The shell game started as the difficulty select starts it, the mouse resting off the tables.</summary>
        private static TestGame Start(ShellGameRunData runData)
        {
            TestGame game = TestGame.FirstStart();
            game.Run("mouse 5 5");
            game.Play(runData, "Game42");
            return game;
        }

        internal static void Until(TestGame game, ShellGameManager.ShellGameState state)
        {
            // Steps at most 3600 frames. If the state never comes, the assert fails and reports
            // the state that was reached.
            for (int i = 0; i < 3600 && Manager.GameState != state; i++) game.Host.Frames(1);
            Assert.Equal(state, Manager.GameState);
        }

        private static void Press(TestGame game, KeyCode key, int times)
        {
            // Lets 0.3 s pass after each press so that each one registers as a separate step. A
            // count of zero presses nothing.
            for (int i = 0; i < times; i++) game.Run("key " + key, "wait 0.3");
        }

        /// <summary>Walks from the first shell with the axis keys: Horizontal over X (Z when Y has rows), Depth over Y or Z.</summary>
        private static void SelectWithKeys(TestGame game, ShellBehaviour target)
        {
            // Example with rows (NumShellsY > 1) and a target at (2, 1, 3): RightArrow twice, E
            // once, then LeftArrow three times. Without rows, a target at (1, 0, 2) takes
            // RightArrow once and E twice.
            var (x, y, z) = ShellSpawner.Instance.GetShellIndex(target);
            bool rows = ShellSpawner.Instance.NumShellsY > 1;
            Press(game, KeyCode.RightArrow, x);
            Press(game, KeyCode.E, rows ? y : z);
            if (rows) Press(game, KeyCode.LeftArrow, z);
            Assert.True(Highlighted(target));
        }

        private static string Point(ShellBehaviour shell)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(shell.transform.position);
            // Invariant formatting keeps '.' as the decimal point, so the mouse script line reads
            // the same in every culture.
            return FormattableString.Invariant($"{p.x} {p.y}");
        }

        [Theory]
        [InlineData(AxisType.X, "Horizontal")]
        [InlineData(AxisType.Y, "Vertical")]
        [InlineData(AxisType.Z, "Depth")]
        [InlineData(AxisType.XY, "Horizontal and vertical")]
        [InlineData(AxisType.XZ, "Horizontal and depth")]
        [InlineData(AxisType.ZY, "Depth and vertical")]
        [InlineData(AxisType.XYZ, null)]
        public void PracticeRoundOnEachAxisFindsTheNutWithTheAxisKeys(AxisType axis, string label)
        {
            using TestGame game = Start(new ShellGameRunData { IsAdaptivityEnabled = true, AxisType = axis });
            Until(game, ShellGameManager.ShellGameState.Select);
            // One extra frame after Select is reached, before the first shell is expected to be
            // highlighted.
            game.Host.Frames(1);
            Assert.True(Highlighted(ShellSpawner.Instance.Shells[0, 0, 0]));
            if (label != null) Assert.Contains(label, game.Screen());
            // Reads the manager's private activeAbilityType through Build.Get. The cast truncates,
            // so a difficulty of 0.35 gives 3 points.
            int points = (int)(VallelioAdaptivityManager.Instance.CurrentItem(Host.Build.Get<AbilityType>(Manager, "activeAbilityType")).Difficulty * 10);
            SelectWithKeys(game, NutShell);
            game.Run("key Return");
            Assert.Equal(ShellGameManager.ShellGameState.Reveal, Manager.GameState);
            // At the reveal the gain appears as "+points". After 1.2 s the score stands alone on
            // its own line.
            Assert.Contains("+" + points, game.Screen());
            Assert.Contains("\n" + points + "\n", game.Run("wait 1.2", "screen"));
        }

        [Fact]
        public void PracticeWithTheMouseFollowsTheAnswersAndEndsAtNoLivesSavingRunAndSession()
        {
            using TestGame game = Start(new ShellGameRunData { IsAdaptivityEnabled = true, AxisType = AxisType.X });
            Until(game, ShellGameManager.ShellGameState.Select);
            float played = Difficulty;
            ShellBehaviour nut = NutShell;
            // The cursor first rests elsewhere and then moves onto the nut's screen point, which
            // highlights it.
            game.Run("mouse 10 10", "mouse " + Point(nut));
            Assert.True(Highlighted(nut));
            // Moving the cursor away and clicking empty space clears the highlight and leaves the
            // game in Select.
            game.Run("mouse 5 5", "mouseclick 5 5");
            Assert.False(Highlighted(nut));
            Assert.Equal(ShellGameManager.ShellGameState.Select, Manager.GameState);
            game.Run("mouse " + Point(nut), "mouseclick " + Point(nut));
            Assert.Equal((int)(played * 10), Manager.Score);
            Until(game, ShellGameManager.ShellGameState.NextRound);
            // A found nut must raise the difficulty of the next round.
            Assert.True(Difficulty > played);
            for (int round = 0; round < 3; round++)
            {
                Until(game, ShellGameManager.ShellGameState.Select);
                played = Difficulty;
                // Three misses in a row, each on a shell with no nut. A fresh spawner is read
                // every round.
                ShellBehaviour empty = Shells.First(s => s.Nut == null);
                game.Run("mouse 5 5", "mouse " + Point(empty), "mouseclick " + Point(empty));
                // Counts occurrences of "(life)", so after the first, second and third miss it
                // expects 2, 1 and 0.
                Assert.Equal(2 - round, game.Screen().Split("(life)").Length - 1);
                // Only the first miss waits for NextRound and checks that the difficulty fell. The
                // third miss leads to game over.
                if (round == 0)
                {
                    Until(game, ShellGameManager.ShellGameState.NextRound);
                    Assert.True(Difficulty < played);
                }
            }
            int score = Manager.Score;
            // After 4 s the game-over screen must show the score taken just before it.
            string screen = game.Run("wait 4", "screen");
            Assert.Contains("GAME OVER", screen);
            Assert.Contains("Score: " + score + " | New high score!", screen);
            Assert.Contains("[Restart]", screen);
            ShellGameRunData saved = Assert.IsType<ShellGameRunData>(PersistenceManager.Instance.CurrentProfile.Results.Last());
            // The saved run holds the final score as its only value, written as a string.
            Assert.Equal(new[] { score.ToString() }, saved.Values);
            Assert.NotNull(PersistenceAdaptivityManager.Instance.CurrentAbility(AbilityType.GameShellX));
            Assert.Contains(Directory.GetDirectories(game.Data, "*", SearchOption.AllDirectories), d => d.EndsWith("GameShellX"));
            // Restarts the game, then checks that the destroyed scene left no language-change
            // handlers behind.
            game.Run("click Restart", "wait 2.5");
            TestGame.AssertNoLanguageHandlerOfADestroyedObject();
        }

        [Fact]
        public void CampaignRunEndsWhenTheScoreIsReachedAndCompletesTheLevel()
        {
            int completed = 0;
            using TestGame game = Start(new ShellGameRunData { AxisType = AxisType.X, IsCampaignLevel = true, ScoreToReach = 5, OnCampaignLevelCompleted = () => completed++ });
            while (Manager.Score < 5)
            {
                Until(game, ShellGameManager.ShellGameState.Select);
                game.Host.Frames(1);
                SelectWithKeys(game, NutShell);
                game.Run("key Space");
                // Each found nut adds points. While the score is below 5 the next state is
                // NextRound; once it is reached, the next state is GameOver.
                Until(game, Manager.Score < 5 ? ShellGameManager.ShellGameState.NextRound : ShellGameManager.ShellGameState.GameOver);
            }
            string screen = game.Run("wait 2", "screen");
            // The completion callback must fire exactly once, even though several rounds were
            // played.
            Assert.Equal(1, completed);
            Assert.Contains("Score: " + Manager.Score + " | Level complete!", screen);
            Assert.Contains("[Back to campaign]", screen);
            Assert.DoesNotContain("[Restart]", screen);
        }
    }
}
