/*
 * Plays the Pinata game in scene Game5, using the slider and the Return key, and checks scoring,
 * game over, saving, axis controls and where the pinata spawns after a near miss. Start and Round
 * are shared helpers that other test classes also use. Round reads the private target through
 * Build.Get before it submits, so its hit prediction always uses the target of the round being
 * played.
 */
using System;
using System.Globalization;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PinataTests
    {
        /// <summary>
        /// Reads the private targetValue field of the current manager; the target changes from
        /// round to round, so it must be read before the round is submitted.
        /// </summary>
        public static float Target => Build.Get<float>(PinataGameManager.Instance, "targetValue");

        /// <summary>Starts Game5 with the run and waits through the blindfold intro.</summary>
        public static TestGame Start(PinataRunData run)
        {
            TestGame game = TestGame.FirstStart();
            game.Play(run, "Game5");
            game.Host.Wait(2.5f);
            return game;
        }

        /// <summary>Moves the X selection by the slider to value (-1..1), submits and skips the replay; true for a hit.</summary>
        public static bool Round(TestGame game, float value)
        {
            // The slider runs opposite to the selection: a value of -1 gives slider position 1, 0
            // gives 0.5, and 1 gives 0.
            game.Run("choose HorizontalSlider " + ((1 - value) / 2).ToString(CultureInfo.InvariantCulture));
            // A hit is predicted when the distance to the target is within the manager's
            // tolerance, with 0.001 of slack for float rounding.
            bool hit = Math.Abs(value - Target) <= PinataGameManager.Instance.Tolerance + 0.001f;
            // The first Return submits the selection, and the second skips the replay so that the
            // next round can start.
            game.Run("key Return", "frames 1", "key Return", "frames 2");
            return hit;
        }

        [Fact]
        public void TenRoundsScoreTheHitsThenGameOverShowsScoreAndSavesTheRun()
        {
            using TestGame game = Start(new PinataRunData());
            for (int round = 1; round <= 10; round++)
            {
                Assert.Equal(round, PinataGameManager.Instance.CurrentRound);
                // Every third round aims 0.5 away from the target, toward zero so the aim stays
                // inside -1..1. Rounds 3, 6 and 9 miss and the other seven hit.
                Assert.Equal(round % 3 != 0, Round(game, round % 3 != 0 ? Target : Target > 0 ? Target - 0.5f : Target + 0.5f));
                // By round 5 the hits are rounds 1, 2, 4 and 5, so 400 points are expected,
                // appearing twice in the screen text.
                if (round == 5) Assert.Equal(2, game.Run("wait 1.1", "screen").Split('\n').Count(l => l == "400"));
            }
            game.Host.Wait(4f);
            string screen = game.Screen();
            Assert.Contains("GAME OVER", screen);
            Assert.Contains("Rounds: 10 (0..10)", screen);
            // Seven hits at 100 points each give 700, and as the profile's first result this is a
            // new high score.
            Assert.Contains("Score: 700 | New high score!", screen);
            PinataRunData saved = (PinataRunData)Assert.Single(PersistenceManager.Instance.CurrentProfile.Results);
            // A saved run stores its hits, rounds and score as strings.
            Assert.Equal(new[] { "7", "10", "700" }, saved.Values);

            game.Run("click Restart", "wait 5");
            // After the restart, no language-change handler may remain registered for an object
            // destroyed along with the old scene.
            TestGame.AssertNoLanguageHandlerOfADestroyedObject();
            // Aiming at the end of the range opposite the target misses every round, so the score
            // is 0, below the best of 700.
            for (int round = 1; round <= 10; round++) Round(game, Target > 0 ? -1f : 1f);
            game.Host.Wait(4f);
            Assert.Contains("Score: 0 | Your best: 700", game.Screen());
            Assert.Equal(2, PersistenceManager.Instance.CurrentProfile.Results.Count);
        }

        [Theory]
        [InlineData(AxisType.X, KeyCode.D, "HorizontalSlider")]
        [InlineData(AxisType.Y, KeyCode.W, "VerticalSlider")]
        [InlineData(AxisType.Z, KeyCode.E, "VerticalSlider")]
        public void AxisKeysMoveTheSelectionAndItsSlider(AxisType axis, KeyCode key, string slider)
        {
            using TestGame game = Start(new PinataRunData { AxisType = axis });
            // Only one slider is active for each axis: the horizontal one for X, the vertical one
            // for Y and Z.
            Slider shown = Assert.Single(game.Host.Active<Slider>(), s => s.name.Contains("Slider"));
            Assert.Equal(slider, shown.name);
            float before = shown.value;
            game.Host.Hold(key, 0.5f);
            // Holding the key for half a second must move the slider by a noticeable but limited
            // amount.
            Assert.InRange(shown.value - before, 0.05f, 0.5f);
            game.Run("key Return", "frames 1");
            Assert.Equal(PinataGameManager.PinataGameState.Waiting, PinataGameManager.Instance.GameState);
        }

        [Fact]
        public void NearMissOnYSpawnsThePinataAwayFromTheSelection()
        {
            var run = new PinataRunData { AxisType = AxisType.Y };
            // A tolerance of 0.05 makes an offset of 0.2 a certain miss.
            Build.Set(run, "tolerance", 0.05f);
            using TestGame game = Start(run);
            float selected = Target > 0 ? Target - 0.2f : Target + 0.2f;
            // The slider pitches the first-person camera; the code reads the quaternion x of that pitch.
            float pitch = 2f * (float)Math.Asin((selected / 2f + 0.5f) * 0.34f - 0.29f) * Mathf.Rad2Deg;
            // Turns the camera pitch into the 0..1 range of the vertical slider: the slider spans
            // pitches from 6 degrees at 0 to -34.2 degrees at 1, over a width of 40.2.
            game.Run("choose VerticalSlider " + (1f - (pitch + 34.2f) / 40.2f).ToString(CultureInfo.InvariantCulture), "frames 2", "key Return", "frames 1");
            Assert.InRange(Build.Get<float>(PinataGameManager.Instance, "selectedValue") - selected, -0.01f, 0.01f);
            float aim = UnityEngine.Object.FindObjectOfType<PinataController>().CalcSpawnPosition(-selected).y;
            // On a miss, the pinata's height must be about 1.05 (0.35 times 3) away from the spawn
            // point calculated for the negated selection.
            Assert.InRange(Math.Abs(PinataGameManager.Instance.Pinata.transform.position.y - aim), 0.35f * 3f - 0.05f, 0.35f * 3f + 0.05f);
            game.Run("key Return", "frames 2");
            // The missed round leaves the score at 0.
            Assert.Equal(0, PinataGameManager.Instance.Score);
        }
    }
}
