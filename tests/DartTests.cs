/*
 * Tests the dart mode in 2D and 3D by steering with held keys or clicking on the board, then
 * checking lives, rounds, board lines and the outcome recorded for the DISTANCE ability. The
 * helpers read private fields of the managers through Build.Get to find the current board or cube.
 * They turn a goal segment into a world point and then into a screen click. A move is timed at 3
 * units a second.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AdaptivityCore;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DartTests
    {
        /// <summary>
        /// Lives are counted as "(life)" markers in the screen text.
        /// </summary>
        private static int Lives(TestGame game) => Regex.Matches(game.Screen(), @"\(life\)").Count;

        /// <summary>
        /// Only renderers whose names start with "Line" count, so goal lines such as "GoalLine1"
        /// are left out.
        /// </summary>
        private static int BoardLines(TestGame game) => game.Host.Active<LineRenderer>().Count(l => l.name.StartsWith("Line"));

        /// <summary>
        /// Reads the manager's private currentStage field.
        /// </summary>
        private static Dartboard2D Stage() => Build.Get<Dartboard2D>(Object.FindObjectOfType<Mode2Manager>(), "currentStage");

        /// <summary>The middle of the goal segment, turned by the given degrees.</summary>
        private static Vector3 Goal(Dartboard2D stage, float turn = 0) =>
            AngleCalculator.AngleToPosition2D(Vector3.zero, (stage.CurrentRing - 0.5f) * stage.Radius / stage.Rings, stage.Degree + turn);

        private static void Click(TestGame game, Vector3 world)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(world);
            // Invariant culture keeps the decimal point a dot in the command text.
            game.Run(string.Format(CultureInfo.InvariantCulture, "mouseclick {0} {1}", screen.x, screen.y));
        }

        /// <summary>Holds the positive or negative key of each axis as long as the move at 3 units a second takes.</summary>
        private static void Move(TestGame game, params (float distance, KeyCode plus, KeyCode minus)[] axes)
        {
            // For example, a distance of −1.5 holds the minus key for 0.5 seconds.
            foreach (var (distance, plus, minus) in axes) game.Host.Hold(distance > 0 ? plus : minus, Mathf.Abs(distance) / 3f);
        }

        /// <summary>A first start, then the scene with the run data as the menus hand it over.</summary>
        private static TestGame Start(BaseRunData run, string scene)
        {
            TestGame game = TestGame.FirstStart();
            game.Play(run, scene);
            // One frame passes so that the scene has set up its first board before the test reads
            // it.
            game.Host.Frames(1);
            return game;
        }

        [Fact]
        public void PracticeRunDrawsSessionBoardsScoresKeyAimAndEndsWhenLivesAreGone()
        {
            using TestGame game = Start(new GM2RunData { IsAdaptivityEnabled = true }, "Game2");
            Dartboard2D first = Stage();
            // The board shown is the stage of the current adaptive DISTANCE item.
            Assert.Same(first, VallelioAdaptivityManager.Instance.CurrentItem(AbilityType.DISTANCE).Stage);
            Assert.Equal(first.Pieces, BoardLines(game));
            Assert.Contains("Round 1", game.Screen());
            Assert.Equal(3, Lives(game));

            Vector3 aim = Goal(first);
            // In 2D, x moves with D and A, and y moves with E and Q.
            Move(game, (aim.x, KeyCode.D, KeyCode.A), (aim.y, KeyCode.E, KeyCode.Q));
            // Return throws at the aimed point; the hit is recorded as OK, and no life is lost.
            game.Run("key Return", "frames 1");
            Assert.Equal(AdaptivityItem.AnswerState.OK, VallelioAdaptivityManager.Instance.CurrentItem(AbilityType.DISTANCE).Outcome);
            Assert.Contains("Replay", game.Screen());
            Assert.Equal(3, Lives(game));
            game.Host.Wait(1);
            // After one second the dart rests where the player marker is, and the goal line is
            // drawn.
            Vector3 shot = GameObject.FindGameObjectWithTag("Player").transform.position;
            Assert.Equal(shot, Object.FindObjectOfType<DartController>().transform.position);
            Assert.Contains(game.Host.Active<LineRenderer>(), l => l.name == "GoalLine1");

            // Three more rounds, each clicked half a turn away from the goal; each miss costs a
            // life (2, 1, 0), and every round brings a new goal position.
            for (int lives = 2; lives >= 0; lives--)
            {
                game.Run("key Return", "frames 1");
                Dartboard2D stage = Stage();
                Assert.NotEqual(first.GoalPosition, stage.GoalPosition);
                Click(game, Goal(stage, 180));
                game.Host.Frames(1);
                Assert.Equal(lives, Lives(game));
                first = stage;
            }
            // The game-over screen appears only after a delay, which 3.5 seconds covers.
            game.Host.Wait(3.5f);
            string screen = game.Screen();
            Assert.Contains("GAME OVER", screen);
            Assert.Contains("Hits: 1 | New high score!", screen);
            GM2RunData saved = Assert.IsType<GM2RunData>(PersistenceManager.Instance.CurrentProfile.Results.Last());
            Assert.Equal(new[] { "1", "4", "3" }, saved.Values);
            // The session is written to disk under a folder named DISTANCE.
            Assert.Contains(Directory.GetFiles(game.Data, "*", SearchOption.AllDirectories), f => Path.GetFileName(Path.GetDirectoryName(f)) == "DISTANCE");
        }

        [Fact]
        public void CampaignRunGrowsTheBoardLosesALifeOnTimeoutAndCompletesAtScoreToReach()
        {
            bool completed = false;
            // A campaign run that must reach 3 hits; the callback records completion.
            var run = new GM2RunData { AxisType = AxisType.XY, ScoreToReach = 3, IsCampaignLevel = true };
            run.OnCampaignLevelCompleted = () => completed = true;
            using TestGame game = Start(run, "Game2");
            // The campaign board starts with three lines.
            Assert.Equal(3, BoardLines(game));
            Click(game, Goal(Stage()));
            game.Run("frames 1", "key Return", "frames 2");

            // Just over ten seconds without an answer counts as a timeout and costs a life: 3
            // becomes 2.
            game.Host.Wait(10.1f);
            Assert.Equal(2, Lives(game));
            game.Run("key Return", "frames 1");
            Click(game, Goal(Stage()));
            game.Run("frames 1", "key Return", "frames 2");

            // Round 1 was a hit, round 2 timed out and round 3 was a hit, so round 4 now shows a
            // board with four lines.
            Assert.Contains("Round 4", game.Screen());
            Assert.Equal(4, BoardLines(game));
            Click(game, Goal(Stage()));
            // The third hit reaches ScoreToReach, but the completion callback only fires after the
            // end delay.
            Assert.False(completed);
            game.Host.Wait(3.5f);
            string screen = game.Screen();
            Assert.True(completed);
            Assert.Contains("Hits: 3 | Level complete!", screen);
            Assert.Contains("[Back to campaign]", screen);
            Assert.Equal(3, PersistenceManager.Instance.CurrentProfile.Results.Last().ScoreOfRun);
        }

        [Fact]
        public void CubeRunMovesOnThreeAxesAndScoresInTheTargetCell()
        {
            using TestGame game = Start(new GM2RunData { IsAdaptivityEnabled = true, AxisType = AxisType.XYZ }, "3D-Game2");
            var manager = Object.FindObjectOfType<Mode2Manager3D>();
            GameObject arena = Build.Get<GameObject>(manager, "currentCubeArena");
            // The cube arena has eight cells, and the private currentCubeNumber picks the target
            // among them.
            Assert.Equal(8, arena.transform.childCount);
            Vector3 target = arena.transform.GetChild(Build.Get<int>(manager, "currentCubeNumber")).position;
            // In 3D, x moves with D and A, y with W and S, and z with E and Q.
            Move(game, (target.x, KeyCode.D, KeyCode.A), (target.y, KeyCode.W, KeyCode.S), (target.z, KeyCode.E, KeyCode.Q));
            Assert.True(Vector3.Distance(target, GameObject.FindGameObjectWithTag("Player").transform.position) < 0.5f);
            game.Run("key Return", "frames 1");
            Assert.Equal(AdaptivityItem.AnswerState.OK, VallelioAdaptivityManager.Instance.CurrentItem(AbilityType.DISTANCE).Outcome);
            Assert.Equal(3, Lives(game));
            Assert.Contains("Replay", game.Screen());
        }
    }
}
