/*
 * Covers the profile screen: creating, renaming, deleting and switching profiles, plus the
 * achievements list. Each change is checked both on screen, where the current profile appears in
 * brackets in the list, and in the settings file on disk. Settings reads that file as raw JSON
 * text, so these assertions depend on the exact property names and spacing that the save writes.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ProfileMenuTests
    {
        /// <summary>
        /// Internal so that SettingsTests can reuse it through using static.
        /// </summary>
        internal static string Settings(TestGame game) => File.ReadAllText(Path.Combine(game.Data, "GameSettings.pso"));

        /// <summary>
        /// The pattern matches only profile files, never the settings file or the window folders.
        /// </summary>
        private static string[] ProfileFiles(TestGame game) => Directory.GetFiles(game.Data, "profile_*.psop");

        /// <summary>Anna from the first start, then Bert added on the profile screen (Bert is current).</summary>
        private static TestGame TwoProfiles()
        {
            TestGame game = TestGame.FirstStart();
            // The labels here are English because this game never switched language.
            game.Run("click Profiles", "click New profile", "type Bert", "click Create");
            return game;
        }

        [Fact]
        public void SecondProfileWarnsTakenNameThenSwitchesByKeysAndByClick()
        {
            using TestGame game = TestGame.FirstStart();
            Assert.Contains("This name is already taken.", game.Run("click Profiles", "click New profile", "type Anna", "screen"));
            string screen = game.Run("type Bert", "click Create", "screen");
            Assert.Contains("Anna\n[Bert]", screen);
            // Creating a profile makes it the current one and saves that choice to the settings
            // file right away.
            Assert.Contains("\"currentProfile\":\"Bert\"", Settings(game));

            game.Run("click Bert", "key A", "click Rename", "click <");
            // With the keyboard, A moves the highlight left to Anna and Return makes her the
            // current profile.
            Assert.Contains("[Anna]\nBert", game.Run("click Bert", "key A", "wait 0.5", "key Return", "screen"));
            Assert.Contains("\"currentProfile\":\"Anna\"", Settings(game));
            // D moves the highlight back, and clicking Bert selects him directly, which is saved
            // as well.
            game.Run("key D", "wait 0.5", "click Bert");
            Assert.Contains("\"currentProfile\":\"Bert\"", Settings(game));
        }

        [Fact]
        public void RenameWarnsEmptySameAndTakenNamesThenRenamesCurrentProfile()
        {
            using TestGame game = TwoProfiles();
            game.Run("click Rename");
            // Typing the current name shows its warning right away, before Confirm is clicked.
            Assert.Contains("This is already the profile's name.", game.Run("type Bert", "screen"));
            Assert.Contains("Please enter a name.", game.Run("type ", "screen"));
            // A name already in use is refused when Confirm is clicked.
            Assert.Contains("This name is already taken.", game.Run("type Anna", "click Confirm", "screen"));
            Assert.Contains("Anna\n[Carl]", game.Run("type Carl", "click Confirm", "screen"));
            Assert.Contains("\"currentProfile\":\"Carl\"", Settings(game));
            Assert.Equal(2, ProfileFiles(game).Length);
            // Renaming rewrites a profile file instead of adding one: there are still two files,
            // and exactly one of them holds Carl.
            Assert.Single(ProfileFiles(game), f => File.ReadAllText(f).Contains("\"profileName\":\"Carl\""));
        }

        [Fact]
        public void DeleteAsksThenRemovesProfileFileAndItemWindowsAndLeavingNeedsCurrentProfile()
        {
            using TestGame game = TwoProfiles();
            Profile bert = PersistenceManager.Instance.Profiles["Bert"];
            // Builds the path of Bert's adaptivity window folder so the test can check that it is
            // removed together with the profile.
            string windows = Path.Combine(game.Data, PersistenceAdaptivityManager.WindowFolderName, PersistenceAdaptivityManager.SanitizePathGuid(bert.ProfileId));
            Directory.CreateDirectory(windows);

            Assert.Contains("Delete the profile Bert?", game.Run("click Delete", "screen"));
            game.Run("click Cancel");
            // Cancel deletes nothing.
            Assert.Equal(2, ProfileFiles(game).Length);

            string screen = game.Run("click Delete", "click Confirm", "screen");
            Assert.DoesNotContain("Bert", screen);
            Assert.Single(ProfileFiles(game));
            // Deleting removes the profile file, its window folder and its entry in the settings.
            Assert.False(Directory.Exists(windows));
            Assert.DoesNotContain("Bert", Settings(game));

            // With the current profile deleted, leaving the screen is blocked by a prompt.
            Assert.Contains("No profile selected", game.Run("click <", "screen"));
            Assert.Contains("[New profile]", game.Run("click Confirm", "screen"));
            // Once Anna is picked as current, leaving returns to the main menu.
            Assert.Contains("[Practice]", game.Run("click Anna", "click <", "screen"));
        }

        [Fact]
        public void AchievementsScreenListsEveryAchievementWithLockedOnesDimmed()
        {
            using TestGame game = TestGame.FirstStart();
            // 500 Pinata points pass the 300-point Novice threshold and the Beginner one, but not
            // Advanced.
            PersistenceManager.Instance.CheckAchievementsForGame(AchievementType.Pinata, 500);
            string popup = game.Run("frames 1", "screen");
            Assert.Contains("Achievement unlocked!\nPinata: Novice\nReach 300 points in Pinata.\nPinata: Beginner", popup);
            Assert.DoesNotContain("Pinata: Advanced", popup);
            // The popup is gone after 6 seconds.
            Assert.DoesNotContain("Achievement unlocked!", game.Run("wait 6", "screen"));

            string screen = game.Run("click Profiles", "click Achievements", "screen");
            Assert.Contains("Campaign complete\nComplete every level of the campaign.\nDarts: Novice\nReach 3 points in Darts.", screen);
            Assert.Contains("Submarine: Master\nComplete Submarine in 120 seconds or less.", screen);
            Assert.Contains("UFO: Master", screen);
            GameObject[] entries = Object.FindObjectOfType<ShowAchievementsMenu>().GetComponentsInChildren<Image>()
                .Where(i => i.name == "Achievement(Clone)").Select(i => i.gameObject).ToArray();
            // There are 21 achievement entries.
            Assert.Equal(21, entries.Length);
            for (int id = 0; id < entries.Length; id++)
            {
                Image[] images = entries[id].GetComponentsInChildren<Image>();
                // Entries 5 and 6 are expected to be the two unlocked achievements, shown at full
                // alpha with a white medal. All other entries are at half alpha with a grey medal.
                bool unlocked = id == 5 || id == 6;
                Assert.Equal(unlocked ? 1f : 0.5f, images[0].color.a);
                Assert.Equal(unlocked ? Color.white : new Color(0.5f, 0.5f, 0.5f), images[1].color);
            }
        }
    }
}
