/*
 * Builds the practice, difficulty select and cheat sheet screens, and registers one high-score row
 * prefab per game mode as a loadable resource. Each screen component is filled by field name
 * through Set or SetAll, and its buttons call its methods by name. The difficulty select carries
 * an inline row prefab for its per-setting dropdowns. Scenes.Register finds and calls
 * HighScoreRows.Register like any other public static Register in Host.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>The practice screen, the difficulty select and the cheat sheets (main menu and in-game).</summary>
    public static partial class Views
    {
        /// <summary>
        /// Five game panels in nodesParent, each followed by a sibling with its play and cheat-sheet
        /// buttons; the view's own EventSystem, as a prefab cannot point at the scene's.
        /// </summary>
        public static GameObject PracticeView() => Prefab(() =>
        {
            var (root, menu) = Screen<PracticeMenu>("PracticeView", "##practiceMenu_Title");
            BackArrow(root.transform);
            GameObject events = Go("EventSystem", root.transform);
            Add<UnityEngine.EventSystems.EventSystem>(events);
            Add<CustomInputModule>(events);
            Scrollbar scrollbar = Add<Scrollbar>(Ui("Scrollbar", root.transform));
            GameObject nodes = Ui("Panels", root.transform);
            SetAll(menu, "nodesParent", nodes.transform, "eventSystem", events);
            // Each tuple holds a game name, its play method and its cheat-sheet method on
            // PracticeMenu; the table order Submarine, Dart, Pinata, Shell, Ufo is the order in
            // which the panels are made.
            foreach (var (game, play, show) in new[]
            {
                ("SubmarineGame", "PlaySubmarineGame", "ShowSubmarineCheatSheets"), ("DartGame", "Play2DMode02", "ShowDartCheatSheets"),
                ("PinataGame", "PlayPinataGame", "ShowPinataCheatSheets"), ("ShellGame", "PlayShellGame", "ShowShellCheatSheets"),
                ("UfoGame", "PlayUfoGame", "ShowUfoCheatSheets"),
            })
            {
                GameObject panel = Ui(game + "Panel", nodes.transform);
                panel.tag = "InitiallySelectable";
                // The panel starts with the Grey preview sprite; the Colored sprite goes to
                // ShowGameOptionsMenu below as coloredPreview.
                Image(panel.transform, "Preview").sprite = Sprite(game + "Grey");
                Text(panel.transform, "##practiceMenu_" + game, "Name");
                // Two states of 0.25 seconds each; isHighlighted true is paired with OpenGamePanel
                // and false with GamePanelClosed.
                Animator(panel, new[] { ("GamePanelClosed", 0.25f), ("OpenGamePanel", 0.25f) },
                    (null, "OpenGamePanel", "isHighlighted", true), (null, "GamePanelClosed", "isHighlighted", false));
                Button panelButton = Add<Button>(panel);
                GameObject options = Ui(game + "Options", nodes.transform);
                Text(options.transform, "##practiceMenu_" + game + "Description", "Description");
                // The Play button's object is named after its method, so the Dart panel's button
                // is called Play2DMode02.
                Button start = Button(options.transform, "##standard_Play", menu, play, name: play);
                Button(options.transform, "##practiceMenu_HowToPlay", menu, show, name: show);
                ShowGameOptionsMenu panelMenu = Add<ShowGameOptionsMenu>(panel, "startButton", start, "scrollbar", scrollbar, "coloredPreview", Sprite(game + "Colored"));
                // Clicking the panel itself calls HighlightThisPanel on that panel's own
                // ShowGameOptionsMenu, not on PracticeMenu.
                Engine.Listen(panelButton.onClick, panelMenu, "HighlightThisPanel");
            }
            return root;
        });

        /// <summary>The mode and level text, one row per run-data setting (tagged Property: label, hidden property name, dropdown), the high scores, the level select (committing the rows first) and Start.</summary>
        public static GameObject DifficultySelectView() => Prefab(() =>
        {
            var (root, menu) = Screen<DifficultySelectMenu>("DifficultySelectView", "##difficultySelectMenu_Title");
            Add<TransitionManager>(root, "loadingObject", Make("LoadingScreen"));
            BackArrow(root.transform);
            Set(menu, "setupText", Text(root.transform, "", "Setup"));
            GameObject settings = Ui("Settings", root.transform);
            Text(root.transform, "##difficultySelectMenu_HighScores", "HighScoresTitle");
            GameObject highScores = Ui("HighScores", root.transform);
            Button levelSelect = Button(root.transform, "##levelSelectMenu_Title", menu, "LoadPropertySettings", name: "LevelSelect");
            // This ChangeMenu listener is added after Button has wired LoadPropertySettings. Keep
            // this order so the rows are committed before the level select opens.
            Engine.Listen(levelSelect.onClick, menu, "ChangeMenu", (int)MenuType.LevelSelectView);
            // Start is given no method here; DifficultySelectMenu only receives it as startButton.
            SetAll(menu, "startButton", Button(root.transform, "##standard_Start", name: "Start"), "showHighscoreContent", highScores.transform, "settingsParent", settings.transform,
                "dropdownPrefab", Prefab(() =>
                {
                    GameObject row = Ui("PropertyRow");
                    row.tag = "Property";
                    Text(row.transform, "", "Label");
                    // The Property text stays in the row but is disabled, so it carries the
                    // property name without showing it.
                    Text(row.transform, "", "Property").enabled = false;
                    // The dropdown starts with an empty option list.
                    Dropdown(row.transform, "Dropdown", new string[0]);
                    return row;
                }));
            return root;
        });

        /// <summary>Card image with overlay, text, arrows (each with an arrow image after its own), Back, Start and the spacer that replaces Start.</summary>
        public static GameObject CheatSheetsView() => Prefab(() =>
        {
            var (root, menu) = Screen<CheatSheetManager>("CheatSheetsView", "##cheatSheetMenu_Title");
            Add<TransitionManager>(root, "loadingObject", Make("LoadingScreen"));
            SetAll(menu, "image", Image(root.transform, "Card"), "overlayImage", Image(root.transform, "Overlay"), "text", Text(root.transform, "", "Description"));
            Button previous = Button(root.transform, "##standard_Previous", menu, "PreviousImage", name: "Previous");
            // Each arrow image is a child of its own button, one for Previous and one for Next.
            Image(previous.transform, "Arrow");
            Button next = Button(root.transform, "##standard_Next", menu, "NextImage", name: "Next");
            Image(next.transform, "Arrow");
            SetAll(menu, "previousButton", previous, "nextButton", next,
                "backButton", Button(root.transform, "##standard_Back", menu, "BackToPreviousMenu", name: "Back"),
                "startButton", Button(root.transform, "##standard_Start", menu, "StartGame", name: "Start"),
                "spacer", Ui("Spacer", root.transform),
                "pinataImages", Cards("Pinata", 4), "shellImages", Cards("Shell", 4), "ufoImages", Cards("Ufo", 7),
                "dartImages", Cards("Dart", 6), "submarineImages", Cards("Submarine", 10));
            return root;
        });

        /// <summary>
        /// Fields alternate name and value, each pair applied through Set in argument order:
        /// SetAll(x, "a", 1, "b", 2) sets a to 1, then b to 2.
        /// </summary>
        private static void SetAll(object target, params object[] fields)
        {
            for (int i = 0; i < fields.Length; i += 2) Set(target, (string)fields[i], fields[i + 1]);
        }

        /// <summary>
        /// Sprite names are the game, "Card" and a zero-based index: Cards("Ufo", 7) gives UfoCard0
        /// to UfoCard6, each boxed as object so it can pass through SetAll.
        /// </summary>
        private static object[] Cards(string game, int count) => Enumerable.Range(0, count).Select(i => (object)Sprite(game + "Card" + i)).ToArray();
    }

    /// <summary>The high-score rows of each mode: the first instance is the header, so the prefab holds the column titles.</summary>
    public static class HighScoreRows
    {
        public static void Register()
        {
            // Modes 5 and 42 share the score column key. Each resource path ends in its mode
            // number, so mode 100 registers Prefabs/UI/ShowHighscoreGM100 with the
            // ##profileScoresMenu_CaughtHumans column.
            foreach (var (mode, column) in new[] { (1, "profileScoresMenu_Time"), (2, "profileScoresMenu_Hits"), (5, "highScoreMenu_Score"), (42, "highScoreMenu_Score"), (100, "profileScoresMenu_CaughtHumans") })
            {
                // The foreach variables are fresh on each iteration, so every registered factory
                // keeps its own mode and column.
                Engine.RegisterResource("Prefabs/UI/ShowHighscoreGM" + mode, () =>
                {
                    GameObject row = Ui("ShowHighscoreGM" + mode);
                    Text(row.transform, "##highScoreMenu_Name", "Name");
                    Text(row.transform, "##" + column, "Score");
                    return row;
                });
            }
        }
    }
}
