using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A game started by the host in its own data folder, driven by script commands.</summary>
    public sealed class TestGame : IDisposable
    {
        private readonly StringWriter output = new StringWriter();
        public readonly StringWriter Log = new StringWriter();
        public GameHost Host { get; }
        public string Data { get; }

        public TestGame(string data = null, int seed = 1, bool development = false)
        {
            Data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Host = new GameHost(Data, seed, development, output, Log);
            Host.Start();
            Host.Frames(3);
        }

        /// <summary>Runs script lines and returns what they printed.</summary>
        public string Run(params string[] lines)
        {
            output.GetStringBuilder().Clear();
            foreach (string line in lines) Host.Run(line);
            return output.ToString();
        }

        public string Screen() => Host.Screen();

        /// <summary>Hands run data to a game scene as the menus do, and loads it.</summary>
        public void Play(BaseRunData runData, string scene)
        {
            GameManager.Instance.RunDataToLoad = runData;
            Engine.LoadScene(scene);
            Host.Frames(2);
        }

        /// <summary>First start in the default language: language, permissions and a first profile.</summary>
        public static TestGame FirstStart(string profile = "Anna", string data = null, int seed = 1, bool development = false)
        {
            var game = new TestGame(data, seed, development);
            game.Run("click Save", "click Save", "type " + profile, "click Create");
            return game;
        }

        /// <summary>Asserts that no object left with its scene still listens for a language change.</summary>
        public static void AssertNoLanguageHandlerOfADestroyedObject() =>
            Assert.DoesNotContain(PersistenceManager.Instance.OnLanguageChanged.GetInvocationList(), d => d.Target is UnityEngine.Object o && o == null);

        public void Dispose()
        {
            Assert.DoesNotContain(Engine.Errors, e => !e.StartsWith("Warning"));
        }
    }
}
