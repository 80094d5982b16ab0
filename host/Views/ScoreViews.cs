/*
 * Builds the high-score and profile-score screens, each a scroll area whose content its menu fills
 * from a plain button prefab. Also registers one stats row prefab per game mode as a resource.
 * StatsRows.Register is one of the public static Register methods that Scenes.Register calls by
 * reflection.
 */
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>The high-score screen and a profile's scores: each drill-down step fills a new copy with buttons or rows.</summary>
    public static partial class Views
    {
        public static GameObject HighScoreView() => Prefab(() =>
        {
            var (root, menu) = Screen<HighScoreMenu>("HighScoreView", "##highScoreMenu_Title");
            BackArrow(root.transform);
            // The button prefab is built with no parent and no target method.
            SetAll(menu, "highScoreMenuContent", ScrollContent(root), "nonScalingButton", Prefab(() => Button(null, "", name: "NonScalingButton").gameObject));
            return root;
        });

        public static GameObject ShowProfileScoresView() => Prefab(() =>
        {
            var (root, menu) = Screen<ShowProfileScoresMenu>("ShowProfileScoresView", "##profileScoresMenu_Title");
            BackArrow(root.transform);
            SetAll(menu, "showProfileMenuContent", ScrollContent(root), "scalingButton", Prefab(() => Button(null, "", name: "ScalingButton").gameObject));
            return root;
        });

        /// <summary>
        /// Returns Content rather than the scroll area, because Content is what the menus receive
        /// to fill.
        /// </summary>
        private static GameObject ScrollContent(GameObject root)
        {
            GameObject scroll = Ui("Scores", root.transform);
            GameObject content = Ui("Content", scroll.transform);
            Add<ScrollRect>(scroll, "content", content.transform);
            return content;
        }
    }

    /// <summary>A profile's statistics rows, one text per value of the mode's runs (SetValues order); the first instance is the header.</summary>
    public static class StatsRows
    {
        public static void Register()
        {
            foreach (var (mode, columns) in new[]
            {
                (1, new[] { "Time", "LivesLost", "LightCharge" }), (2, new[] { "Hits", "Rounds", "LivesLost" }), (5, new[] { "Hits", "Rounds", "Score" }),
                (42, new[] { "Score" }), (100, new[] { "CaughtHumans", "WrongHumans", "Seed" }),
            })
            {
                Engine.RegisterResource("Prefabs/UI/ShowStatsGM" + mode, () =>
                {
                    GameObject row = Ui("ShowStatsGM" + mode);
                    // One text per column, named after it. Mode 100 gets CaughtHumans, WrongHumans
                    // and Seed, keyed ##profileScoresMenu_CaughtHumans and so on; mode 42 gets
                    // only Score.
                    foreach (string column in columns) Text(row.transform, "##profileScoresMenu_" + column, column);
                    return row;
                });
            }
        }
    }
}
