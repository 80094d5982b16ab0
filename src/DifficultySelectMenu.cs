/*
 * Builds a settings panel from the run data queued in GameManager, showing the mode description,
 * one dropdown per adjustable setting, and a highscore table for the selected mode and axis type.
 * On each enable it finds the adjustable settings by reflection, creates dropdowns from their
 * option lists, selects the option matching the current run data and refreshes the text. The
 * second text of each dropdown row holds the setting name, and ResetDifficultyMenu and
 * LoadPropertySettings use it to find the matching property again. Pressing start writes the
 * chosen options into the run data, then either opens the cheat sheets or loads the game scene.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DifficultySelectMenu : Menu
{
    [SerializeField]
    private Button startButton;
    [SerializeField]
    private Transform showHighscoreContent;
    [SerializeField]
    private Transform settingsParent;
    [SerializeField]
    private GameObject dropdownPrefab;
    [SerializeField]
    private TMPro.TextMeshProUGUI setupText;
    /// <summary>
    /// Both managers are set in Awake, which Unity calls before OnEnable, so OnEnable can already
    /// use them.
    /// </summary>
    private GameManager gameManager;
    private PersistenceManager persistence;

    private string setup;
    /// <summary>
    /// Run-data properties whose names start with X and do not end with Values, e.g. XAxisType;
    /// index i lines up with propertyValues[i].
    /// </summary>
    private List<PropertyInfo> property;
    /// <summary>
    /// Highscore rows created by UpdateHighscore, destroyed before each rebuild.
    /// </summary>
    private List<GameObject> statButtons = new List<GameObject>();
    /// <summary>
    /// Dropdowns kept after InitializeDropdowns; settings with fewer than two options are not in
    /// this list.
    /// </summary>
    private List<TMPro.TMP_Dropdown> dropdowns = new List<TMPro.TMP_Dropdown>();
    /// <summary>
    /// For each entry of property, the enumerable property holding its options, e.g.
    /// XAxisTypeValues for XAxisType.
    /// </summary>
    private List<PropertyInfo> propertyValues = new List<PropertyInfo>();

    private TransitionManager transManager;

    /// <summary>
    /// Shows the highscores for the selected axis type without keeping it in the run data.
    /// </summary>
    /// <param name="difficultySelected">Index into the available axis types.</param>
    public void ChangeAxisType(int difficultySelected)
    {

        // UpdateHighscore filters and scores by the run data's AxisType, so the chosen axis is put
        // in place only for that call and the previous value is restored, leaving the run data
        // unchanged until LoadPropertySettings.
        AxisType oldAxisType = gameManager.RunDataToLoad.AxisType;
        gameManager.RunDataToLoad.AxisType = gameManager.RunDataToLoad.XAxisTypeValues[difficultySelected];

        UpdateHighscore();

        gameManager.RunDataToLoad.AxisType = oldAxisType;

    }

    /// <summary>
    /// Resets the difficulty menu to the game managers run data to create consistency for when the player is going back from the preview screen.
    /// </summary>
    public void ResetDifficultyMenu()
    {
        // Each tagged row shows the localized label in its first text and the bare setting name in
        // its second, as InitializeDropdowns writes them; a row matches a property whose name ends
        // with that text, e.g. XAxisType for AxisType.
        foreach (var item in GameObject.FindGameObjectsWithTag("Property"))
        {
            string propertyText = item.GetComponentsInChildren<TMPro.TextMeshProUGUI>()[1].text;
            TMPro.TMP_Dropdown dropdownMenu = item.GetComponentInChildren<TMPro.TMP_Dropdown>();

            for (int i = 0; i < property.Count; i++)
            {

                if (property[i].Name.EndsWith(propertyText))
                {
                    var values = propertyValues[i].GetValue(gameManager.RunDataToLoad);
                    // The dropdown index becomes the position of the option whose string equals
                    // the string of the current X-prefixed value; if no option matches, the
                    // dropdown keeps its value.
                    int j = 0;
                    foreach (var value in (System.Collections.IEnumerable)values)
                    {
                        if (value.ToString() == property[i].GetValue(gameManager.RunDataToLoad).ToString())
                        {
                            dropdownMenu.value = j;
                            // Setting value fires onValueChanged only when the index changes, so
                            // the highscores for the axis are refreshed explicitly here.
                            if (propertyText == "AxisType")
                            {
                                ChangeAxisType(j);
                            }
                            break;
                        }
                        j++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Difficulty selection  has to be updated onEnable in order to reset the dropdown-menus
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        // InitializeDropdowns must run first, since it fills property and propertyValues, which
        // ResetDifficultyMenu indexes.
        InitializeDropdowns();
        ResetDifficultyMenu();
        // The description is rebuilt because the run data may have changed since Awake, e.g. a new
        // level path from the level menu.
        UpdateText();
    }

    private void Awake()
    {
        gameManager = GameManager.Instance;
        persistence = PersistenceManager.Instance;
        startButton.onClick.AddListener(() => StartGame());
        UpdateText();

        transManager = GetComponent<TransitionManager>();
    }

    /// <summary>
    /// Loads the game with the selected difficulty.
    /// </summary>
    private void StartGame()
    {
        // Writes the dropdown choices into the run data first, so the mode and axis read below are
        // the chosen ones.
        LoadPropertySettings();
        Profile profile = PersistenceManager.Instance.CurrentProfile;
        int modeNumber = gameManager.RunDataToLoad.GameModeNumber;

        // Each mode number has its own tutorial flag; while that tutorial is unseen the cheat
        // sheet menu opens with its start button shown and no scene loads. Modes without a branch
        // here go straight to loading.
        if (modeNumber == 1 && !profile.HasSeenSubmarineTutorial)
        {
            CheatSheetManager.ShowStartButton = true;
            ChangeMenu(MenuType.CheatSheetsView);
            return;
        }
        else if (modeNumber == 2 && !profile.HasSeenDartTutorial)
        {
            CheatSheetManager.ShowStartButton = true;
            ChangeMenu(MenuType.CheatSheetsView);
            return;
        }
        else if (modeNumber == 5 && !profile.HasSeenPinataTutorial)
        {
            CheatSheetManager.ShowStartButton = true;
            ChangeMenu(MenuType.CheatSheetsView);
            return;
        }
        else if (modeNumber == 42 && !profile.HasSeenShellTutorial)
        {
            CheatSheetManager.ShowStartButton = true;
            ChangeMenu(MenuType.CheatSheetsView);
            return;
        }
        else if (modeNumber == 100 && !profile.HasSeenUfoTutorial)
        {
            CheatSheetManager.ShowStartButton = true;
            ChangeMenu(MenuType.CheatSheetsView);
            return;
        }
        else
        {
            string worldType = "";
            // Scene names are "Game" plus the mode number, with a "3D-" prefix for XYZ axes; mode
            // 42 always uses the plain scene, e.g. mode 1 with XYZ loads "3D-Game1".
            if (gameManager.RunDataToLoad.GameModeNumber != 42 && gameManager.RunDataToLoad.AxisType == AxisType.XYZ)
                worldType = "3D-";

            // Records the menu the main menu opens after the run.
            gameManager.MenuToOpenInMainMenu = MenuType.PracticeView;
            transManager.TransitionToNewScene(worldType + "Game" + gameManager.RunDataToLoad.GameModeNumber, true);
        }
    }

    public void LoadPropertySettings()
    {
        // For each row, walks the setting's option list to the dropdown's selected index and
        // writes that option by reflection to the property named by the row text, which lacks the
        // X prefix. For example, row AxisType with value 1 assigns the second entry of
        // XAxisTypeValues to AxisType; an index past the list end writes nothing.
        foreach (var item in GameObject.FindGameObjectsWithTag("Property"))
        {
            string propertyText = item.GetComponentsInChildren<TMPro.TextMeshProUGUI>()[1].text;
            TMPro.TMP_Dropdown dropdownMenu = item.GetComponentInChildren<TMPro.TMP_Dropdown>();

            for (int i = 0; i < property.Count; i++)
            {
                if (property[i].Name.EndsWith(propertyText))
                {
                    var values = propertyValues[i].GetValue(gameManager.RunDataToLoad);
                    int j = 0;
                    foreach (var value in (System.Collections.IEnumerable)values)
                    {
                        if (dropdownMenu.value == j)
                        {
                            gameManager.RunDataToLoad.GetType().GetProperty(propertyText).SetValue(gameManager.RunDataToLoad, value);
                            break;
                        }
                        j++;
                    }
                }
            }
        }

    }

    private void InitializeDropdowns()
    {
        // Removes each previous row by destroying the dropdown's parent object.
        foreach (var item in dropdowns)
        {
            Destroy(item.transform.parent.gameObject);
        }

        dropdowns = new List<TMPro.TMP_Dropdown>();
        var propertyInfo = gameManager.RunDataToLoad.GetType().GetProperties();
        property = propertyInfo.Where(p => p.Name.StartsWith("X") && !p.Name.EndsWith("Values")).ToList();
        propertyValues = new List<PropertyInfo>();
        // Pairs each setting with the first property whose name starts with the setting's name and
        // ends with Values; First throws if a setting has no such list.
        property.ForEach(p => propertyValues.Add(propertyInfo.First(a => a.Name.StartsWith(p.Name) && a.Name.EndsWith("Values"))));


        for (int i = 0; i < property.Count; i++)
        {
            var setList = propertyValues[i].GetValue(gameManager.RunDataToLoad);

            List<TMPro.TMP_Dropdown.OptionData> options = new List<TMPro.TMP_Dropdown.OptionData>();

            GameObject newDropdownObject = Instantiate(dropdownPrefab, settingsParent);

            foreach (var item in (System.Collections.IEnumerable)setList)
            {
                // AxisType options are shown in lower case; other values use their default string
                // form.
                options.Add(new TMPro.TMP_Dropdown.OptionData(string.Format("{0}", item is AxisType ? item.ToString().ToLower() : item)));
            }

            // Trim strips X characters from both ends of the name, e.g. XAxisType gives the
            // localization key difficultySelectMenu_AxisType.
            newDropdownObject.GetComponentsInChildren<TMPro.TextMeshProUGUI>()[0].text = LanguageHelper.GetText("difficultySelectMenu_" + property[i].Name.Trim(new char[] { 'X' }));
            // This text is the key that ResetDifficultyMenu and LoadPropertySettings match on.
            newDropdownObject.GetComponentsInChildren<TMPro.TextMeshProUGUI>()[1].text = property[i].Name.Trim(new char[] { 'X' });
            TMPro.TMP_Dropdown dropdown = newDropdownObject.GetComponentInChildren<TMPro.TMP_Dropdown>();
            dropdown.options = options;

            if (property[i].Name == "XAxisType")
            {
                // Only the axis dropdown previews highscores when its selection changes.
                dropdown.onValueChanged.AddListener(ChangeAxisType);
            }

            // A setting with one or no option offers no choice, so its row is removed and left out
            // of dropdowns.
            if (dropdown.options.Count < 2)
            {
                Destroy(newDropdownObject.gameObject);
                continue;
            }

            dropdowns.Add(dropdown);
        }
    }

    /// <summary>
    /// Builds the description of the selected mode and, for the level mode, of the selected level.
    /// </summary>
    private void UpdateText()
    {
        BaseRunData runData = gameManager.RunDataToLoad;
        setup = LanguageHelper.GetText("difficultySelectMenu_Mode") + ": ";
        setup += runData.GameModeName;

        // Mode 1 is the level mode; a null LevelPath, as passed by the random-level button in
        // LevelSelectMenu, shows the generic level label and description instead of those of a
        // specific level.
        if (runData.GameModeNumber == 1)
        {
            if (gameManager.RunDataToLoad.LevelPath == null)
            {
                setup += LanguageHelper.GetText("difficultySelectMenu_LevelType", LanguageHelper.GetText("levelMenu_Label"));
                setup += LanguageHelper.GetText("difficultySelectMenu_Description", LanguageHelper.GetText("levelMenu_Description"));
            }
            else
            {
                // Loads the level prefab from Resources to read its LevelInfo name, id and
                // description.
                LevelInfo levelInfo = (Resources.Load(runData.LevelPath) as GameObject).GetComponentInChildren<LevelInfo>();
                setup += LanguageHelper.GetText("difficultySelectMenu_LevelType", LanguageHelper.GetText(levelInfo.LevelName, levelInfo.LevelID.ToString()));
                setup += LanguageHelper.GetText("difficultySelectMenu_Description", LanguageHelper.GetText(levelInfo.Description));
            }
        }
        setup += LanguageHelper.GetText("difficultySelectMenu_DifficultyModifier");
        setupText.text = setup;
    }

    private void UpdateHighscore()
    {
        List<Profile> profiles = persistence.Profiles.Select(x => x.Value).ToList();
        List<(string, float)> highScore = new List<(string, float)>();
        bool sortAscending = false;

        foreach (var profile in profiles)
        {
            // Only data entries with the same mode number and axis type as the run data count for
            // a profile.
            var possibleHighscore = persistence.GetProfileData(profile.ProfileName).Where(x => x.GameModeNumber == gameManager.RunDataToLoad.GameModeNumber && x.AxisType == gameManager.RunDataToLoad.AxisType);
            if (possibleHighscore.Any())
            {
                // The sort order comes from the last profile that has a matching entry.
                sortAscending = possibleHighscore.First().SortAscending;
                (string, float) completeHighscore = (profile.ProfileName, persistence.GetHighScoreForProfile(gameManager.RunDataToLoad, profile));
                // Infinite scores are skipped, so a profile without a finite best score gets no
                // row.
                if (!(float.IsNegativeInfinity(completeHighscore.Item2) || float.IsPositiveInfinity(completeHighscore.Item2)))
                    highScore.Add(completeHighscore);
            }
        }
        // Old rows are removed before the empty check, so with no scores the table is left empty.
        foreach (GameObject button in statButtons)
        {
            Destroy(button);
        }
        if (highScore.Count == 0)
            return;
        // With ascending order the lowest score ranks first, e.g. 12.5 before 20; otherwise the
        // highest ranks first.
        if (sortAscending)
            highScore = highScore.OrderBy(x => x.Item2).ToList();
        else
            highScore = highScore.OrderByDescending(x => x.Item2).ToList();

        statButtons = new List<GameObject>();

        // The first instance keeps its prefab texts and sits above the score rows.
        GameObject newButton = Instantiate(Resources.Load("Prefabs/UI/ShowHighscoreGM" + gameManager.RunDataToLoad.GameModeNumber), showHighscoreContent) as GameObject;
        statButtons.Add(newButton);

        foreach (var score in highScore)
        {
            newButton = Instantiate(Resources.Load("Prefabs/UI/ShowHighscoreGM" + gameManager.RunDataToLoad.GameModeNumber), showHighscoreContent) as GameObject;
            statButtons.Add(newButton);
            TMPro.TextMeshProUGUI[] texts = newButton.GetComponentsInChildren<TMPro.TextMeshProUGUI>();
            texts[0].text = score.Item1;
            // Scores are rounded to two decimals, e.g. 3.14159 shows as 3.14.
            texts[1].text = System.Math.Round(score.Item2, 2).ToString(); ;
        }
    }
}
