/*
 * Runs the UFO game end to end through a test host. Each test starts a fresh game and launches a
 * run with the given run data. It then steers the player's UFO by pressing and releasing movement
 * keys frame by frame. Finally it checks the screen text, the wanted poster, the UFO material,
 * saved results and the adaptivity items. The helpers look up scene objects by tag and name, so a
 * run must be started before Fly or Poster is called.
 */
using System;
using System.Linq;
using AdaptivityCore;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class UfoTests
    {
        /// <summary>Starts the UFO game with run data as the menus hand it over.</summary>
        private static UfoGameManager Start(TestGame game, UfoRunData runData)
        {
            game.Play(runData, "Game100");
            return UfoGameManager.Instance;
        }

        /// <summary>Flies the UFO with the movement keys towards the target until done (false after 30 s).</summary>
        private static bool Fly(TestGame game, Func<Vector3> target, Func<bool> done)
        {
            Transform ufo = GameObject.FindGameObjectWithTag("Player").transform, cam = Camera.main.transform;
            var keys = new[] { KeyCode.D, KeyCode.A, KeyCode.E, KeyCode.Q };
            // 1800 frames is the only cap, so the 30 s in the summary holds only when one frame
            // stands for 1/60 s.
            for (int frame = 0; frame < 1800; frame++)
            {
                if (done()) break;
                // Subtracting 0.3 s of current velocity from the offset makes a moving UFO let go
                // of the keys before it reaches the target, instead of overshooting it.
                Vector3 d = target() - ufo.position - ufo.GetComponent<Rigidbody>().velocity * 0.3f;
                Vector3 r = cam.right, f = cam.forward;
                // Solves d = a·right + b·forward on the ground plane by Cramer's rule, using only
                // the x and z parts of the camera axes; with right (1,0,0) and forward (0,0,1),
                // det is 1, a is d.x and b is d.z.
                float det = r.x * f.z - r.z * f.x, a = (d.x * f.z - d.z * f.x) / det, b = (r.x * d.z - r.z * d.x) / det;
                // The 0.3 dead zone leaves both keys of an axis released once the UFO is close
                // enough on it. The order matches keys: D and A for ±a, E and Q for ±b.
                bool[] press = { a > 0.3f, a < -0.3f, b > 0.3f, b < -0.3f };
                for (int i = 0; i < 4; i++)
                {
                    if (press[i]) Engine.Press(keys[i]);
                    else Engine.Release(keys[i]);
                }
                game.Host.Frames(1);
            }
            // Releasing every key keeps later steps from starting with input still held.
            foreach (KeyCode key in keys) Engine.Release(key);
            return done();
        }

        /// <summary>
        /// Ignores height, so only the x and z coordinates count.
        /// </summary>
        private static float GroundDistance(Vector3 a, Vector3 b) => Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z));

        /// <summary>
        /// Dropping carriage returns lets the assertions match lines with "\n" alone.
        /// </summary>
        private static string Screen(TestGame game) => game.Screen().Replace("\r", "");

        private static string Poster() => GameObject.Find("WantedImage").GetComponent<RawImage>().texture.name;

        [Fact]
        public void PracticeRunCatchesWantedHumanCountsWrongOneAndEndsWithTheTimer()
        {
            using var game = TestGame.FirstStart();
            UfoGameManager manager = Start(game, new UfoRunData { IsAdaptivityEnabled = true });
            GameObject wanted = manager.WantedHuman;
            Assert.Same(wanted.transform, ((AdaptivityHuman)VallelioAdaptivityManager.Instance.CurrentItem(AbilityType.Ufo)).Reference);
            Assert.Equal(wanted.name + " preview", Poster());
            Assert.Contains("Time\n120.0", Screen(game));

            GameObject[] humans = GameObject.FindGameObjectsWithTag("Human");
            // Picks, among humans more than 4 units from the wanted one, the one whose nearest
            // neighbour is farthest away, so flying to it is unlikely to touch another human
            // first.
            GameObject wrong = humans.Where(h => h != wanted && GroundDistance(h.transform.position, wanted.transform.position) > 4)
                .OrderByDescending(h => humans.Where(o => o != h).Min(o => GroundDistance(o.transform.position, h.transform.position))).First();
            // The done check relies on Unity's bool overload, which is false once the object is
            // destroyed.
            Assert.True(Fly(game, () => wrong.transform.position, () => !wrong));
            string screen = Screen(game);
            Assert.Contains("Wrong human!", screen);
            Assert.Contains("Caught\n0", screen);
            Assert.Equal("WrongHuman", GameObject.Find("UfoMesh").GetComponent<MeshRenderer>().materials[1].name);

            // Stops once GroundPoint is within 2 units so the "Close!" text can be checked. The
            // next flight carries on until the manager picks a new wanted human.
            Assert.True(Fly(game, () => wanted.transform.position, () => GroundDistance(GameObject.Find("GroundPoint").transform.position, wanted.transform.position) < 2));
            Assert.Contains("Distance\nClose!", Screen(game));
            Assert.True(Fly(game, () => wanted.transform.position, () => !ReferenceEquals(manager.WantedHuman, wanted)));
            screen = Screen(game);
            Assert.Contains("Caught\n1", screen);
            Assert.Contains("+10", screen);
            Assert.Equal(manager.WantedHuman.name + " preview", Poster());

            Build.Set(manager, "playTime", 119f); // the clock moved on to one second before the end
            // Waiting 1.5 s from 119 carries the clock past the end of the run.
            game.Host.Wait(1.5f);
            screen = Screen(game);
            Assert.Contains("GAME OVER", screen);
            Assert.Contains("Humans caught: 1 | New high score!", screen);
            UfoRunData saved = Assert.IsType<UfoRunData>(Assert.Single(PersistenceManager.Instance.CurrentProfile.Results));
            Assert.Equal(new[] { "1", "1" }, saved.Values.Take(2));
        }

        [Fact]
        public void CampaignRunEndsWhenScoreIsReachedAndReportsCompletion()
        {
            using var game = TestGame.FirstStart();
            bool completed = false;
            UfoGameManager manager = Start(game, new UfoRunData { AxisType = AxisType.XZ, ScoreToReach = 2, IsCampaignLevel = true, OnCampaignLevelCompleted = () => completed = true });
            for (int caught = 0; caught < 2; caught++)
            {
                GameObject wanted = manager.WantedHuman;
                Assert.Equal(wanted.name + " preview", Poster());
                Assert.True(Fly(game, () => wanted.transform.position, () => !ReferenceEquals(manager.WantedHuman, wanted)));
            }
            // Two extra frames give end-of-run handling time to run before the flag is read.
            game.Host.Frames(2);
            Assert.True(completed);
            Assert.Contains("Humans caught: 2 | Level complete!", game.Screen());
        }

        [Fact]
        public void AdaptiveHumansNearerThePlayerAreHarder()
        {
            using var game = TestGame.FirstStart();
            Start(game, new UfoRunData { IsAdaptivityEnabled = true });
            Vector3 player = GameObject.FindGameObjectWithTag("Player").transform.position;
            // Builds every ordered pair within each HideDistanceTextThreshold group. Self pairs
            // never pass the filter, because a distance is never more than itself plus 2.
            var pairs = ((UfoStage2D)VallelioAdaptivityManager.Instance.CurrentItem(AbilityType.Ufo).Stage).Items.GroupBy(h => h.HideDistanceTextThreshold).SelectMany(g => g.SelectMany(a => g.Select(b => (near: a, far: b))))
                .Where(p => GroundDistance(p.far.Reference.position, player) > GroundDistance(p.near.Reference.position, player) + 2).ToList();
            Assert.NotEmpty(pairs);
            Assert.All(pairs, p => Assert.True(p.near.Difficulty > p.far.Difficulty));
        }
    }
}
