/*
 * Tests the adaptive item choice and ability estimate of VallelioAdaptivityManager together with
 * what PersistenceAdaptivityManager stores for each profile. The manager is a shared singleton, so
 * every test first builds a TestGame, then drives sessions directly through InitializeSession,
 * then NextItem and SetItemOutcome once per answer, then FinishSession. The upload tests start a
 * local ResearchDataServer on a free port and point StartScene.ServerAddress at it. They then
 * watch the session file in the DataNotSent folder and the folder where the server writes what it
 * receives. The last test checks that Alt+G toggles the debug graph in development builds only.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using AdaptivityCore;
using DataServer;
using Host;
using Xunit;
using State = AdaptivityCore.AdaptivityItem.AnswerState;

namespace Tests
{
    public class AdaptivityTests
    {
        private static VallelioAdaptivityManager Adaptivity => VallelioAdaptivityManager.Instance;

        /// <summary>A pinata session as PinataGameManager runs one: started from the stored ability, one answer per item, finished.</summary>
        private static EstimationSession PlayPinata(AbilityType a, params bool[] hits)
        {
            // A profile without a stored ability starts from 0, because CurrentAbility gives null
            // then.
            Adaptivity.InitializeSession(a, PersistenceAdaptivityManager.Instance.CurrentAbility(a) ?? 0, new StageGeneratorPinata());
            foreach (bool hit in hits)
            {
                Adaptivity.NextItem(a);
                Adaptivity.SetItemOutcome(a, hit ? State.Success : State.Fail);
            }
            // The returned session carries the CurrentAbility, Guid and ProfileId that later tests
            // check.
            return Adaptivity.FinishSession(a);
        }

        [Fact]
        public void PinataItemsFollowTheAbilityAndDeniedItemsWaitForTheReset()
        {
            using var game = TestGame.FirstStart();
            const AbilityType a = AbilityType.PinataX;
            Adaptivity.InitializeSession(a, PersistenceAdaptivityManager.Instance.CurrentAbility(a) ?? 0, new StageGeneratorPinata());
            AdaptivityItem first = Adaptivity.NextItem(a);
            // Asking for the next item again before an outcome is set returns the same item rather
            // than advancing.
            Assert.Same(first, Adaptivity.NextItem(a));
            // A denied item is replaced by another one, which stays current until ResetDeniedItems
            // brings the first one back.
            AdaptivityItem other = Adaptivity.DenyItem(a, first);
            Assert.NotSame(first, other);
            Assert.Same(other, Adaptivity.NextItem(a));
            Adaptivity.ResetDeniedItems(a);
            Assert.Same(first, Adaptivity.NextItem(a));

            bool[] hits = { true, false, false, true, false, false, false, true, true, true };
            foreach (bool hit in hits)
            {
                Adaptivity.NextItem(a);
                Adaptivity.SetItemOutcome(a, hit ? State.Success : State.Fail);
            }
            // Serializes the finished session with JsonUtility and reads it back with
            // System.Text.Json, so the fields are checked by their serialized names.
            JsonElement[] records = JsonDocument.Parse(UnityEngine.JsonUtility.ToJson(Adaptivity.FinishSession(a)))
                .RootElement.GetProperty("changeItemRecords").EnumerateArray().ToArray();
            // There are two records more than answers, so the loop matches answer i to record i +
            // 2 and never looks at the first two records.
            Assert.Equal(hits.Length + 2, records.Length);
            float Value(JsonElement r, string name) => r.GetProperty(name).GetSingle();
            for (int i = 0; i < hits.Length; i++)
            {
                JsonElement r = records[i + 2];
                // The outcome is serialized as a number: 1 for a hit and 2 for a miss.
                Assert.Equal(hits[i] ? 1 : 2, r.GetProperty("outcome").GetInt32());
                // Each item's difficulty lies within one unit of the ability it was chosen for,
                // and the ability stays within 1 to 10.
                Assert.InRange(Value(r, "normalizedDifficulty") - Value(r, "abilityBefore"), -1f, 1f);
                Assert.InRange(Value(r, "abilityAfter"), 1f, 10f);
                // A hit never lowers the ability and a miss never raises it.
                Assert.True(hits[i] ? Value(r, "abilityAfter") >= Value(r, "abilityBefore") : Value(r, "abilityAfter") <= Value(r, "abilityBefore"));
            }
            // The session was started at 0, yet the first answer starts from 1, the lower end of
            // the range checked above; the first hit then raises it, and the miss after it lowers
            // it.
            Assert.Equal(1f, Value(records[2], "abilityBefore"));
            Assert.True(Value(records[2], "abilityAfter") > 1 && Value(records[3], "abilityAfter") < Value(records[3], "abilityBefore"));
        }

        [Fact]
        public void AbilityIsCarriedToTheSameProfilesNextSessionOnlyAndDeletedWithIt()
        {
            string data, folder;
            float ability;
            using (var game = TestGame.FirstStart("Anna"))
            {
                data = game.Data;
                ability = PlayPinata(AbilityType.PinataY, true, true, false).CurrentAbility;
                // The profile id, with '-' replaced by '_', names the folder under ItemWindows,
                // and each ability gets its own subfolder holding itemWindow.wjson.
                folder = Path.Combine(data, "ItemWindows", PersistenceManager.Instance.CurrentProfile.ProfileId.Replace('-', '_'));
                Assert.True(File.Exists(Path.Combine(folder, "PinataY", "itemWindow.wjson")));
                // Quitting and then building a new TestGame on the same data folder gives a second
                // start of the same profile.
                game.Run("quit");
            }
            using (var game = new TestGame(data))
            {
                Assert.Equal(ability, PersistenceAdaptivityManager.Instance.CurrentAbility(AbilityType.PinataY));
                Adaptivity.InitializeSession(AbilityType.PinataY, ability, new StageGeneratorPinata());
                Assert.Equal(ability, Adaptivity.GetCurrentAbility(AbilityType.PinataY));
                Adaptivity.NextItem(AbilityType.PinataY);
                Adaptivity.SetItemOutcome(AbilityType.PinataY, State.Fail);
                // A single miss after the carried ability still leaves it above 1, which the
                // message credits to the answers kept in the item window.
                Assert.True(Adaptivity.FinishSession(AbilityType.PinataY).CurrentAbility > 1, "the window's answers count");

                PersistenceManager.Instance.AddProfile("Ben");
                // After AddProfile, CurrentAbility reads 0, so Anna's ability is not carried over
                // to Ben.
                Assert.Equal(0, PersistenceAdaptivityManager.Instance.CurrentAbility(AbilityType.PinataY));
                PersistenceManager.Instance.DeleteProfile("Anna");
                Assert.False(Directory.Exists(folder));
            }
        }

        [Fact]
        public void EveryGamesAbilityStartsASessionAndItsAnswersReachTheWindow()
        {
            using var game = TestGame.FirstStart();
            // Each game's ability, its stage generator and the two outcome states that mean right
            // and wrong in that game.
            var games = new (AbilityType a, IStageGenerator generator, State right, State wrong)[]
            {
                (AbilityType.DISTANCE, new StageGenerator2D(3, 1), State.OK, State.NOK),
                (AbilityType.GameShellXY, new ShellStageGenerator(AxisType.XY), State.Right, State.Wrong),
                (AbilityType.PinataZ, new StageGeneratorPinata(), State.Success, State.Fail),
                (AbilityType.SubmarineAxisXYZTime, new StageGeneratorSub(10, AxisType.XYZ), State.Correct, State.Incorrect),
            };
            foreach (var (a, generator, right, wrong) in games)
            {
                Adaptivity.InitializeSession(a, 0, generator);
                foreach (State outcome in new[] { right, wrong })
                {
                    Assert.NotNull(Adaptivity.NextItem(a));
                    Adaptivity.SetItemOutcome(a, outcome);
                }
                Adaptivity.FinishSession(a);
                // The answers are given right first, then wrong, yet the window's first record is
                // Incorrect and its second Correct. Each game's own states are thus stored as
                // Correct or Incorrect, and the empty third slot is read as Undefined.
                Assert.Equal(new[] { State.Incorrect, State.Correct, State.Undefined },
                    PersistenceAdaptivityManager.Instance.ItemWindows[(int)a].ChangeItemRecords.Take(3).Select(r => r?.Outcome ?? State.Undefined));
            }
            // No session ran for ufo4d, so it has no stored ability and reads 0.
            Assert.Equal(0, PersistenceAdaptivityManager.Instance.CurrentAbility(AbilityType.ufo4d));
        }

        // ------------------------------------------------------------------ upload

        private static int FreePort()
        {
            // Port 0 makes the system choose a free port; the listener is stopped at once so that
            // the server can bind to that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string Unsent(TestGame game) => Path.Combine(game.Data, "ItemWindows", "DataNotSent");

        private static void SetSaving(TestGame game, bool allowed)
        {
            // Opens the permissions view directly, then lets one frame pass before choosing the
            // saving option and saving.
            UnityEngine.Object.FindObjectOfType<MainMenu>().ChangeMenu((int)MenuType.PermissionsSettingsView);
            game.Run("frames 1", "choose AllowSaving " + (allowed ? 1 : 0), "click Save");
        }

        private static TestGame FirstStartAllowingSaving()
        {
            var game = new TestGame();
            // Walks the first-start screens with AllowSaving set to 1 before creating the profile
            // Anna, so that finished sessions are queued for upload.
            game.Run("click Save", "choose AllowSaving 1", "click Save", "type Anna", "click Create");
            return game;
        }

        [Fact]
        public void FinishedSessionIsSentAndItsFileRemoved()
        {
            int port = FreePort();
            // A unique temporary folder per test, so received files from other runs can't match.
            string received = Path.Combine(Path.GetTempPath(), "research-" + Guid.NewGuid().ToString("N"));
            var server = new ResearchDataServer(port, received);
            server.Start();
            StartScene.ServerAddress = "http://127.0.0.1:" + port + "/";
            try
            {
                using var game = FirstStartAllowingSaving();
                EstimationSession session = PlayPinata(AbilityType.PinataX, true);
                // The finished session is queued as exactly one file in DataNotSent.
                string file = Assert.Single(Directory.GetFiles(Unsent(game)));
                // Within three seconds the file is sent and deleted, and the server stores it as
                // <ability>/<session guid>.json.
                game.Host.Wait(3);
                Assert.False(File.Exists(file));
                string json = File.ReadAllText(Path.Combine(received, "PinataX", session.Guid + ".json"));
                Assert.Contains("\"profileId\":\"" + session.ProfileId + "\"", json);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void UnsentSessionStaysWhileServerIsDownOrSavingNotAllowedAndIsSentLater()
        {
            int port = FreePort();
            string received = Path.Combine(Path.GetTempPath(), "research-" + Guid.NewGuid().ToString("N"));
            // No server listens on this port yet, so the upload fails and the file stays.
            StartScene.ServerAddress = "http://127.0.0.1:" + port + "/";
            string data, file;
            EstimationSession session;
            using (var game = FirstStartAllowingSaving())
            {
                data = game.Data;
                session = PlayPinata(AbilityType.PinataZ, false);
                game.Host.Wait(3);
                file = Assert.Single(Directory.GetFiles(Unsent(game)));
                // Saving is disallowed before quitting, so the next start must hold the file back
                // even though the server is up.
                SetSaving(game, false);
                game.Run("quit");
            }
            var server = new ResearchDataServer(port, received);
            server.Start();
            try
            {
                using var game = new TestGame(data);
                // Forty seconds with the server up but saving disallowed: the file stays and
                // nothing arrives.
                game.Host.Wait(40);
                Assert.True(File.Exists(file));
                Assert.Empty(Directory.GetFileSystemEntries(received));
                SetSaving(game, true);
                // Once saving is allowed, 31 seconds are enough for the queued file to be sent and
                // removed.
                game.Host.Wait(31);
                Assert.False(File.Exists(file));
                Assert.True(File.Exists(Path.Combine(received, "PinataZ", session.Guid + ".json")));
            }
            finally
            {
                server.Stop();
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AltGTogglesTheDebugGraphInAnAdaptiveGameOfADevelopmentBuildOnly(bool development)
        {
            using var game = TestGame.FirstStart(development: development);
            game.Play(new PinataRunData { IsAdaptivityEnabled = true }, "Game5");
            // The first Alt+G shows the graph and the second hides it; in a non-development build
            // neither press shows anything.
            string shown = game.Run("key LeftAlt+G", "screen");
            string hidden = game.Run("key LeftAlt+G", "screen");
            Assert.Equal(development, shown.Contains("Difficulties ("));
            Assert.DoesNotContain("Difficulties (", hidden);
            // Checked after hiding: in a development build the Graph(Clone) child of IngameMenu
            // still exists, and otherwise it was never created.
            Assert.Equal(development, UnityEngine.GameObject.Find("IngameMenu").transform.Find("Graph(Clone)") != null);
        }
    }
}
