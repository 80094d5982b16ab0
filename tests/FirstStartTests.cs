/*
 * Drives a fresh game through its first start and then a second start over the same data folder,
 * checking each screen in turn and the files written to disk. Each test builds a TestGame, sends
 * it text commands through Run and reads back the rendered screen text. The second test reuses the
 * folder of a disposed first game to show that the profile and language survive a restart.
 */
using System.IO;
using System.Linq;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    public class FirstStartTests
    {
        [Fact]
        public void FirstStartAsksLanguagePermissionsAndProfileThenShowsMainView()
        {
            using var game = new TestGame();
            Assert.Contains("Language", game.Screen());
            // Choosing language index 1 switches the UI to German, as the later assert on
            // Language.German confirms, so the following buttons are clicked by their German
            // labels.
            game.Run("choose Language 1", "click Speichern");
            Assert.Contains("Berechtigungen", game.Screen());
            game.Run("click Speichern");
            string screen = game.Screen();
            Assert.Contains("Neues Profil", screen);
            Assert.DoesNotContain("[<]", screen);
            // A name made only of spaces is refused with a message instead of creating a profile.
            Assert.Contains("Bitte gib einen Namen ein.", game.Run("type   ", "screen"));
            game.Run("type Anna", "click Erstellen");
            Assert.Contains("[Übungsmodus]", game.Screen());
            string[] files = Directory.GetFiles(game.Data).Select(Path.GetFileName).ToArray();
            Assert.Contains("GameSettings.pso", files);
            Assert.Contains("KeyBindings.xml", files);
            // Exactly one profile file must exist, named with the profile_ prefix and the .psop
            // extension.
            Assert.Single(files, f => f.StartsWith("profile_") && f.EndsWith(".psop"));
        }

        [Fact]
        public void SecondStartOpensMainViewWithProfileAndLanguageKept()
        {
            string data;
            using (var first = new TestGame())
            {
                data = first.Data;
                first.Run("choose Language 1", "click Speichern", "click Speichern", "type Anna", "click Erstellen", "quit");
            }
            using var game = new TestGame(data);
            Assert.Contains("[Übungsmodus]", game.Screen());
            Assert.Equal("Anna", PersistenceManager.Instance.CurrentProfile.ProfileName);
            Assert.Equal(Language.German, PersistenceManager.Instance.CurrentLanguage);
        }

        [Fact]
        public void QuitEndsTheProgramAfterSaving()
        {
            using var game = TestGame.FirstStart();
            // The settings file is deleted first, so if it exists afterwards, it must have been
            // written by the save on quit.
            File.Delete(Path.Combine(game.Data, "GameSettings.pso"));
            game.Run("click Quit");
            Assert.True(Engine.HasQuit);
            Assert.True(File.Exists(Path.Combine(game.Data, "GameSettings.pso")));
        }
    }
}
