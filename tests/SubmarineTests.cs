/*
 * Plays the submarine game by steering the player straight to the checkpoint positions. Steer
 * holds one key pair per world axis for a time of distance divided by the speed. Reach and
 * ReachAll visit the checkpoints in their Number order and check the counter after each one. Leave
 * moves the player just outside the area around the next checkpoint. The helpers look up the
 * player by its tag, the checkpoints as active Trackables, the camera charge slider, and the lives
 * as screen lines. The tests cover 2D and 3D movement, the light (F) with its camera and charge,
 * lost lives and respawns, the level select, the spherical catch area and random checkpoint
 * placement.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AdaptivityCore;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The submarine game as the practice menus start it: adaptive run data with the axis type the
    /// difficulty select wrote (and the level path the level select wrote), handed to Game1 or
    /// 3D-Game1. The player finds each checkpoint by its position here, where a player follows the
    /// sound; the sound is muted (M), as the sonification is the slow part of a frame.
    /// </summary>
    public class SubmarineTests
    {
        private static TestGame Start(SubmarineGameRunData runData, string scene = "Game1")
        {
            TestGame game = TestGame.FirstStart();
            game.Play(runData, scene);
            return game;
        }

        private static Transform Player => GameObject.FindGameObjectWithTag("Player").transform;

        /// <summary>
        /// Sorting by Number makes index i the i-th checkpoint to reach, whatever order the host
        /// lists them in.
        /// </summary>
        private static Trackable[] Checkpoints(TestGame game) => game.Host.Active<Trackable>().OrderBy(t => t.Number).ToArray();

        /// <summary>
        /// Single throws unless exactly one active slider is named CameraCharge.
        /// </summary>
        private static float Charge(TestGame game) => game.Host.Active<Slider>().Single(s => s.name == "CameraCharge").value;

        /// <summary>
        /// Counts only lines that are exactly "(life)".
        /// </summary>
        private static int Lives(TestGame game) => game.Screen().Split('\n').Count(line => line == "(life)");

        /// <summary>Holds each world axis's keys (plus, minus) until the player is over the point (speed 4).</summary>
        private static void Steer(TestGame game, Vector3 to, params (KeyCode plus, KeyCode minus)[] keys)
        {
            // keys[axis] moves along world axis 0, 1 or 2 (x, y, z), so the pairs must follow the
            // world axes, not the key names.
            for (int axis = 0; axis < keys.Length; axis++)
            {
                float distance = to[axis] - Player.position[axis];
                // Distances within 0.05 are skipped. Otherwise the hold lasts distance / 4 s, so a
                // distance of -3 holds the minus key for 0.75 s.
                if (Math.Abs(distance) > 0.05f) game.Host.Hold(distance > 0 ? keys[axis].plus : keys[axis].minus, Math.Abs(distance) / 4f);
            }
        }

        /// <summary>Reaches checkpoint i from the centre of the last one; the counter goes up.</summary>
        private static void Reach(TestGame game, int i, params (KeyCode, KeyCode)[] keys)
        {
            Trackable[] checkpoints = Checkpoints(game);
            // Starting each leg from the centre of the previous checkpoint gives every leg a known
            // start. The 1.1 s wait lets the counter update before it is read.
            if (i > 0) Steer(game, checkpoints[i - 1].transform.position, keys);
            Steer(game, checkpoints[i].transform.position, keys);
            game.Host.Wait(1.1f);
            Assert.Contains((i + 1) + "/" + checkpoints.Length, game.Screen());
        }

        internal static void ReachAll(TestGame game, params (KeyCode, KeyCode)[] keys)
        {
            // The checkpoints are read afresh on every pass, so a changed list is noticed.
            for (int i = 0; i < Checkpoints(game).Length; i++) Reach(game, i, keys);
        }

        /// <summary>Moves along x away from the next checkpoint just out of its area (side 11, player 0.5); physics runs 50 times a second.</summary>
        private static void Leave(TestGame game, int next)
        {
            float offset = Player.position.x - Checkpoints(game)[next].transform.position.x;
            // 5.75 is half the area side plus half the player. At speed 4 and 60 frames a second,
            // one unit takes 15 frames, and the extra frame goes just past the edge. Example: at
            // an offset of 0 the hold is floor(87.25) = 87 frames, or 1.45 s. The player moves
            // away from the checkpoint with D if the offset is 0 or more, otherwise with A. Two
            // more frames let the physics see the exit.
            game.Host.Hold(offset >= 0 ? KeyCode.D : KeyCode.A, (float)Math.Floor((5.75f - Math.Abs(offset)) * 15f + 1f) / 60f);
            game.Host.Frames(2);
        }

        [Theory]
        [InlineData(AxisType.XY, KeyCode.D, KeyCode.A, KeyCode.W, KeyCode.S, KeyCode.E)]
        [InlineData(AxisType.XZ, KeyCode.D, KeyCode.A, KeyCode.E, KeyCode.Q, KeyCode.W)]
        [InlineData(AxisType.ZY, KeyCode.E, KeyCode.Q, KeyCode.W, KeyCode.S, KeyCode.D)]
        public void PracticeRunIn2DMovesWithTheAxisKeysLightsUpAndWinsAgainstTheClock(AxisType axis, KeyCode right, KeyCode left, KeyCode up, KeyCode down, KeyCode unused)
        {
            using TestGame game = Start(new SubmarineGameRunData { IsAdaptivityEnabled = true, AxisType = axis });
            Assert.Contains("0/5", game.Screen());
            Assert.Contains(LanguageHelper.GetText(axis.ToString()), game.Screen());

            game.Run("hold " + left + " 0.25", "hold " + down + " 0.25", "hold " + unused + " 0.25");
            // At speed 4, 0.25 s on each of the two axes gives one unit each, and the unused key
            // adds nothing.
            Assert.Equal("(-1.00, -1.00, 0.00)", Player.position.ToString());

            Camera camera = Camera.main;
            // With the light on (F), movement keys do nothing. The camera pulls back to z -22 and
            // culls the VisibleOnlyWithoutLight layer, while the charge drains to between 8 and
            // 8.6.
            game.Run("key F", "wait 1", "hold " + left + " 0.5");
            Assert.Equal("(-1.00, -1.00, 0.00)", Player.position.ToString());
            Assert.Equal(-22f, camera.transform.localPosition.z);
            Assert.Equal(~(1 << LayerMask.NameToLayer("VisibleOnlyWithoutLight")), camera.cullingMask);
            Assert.InRange(Charge(game), 8f, 8.6f);
            // Turning the light off brings the camera back to z -5, and the charge then stays
            // unchanged over a further second.
            game.Run("key F", "wait 1");
            Assert.Equal(-5f, camera.transform.localPosition.z);
            float charge = Charge(game);
            game.Run("wait 1");
            Assert.Equal(charge, Charge(game));

            ReachAll(game, (right, left), (up, down));
            string screen = game.Screen();
            Assert.Contains("GAME OVER", screen);
            var run = (SubmarineGameRunData)Assert.Single(PersistenceManager.Instance.CurrentProfile.Results);
            Assert.Equal(axis, run.AxisType);
            // The run's time, rounded to two decimals, appears in the game-over line. A profile
            // folder named after the axis keeps the time.
            Assert.Contains("Time: " + Math.Round(run.ScoreOfRun, 2) + "s | New high score!", screen);
            Assert.NotEmpty(Directory.GetDirectories(game.Data, "SubmarineAxis" + axis + "Time", SearchOption.AllDirectories));
        }

        [Fact]
        public void LeavingTheAreaCostsALifeAndRespawnsUntilGameOverWithRestartAndNothingSaved()
        {
            using TestGame game = Start(new SubmarineGameRunData { IsAdaptivityEnabled = true });
            // Leaving the first area before any checkpoint respawns the player at the origin and
            // costs one of the three lives.
            Leave(game, 0);
            Assert.Equal("(0.00, 0.00, 0.00)", Player.position.ToString());
            Assert.Equal(2, Lives(game));
            var notification = UnityEngine.Object.FindObjectOfType<SubmarineNotification>();
            // Waits at most 300 frames for the notification's private timed material to end.
            for (int i = 0; i < 300 && Build.Get<bool>(notification, "currentlyUsingTimedMaterial"); i++) game.Host.Frames(1);
            Assert.Equal("Stop", notification.GetComponent<MeshRenderer>().sharedMaterials[3].name); // the lost-life colour ends with its wait

            Reach(game, 0, (KeyCode.D, KeyCode.A), (KeyCode.W, KeyCode.S));
            Leave(game, 1);
            // Once a checkpoint has been reached, leaving the area respawns the player at that
            // checkpoint's centre.
            Assert.Equal(Checkpoints(game)[0].transform.position, Player.position);
            Assert.Equal(1, Lives(game));
            Assert.DoesNotContain("GAME OVER", game.Screen());

            // Losing the last life ends the level, and no result is saved.
            Leave(game, 1);
            string screen = game.Screen();
            Assert.Contains("GAME OVER", screen);
            Assert.Contains("Level not completed. Try again!", screen);
            Assert.Empty(PersistenceManager.Instance.CurrentProfile.Results);
            game.Run("click Restart", "wait 2.5");
            Assert.Contains("0/5", game.Screen());
            TestGame.AssertNoLanguageHandlerOfADestroyedObject();
            // Restarting brings back all three lives and the counter at 0/5.
            Assert.Equal(3, Lives(game));
        }

        [Fact]
        public void RunIn3DMovesInDepthAndTurnsTheCameraWhileTheLightIsOn()
        {
            using TestGame game = Start(new SubmarineGameRunData { IsAdaptivityEnabled = true, AxisType = AxisType.XYZ }, "3D-Game1");
            Assert.Contains("All three axes (3D)", game.Screen());
            // In 3D, Q moves the player along negative z, here one unit.
            game.Run("hold Q 0.25");
            Assert.Equal("(0.00, 0.00, -1.00)", Player.position.ToString());
            Leave(game, 0);
            Assert.Equal("(0.00, 0.00, 0.00)", Player.position.ToString());
            Assert.Equal(2, Lives(game));

            Transform camera = Camera.main.transform;
            // A pitch of 6 and a yaw of 354 (-6) are expected.
            game.Run("key F", "mouse 400 300"); // left of and below the centre: turns left and down
            Assert.Equal("Skybox", RenderSettings.skybox.name);
            Assert.Equal("(6.00, 354.00, 0.00)", camera.eulerAngles.ToString());
            // While the light is on, T turns the camera towards the checkpoint and E does not move
            // the player.
            game.Run("key T", "wait 1", "hold E 0.5");
            Assert.Equal("(0.00, 0.00, 0.00)", Player.position.ToString());
            Vector3 look = camera.forward, toCheckpoint = Checkpoints(game)[0].transform.position - Player.position;
            look.y = toCheckpoint.y = 0; // the camera tilts 30 degrees at most
            Assert.InRange(Vector3.Angle(look, toCheckpoint), 0f, 0.5f);
            // Turning the light off restores the dark skybox and resets the camera to no rotation.
            game.Run("key F", "wait 1");
            Assert.Equal("DarkSkybox", RenderSettings.skybox.name);
            Assert.InRange(Quaternion.Angle(camera.rotation, Quaternion.identity), 0f, 0.01f);

            // A trigger around the camera does not hide a wall farther on: the camera moves in front of the wall.
            var trigger = new GameObject("Trigger").AddComponent<BoxCollider>();
            var wall = new GameObject("Wall").AddComponent<BoxCollider>();
            var body = new GameObject("Body").AddComponent<Rigidbody>();
            // Kinematic, so the body stays where it is placed during the wait.
            body.isKinematic = true;
            wall.transform.SetParent(body.transform); // a ray hitting the wall reports the body, which has no collider
            trigger.isTrigger = true;
            trigger.transform.position = new Vector3(0, 0.5f, -3f);
            wall.transform.position = new Vector3(0, 0.5f, -1.5f);
            game.Run("wait 1");
            // The camera must end up between the wall at z -1.5 and the player, not behind the
            // wall at the trigger.
            Assert.InRange(camera.position.z, -1f, 0f);
            // Both objects are removed so that they cannot block the steering that follows.
            UnityEngine.Object.Destroy(trigger.gameObject);
            UnityEngine.Object.Destroy(body.gameObject);

            ReachAll(game, (KeyCode.D, KeyCode.A), (KeyCode.W, KeyCode.S), (KeyCode.E, KeyCode.Q));
            Assert.Contains("GAME OVER", game.Screen());
            Assert.Equal(AxisType.XYZ, Assert.Single(PersistenceManager.Instance.CurrentProfile.Results).AxisType);
        }

        [Fact]
        public void LevelSelectListsThePresetLevelThatPlaysWithItsObstacleAndScoresUnderItsName()
        {
            using TestGame game = TestGame.FirstStart();
            // Sets the run data that the level select reads, then opens that menu directly instead
            // of clicking through the menus.
            GameManager.Instance.RunDataToLoad = new SubmarineGameRunData { IsAdaptivityEnabled = true };
            game.Host.Active<MainMenu>().Single().ChangeMenu((int)MenuType.LevelSelectView);
            game.Host.Frames(1);
            string screen = game.Screen();
            Assert.Contains("Choose a level", screen);
            Assert.Contains("[Random level]", screen);
            Button level = game.Host.Active<Button>().Single(b => b.name == "Level(Clone)");
            // The preset level's button shows its name and its description as its text fields.
            Assert.Equal(new[] { "Level 1", "A prepared level with fixed checkpoints." }, level.GetComponentsInChildren<TMP_Text>().Select(t => t.text));

            game.Run("click Level 1");
            BaseRunData runData = GameManager.Instance.RunDataToLoad;
            Assert.Equal("Prefabs/Levels/2D/Level1", runData.LevelPath);
            game.Play(runData, "Game1");
            // 49 frames at speed 4 move the player about 3.27 units down, far enough to leave the
            // area. The player respawns at the origin and loses a life.
            game.Host.Hold(KeyCode.S, 49 / 60f);
            game.Host.Frames(2);
            Assert.Equal("(0.00, 0.00, 0.00)", Player.position.ToString());
            Assert.Equal(2, Lives(game));

            ReachAll(game, (KeyCode.D, KeyCode.A), (KeyCode.W, KeyCode.S));
            Assert.Contains("3/3", game.Screen());
            Assert.Contains("GAME OVER", game.Screen());
            // The result keeps the level's name key, not the translated text.
            Assert.Equal("levelInfo_Name", Assert.Single(PersistenceManager.Instance.CurrentProfile.Results).LevelName);
        }

        [Fact]
        public void LevelSelectAfterXyzListsThe3DLevelsKeepsTheAxesAndPlaysTheChosenOneWhereCheckpointsAreRound()
        {
            using TestGame game = TestGame.FirstStart();
            // With the tutorial marked as seen, the menus go straight to the game. Dropdown option
            // 3 chooses the xyz axes.
            PersistenceManager.Instance.CurrentProfile.HasSeenSubmarineTutorial = true;
            string screen = game.Run("click Practice", "click Confirm", "click PlaySubmarineGame", "choose Dropdown 3", "click Choose a level", "click Level 1", "screen");
            Assert.Equal("Prefabs/Levels/3D/Level1", GameManager.Instance.RunDataToLoad.LevelPath);
            Assert.Contains("Level: Level 1 | Description: A prepared level with fixed checkpoints.", screen);
            Assert.Contains("Dropdown: <xyz>", screen);
            game.Run("click Start", "wait 2.5");
            Assert.Equal("3D-Game1", UnityEngine.StandIn.Engine.ActiveScene);

            // A diagonal approach from the player's side, far point first so no leg crosses the sphere: not caught a bit beyond the radii (player 0.25), caught within.
            var keys = new[] { (KeyCode.D, KeyCode.A), (KeyCode.W, KeyCode.S), (KeyCode.E, KeyCode.Q) };
            Vector3 centre = Checkpoints(game)[0].transform.position, side = Player.position - centre;
            // One sign per axis points from the centre towards the player, and the vector is then
            // normalised.
            Vector3 diagonal = new Vector3(side.x < 0 ? -1 : 1, side.y < 0 ? -1 : 1, side.z < 0 ? -1 : 1).normalized;
            float reach = Checkpoints(game)[0].GetComponent<SphereCollider>().radius + 0.25f;
            // With radius 1, reach is 1.25, giving the points 3.5 (far), 1.45 (still not caught)
            // and 1.05 (caught). Steer goes one axis at a time, so only the far point is reached
            // from outside.
            foreach (float distance in new[] { reach * 2 + 1, reach + 0.2f, reach - 0.2f })
            {
                Steer(game, centre + diagonal * distance, keys);
                game.Host.Wait(0.2f);
                // The counter shows 1/3 only after the last step, the one within the radius.
                Assert.Equal(distance < reach, game.Screen().Contains("1/3"));
            }
            // Starts again at checkpoint 0. Steering onto a checkpoint that was already reached
            // only moves the player.
            ReachAll(game, keys);
            Assert.Contains("GAME OVER", game.Screen());
        }

        [Fact]
        public void AdaptiveCheckpointIn2DLiesOnTheRandomSideNotAlwaysOnTheLastOneOffered()
        {
            using TestGame game = Start(new SubmarineGameRunData { IsAdaptivityEnabled = true });
            var places = new HashSet<string>();
            for (int i = 0; i < 4; i++)
            {
                places.Add(Checkpoints(game)[0].transform.position.ToString());
                // Each restart places the checkpoints anew, and the position of the first one is
                // recorded four times.
                game.Run("key Escape", "click Restart", "wait 2.5");
            }
            // At least two of the four first-checkpoint positions must differ. The message lists
            // the positions seen.
            Assert.True(places.Count > 1, string.Join(" ", places));
        }
    }
}
