/*
 * Builds the achievements screen prefab and the unlock popup that points back at that screen
 * through Make. The screen's ShowAchievementsMenu holds the full achievement list as data: one
 * campaign entry plus four ranked entries per mini game. Every entry field is filled through Set
 * by field name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The achievements screen, whose prefab also holds the achievement data that PersistenceManager
    /// reads, and the popup that lists newly unlocked achievements.
    /// </summary>
    public static partial class Views
    {
        /// <summary>Score thresholds per rank (Novice to Master); the submarine's are negative seconds.</summary>
        private static readonly (AchievementType type, float[] scores)[] achievementScores =
        {
            (AchievementType.Dart, new float[] { 3, 5, 8, 10 }),
            (AchievementType.Pinata, new float[] { 300, 500, 700, 900 }),
            (AchievementType.Shell, new float[] { 100, 200, 400, 600 }),
            (AchievementType.Submarine, new float[] { -300, -240, -180, -120 }),
            (AchievementType.Ufo, new float[] { 1, 3, 5, 8 }),
        };

        /// <summary>
        /// Goes through Make rather than calling AchievementsView directly, so the view is looked
        /// up in the Assets cache under "view:AchievementsView" instead of being built a second
        /// time.
        /// </summary>
        public static GameObject AchievementsList() => Make("AchievementsView");

        public static GameObject AchievementsView() => Prefab(() =>
        {
            var (root, menu) = Screen<ShowAchievementsMenu>("AchievementsView", "##achievementsMenu_Title");
            BackArrow(root.transform);
            GameObject scroll = Ui("Achievements", root.transform);
            GameObject content = Ui("Content", scroll.transform);
            Add<ScrollRect>(scroll, "content", content.transform);
            Add<AutoScroll>(scroll);
            // Id 0 is the campaign entry, with no score threshold and the Master rank.
            var achievements = new List<object> { Achievement(0, AchievementType.CompletedCampaign, 0, Rank.Master) };
            foreach (var (type, scores) in achievementScores)
            {
                // Ids come from the list's length, so each type takes four consecutive ids in
                // table order: Dart 1-4, Pinata 5-8, Shell 9-12, Submarine 13-16, Ufo 17-20. The
                // array index becomes the Rank value, so Pinata's third threshold, 700, gets id 7
                // and rank 2.
                for (int rank = 0; rank < scores.Length; rank++) achievements.Add(Achievement(achievements.Count, type, scores[rank], (Rank)rank));
            }
            Set(menu, "achievementsAnchor", content);
            Set(menu, "achievementPrefab", AchievementEntry());
            Set(menu, "unachievedColor", new Color(0.5f, 0.5f, 0.5f));
            Set(menu, "achievements", achievements.ToArray());
            return root;
        });

        private static Achievement Achievement(int id, AchievementType type, float highScore, Rank rank)
        {
            var achievement = new Achievement();
            Set(achievement, "id", id);
            Set(achievement, "type", type);
            Set(achievement, "highScore", highScore);
            Set(achievement, "rank", rank);
            return achievement;
        }

        /// <summary>Images [0] background, [1] medal; texts [0] title, [1] description.</summary>
        private static GameObject AchievementEntry() => Prefab(() =>
        {
            GameObject root = Ui("Achievement");
            Add<Image>(root);
            Image(root.transform, "Medal");
            Text(root.transform, "", "Title");
            Text(root.transform, "", "Description");
            return root;
        });

        public static GameObject AchievementsUnlockPopup() => Prefab(() =>
        {
            GameObject root = Ui("AchievementsUnlockPopup");
            Add<Canvas>(root);
            GameObject content = Ui("Content", root.transform);
            Text(content.transform, "##achievements_Unlocked", "Heading");
            // achievementsMenu gets the same cached screen that PersistenceManager receives as
            // achievementsList in the start scene.
            Add<UnlockAchievementsPopup>(root, "popupContent", content, "achievementsMenu", Make("AchievementsList"));
            return root;
        });
    }
}
