/*
 * Builds the campaign map prefab and, inside that build, the node prefab with its preview,
 * tutorial and campaign-done popup prefabs. As a result, each CampaignView build also builds one
 * node and its three popups. CampaignMenu receives the node prefab and the Lines and Nodes parents
 * by field name. Each Node receives its icon sprites, its per-state sprites and its popup prefabs
 * the same way.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>The campaign map with its node prefab and the node's tutorial, preview and congratulations popups.</summary>
    public static partial class Views
    {
        /// <summary>
        /// Map (viewport, content with the lines under the nodes), scrollbar, back arrow, the view's own
        /// EventSystem and the TransitionManager that the preview's Play finds under the main menu.
        /// </summary>
        public static GameObject CampaignView() => Prefab(() =>
        {
            var (root, menu) = Screen<CampaignMenu>("CampaignView", "##campaignMenu_Title");
            // Make resolves LoadingScreen by name through the same Assets cache that the
            // difficulty select and cheat sheet screens use, so all three get one result per run.
            Add<TransitionManager>(root, "loadingObject", Make("LoadingScreen"));
            Button back = BackArrow(root.transform);
            GameObject events = Go("EventSystem", root.transform);
            Add<UnityEngine.EventSystems.EventSystem>(events);
            Add<CustomInputModule>(events);
            Scrollbar scrollbar = Add<Scrollbar>(Ui("Scrollbar", root.transform));
            GameObject map = Ui("Map", root.transform);
            GameObject viewport = Ui("Viewport", map.transform);
            GameObject content = Ui("Content", viewport.transform);
            // The ScrollRect sits on Map, with Viewport as its clipping area and the Scrollbar
            // made above as its vertical bar; the menu is given that same scrollbar below.
            Add<ScrollRect>(map, "content", content.transform, "viewport", viewport.transform, "verticalScrollbar", scrollbar);
            // Arguments are evaluated left to right, so Lines is made before Nodes.
            SetAll(menu, "nodePrefab", CampaignNode(), "linesParent", Ui("Lines", content.transform).transform, "nodesParent", Ui("Nodes", content.transform).transform,
                "content", content, "backButton", back, "eventSystem", events, "scrollbar", scrollbar);
            return root;
        });

        /// <summary>A node: button image (state sprite), game icon and lock layers; icons 0-4 colour, 5-9 grey, 10 tutorial, 11 end.</summary>
        private static GameObject CampaignNode() => Prefab(() =>
        {
            GameObject root = Ui("Node");
            Button button = Add<Button>(root);
            button.targetGraphic = Add<Image>(root);
            string[] games = { "Pinata", "Shell", "Ufo", "Dart", "Submarine" };
            // The icon array is built by concatenation: five colour names, the same five with
            // "Grey" appended, then Tutorial and End, twelve sprites in all. Ufo, for instance, is
            // index 2 in colour and 7 in grey.
            Node node = Add<Node>(root, "gameIconLayer", Image(root.transform, "GameIcon").gameObject, "lockIconLayer", Image(root.transform, "LockIcon").gameObject,
                "gameIcons", games.Select(g => g + "Icon").Concat(games.Select(g => g + "IconGrey")).Append("TutorialIcon").Append("EndIcon").Select(n => (object)Sprite(n)).ToArray(),
                "previewPrefab", CampaignPreviewPopup(), "tutorialPrefab", CampaignTextPopup("TutorialPopup", "Tutorial"), "campaignDonePrefab", CampaignTextPopup("CampaignDonePopup", "Done"));
            foreach (string state in new[] { "completed", "unlocked", "locked" })
            {
                // Upper-cases only the first letter: "locked" becomes "Locked".
                string title = char.ToUpperInvariant(state[0]) + state.Substring(1);
                // Each state fills three fields named after it: "locked" sets lockedSprite,
                // lockedHighlighted and lockedPressed to the sprites NodeLocked,
                // NodeLockedHighlighted and NodeLockedPressed.
                SetAll(node, state + "Sprite", Sprite("Node" + title), state + "Highlighted", Sprite("Node" + title + "Highlighted"), state + "Pressed", Sprite("Node" + title + "Pressed"));
            }
            return root;
        });

        /// <summary>Mode and axis, the goal with its indicator, then Play, How to play and Close.</summary>
        private static GameObject CampaignPreviewPopup() => Prefab(() =>
        {
            GameObject root = Ui("CampaignPreviewPopup");
            root.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 300);
            Add<Image>(root);
            CampaignPreviewPopup popup = Add<CampaignPreviewPopup>(root, "miniGameDescription", Text(root.transform, "", "MiniGame"));
            Text(root.transform, "##campaignPreviewPopup_Goal", "GoalTitle");
            // The Play button, wired to StartGame, is also stored as the popup's
            // firstSelectedButton, passed as its GameObject.
            SetAll(popup, "goalIndicator", Image(root.transform, "GoalIndicator"), "goalCompleted", Sprite("GoalCompleted"),
                "goalDescription", Text(root.transform, "", "Goal"), "scoreToReach", Text(root.transform, "", "ScoreToReach"),
                "firstSelectedButton", Button(root.transform, "##standard_Play", popup, "StartGame", name: "Play").gameObject);
            Button(root.transform, "##campaignPreviewPopup_HowToPlay", popup, "ShowCheatSheets", name: "HowToPlay");
            Button(root.transform, "##standard_Close", popup, "ClosePopup", name: "Close");
            return root;
        });

        /// <summary>The tutorial and the congratulations popups: a title, a text and Close.</summary>
        private static GameObject CampaignTextPopup(string name, string key) => Prefab(() =>
        {
            GameObject root = Ui(name);
            root.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 400);
            Add<Image>(root);
            // The text keys are built from the key argument: "Tutorial" gives
            // ##campaignMenu_TutorialTitle and ##campaignMenu_TutorialText, and "Done" gives the
            // matching Done keys.
            Text(root.transform, "##campaignMenu_" + key + "Title", "Title");
            Text(root.transform, "##campaignMenu_" + key + "Text", "Text");
            // Both text popups use the TutorialPopup component; they differ only in object name
            // and text keys.
            TutorialPopup popup = Add<TutorialPopup>(root);
            Set(popup, "firstSelectedButton", Button(root.transform, "##standard_Close", popup, "ClosePopup", name: "Close").gameObject);
            return root;
        });
    }
}
