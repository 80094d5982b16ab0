/*
 * Builds the high-score browser as a chain of button lists: game modes first, then axis-type
 * descriptions, then a table of each profile's best score. Each button opens a fresh HighscoreView
 * through ChangeMenu, which hides and stacks the current menu, and then calls the next step on the
 * new instance, so going back shows the previous list again. The run list, the mode number and an
 * optional level name are passed along from step to step. Each step destroys the objects in
 * highScoreButtons before it instantiates new ones under highScoreMenuContent.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HighScoreMenu : Menu
{
    /// <summary>
    /// Holds every object this instance has instantiated into the content. Each Show step destroys
    /// them first, so calling a step twice does not duplicate rows.
    /// </summary>
    private List<GameObject> highScoreButtons = new List<GameObject>();
    [SerializeField]
    private GameObject highScoreMenuContent;

    [SerializeField]
    private GameObject nonScalingButton;

    private PersistenceManager persistence;

    public void ShowHighScores()
    {
        // GM = GameMode
        List<BaseRunData> results = new List<BaseRunData>();
        foreach (var profile in persistence.Profiles)
        {
            results.AddRange(persistence.GetProfileData(profile.Value.ProfileName));
        }
        // Cancelled runs are dropped here, so the later steps that receive results see only
        // finished runs.
        results = results.FindAll(x => x.IsCanceledGame == false);

        // Grouping on the name and the number together gives one button per distinct pair, in the
        // order each pair first appears in results.
        var gameModes = from x in results
                        group x by new { x.GameModeName, x.GameModeNumber };

        foreach (var item in highScoreButtons)
        {
            Destroy(item);
        }

        highScoreButtons = new List<GameObject>();

        foreach (var gameMode in gameModes)
        {
            GameObject modeButton = Instantiate(nonScalingButton);
            highScoreButtons.Add(modeButton);
            modeButton.GetComponentsInChildren<TextMeshProUGUI>()[0].text = gameMode.Key.GameModeName;
            // The mode button goes straight to difficulties with no level name, so runs of every
            // level are listed together.
            modeButton.GetComponent<Button>().onClick.AddListener(() => ShowHighScoreDiffsMenu(results, null, gameMode.Key.GameModeNumber));
            modeButton.transform.SetParent(highScoreMenuContent.transform, false);
        }
    }

    /// <summary>
    /// Nothing calls this, so the level step is never reached from the mode buttons.
    /// </summary>
    private void ShowHighScoreLevelsMenu(List<BaseRunData> results, int gameMode)
    {
        ChangeMenu(MenuType.HighscoreView).GetComponent<HighScoreMenu>().ShowHighScoreLevels(results, gameMode);
    }

    private void ShowHighScoreLevels(List<BaseRunData> results, int gameMode)
    {
        // Runs of the given mode are grouped by LevelName and sorted by that name, which gives one
        // button per level.
        var levels = from x in results
                     where x.GameModeNumber == gameMode
                     group x by x.LevelName into level
                     orderby level.Key
                     select level;

        foreach (var item in highScoreButtons)
        {
            Destroy(item);
        }
        highScoreButtons = new List<GameObject>();

        foreach (var level in levels)
        {
            GameObject levelButton = Instantiate(nonScalingButton);
            highScoreButtons.Add(levelButton);
            levelButton.GetComponentsInChildren<TextMeshProUGUI>()[0].text = level.Key;
            levelButton.GetComponent<Button>().onClick.AddListener(() => ShowHighScoreDiffsMenu(results, level.Key, gameMode));
            levelButton.transform.SetParent(highScoreMenuContent.transform, false);
        }
    }

    private void ShowHighScoreDiffsMenu(List<BaseRunData> results, string level, int gameMode)
    {
        // The new instance gets its persistence in Awake, which Unity runs during Instantiate for
        // an active prefab, so persistence is ready before ShowHighScoreDiffs is called.
        ChangeMenu(MenuType.HighscoreView).GetComponent<HighScoreMenu>().ShowHighScoreDiffs(results, level, gameMode);
    }

    private void ShowHighScoreDiffs(List<BaseRunData> results, string level, int gameMode)
    {
        var diffs = from x in results where x.GameModeNumber == gameMode select x;
        // A null level keeps every level of the mode.
        if (level != null)
            diffs = from x in diffs where x.LevelName == level select x;

        // Runs are grouped and sorted by their description text. The button then passes the
        // AxisType of the group's first run, so if two axis types shared one description, only the
        // first one's scores would be shown next.
        var groupedDiffs = from x in diffs
                           group x by x.AxisTypeDescription into diff
                           orderby diff.Key
                           select diff;

        foreach (var item in highScoreButtons)
        {
            Destroy(item);
        }
        highScoreButtons = new List<GameObject>();
        foreach (var diff in groupedDiffs)
        {
            GameObject diffButton = Instantiate(nonScalingButton);
            highScoreButtons.Add(diffButton);
            diffButton.GetComponentsInChildren<TextMeshProUGUI>()[0].text = diff.Key;
            diffButton.GetComponent<Button>().onClick.AddListener(() => ShowHighScoreValuesMenu(results, level, gameMode, diff.First().AxisType));
            diffButton.transform.SetParent(highScoreMenuContent.transform, false);
        }
    }

    private void ShowHighScoreValuesMenu(List<BaseRunData> results, string level, int gameMode, AxisType axisType)
    {
        ChangeMenu(MenuType.HighscoreView).GetComponent<HighScoreMenu>().ShowHighScoreValues(results, level, gameMode, axisType);
    }

    private void ShowHighScoreValues(List<BaseRunData> results, string level, int gameMode, AxisType axisType)
    {
        // Each entry is a two-item list: the profile name first, then that profile's best score
        // boxed as an object.
        var sortedHighScores = new List<List<object>>();
        bool isAscending = false;
        foreach (var profile in persistence.Profiles)
        {
            // Only this profile's own runs are filtered, so each profile gets its own best run
            // under its name.
            var currentProfileData = from x in profile.Value.Results
                                     where x.GameModeNumber == gameMode && x.AxisType == axisType && x.IsCanceledGame == false
                                     select x;
            if (level != null)
                currentProfileData = from x in currentProfileData where x.LevelName == level select x;
            if (currentProfileData.Any())
            {
                // SortAscending is read from the profile's first matching run and decides whether
                // low or high scores count as best. For example, scores 40, 75 and 60 give a best
                // of 40 when ascending and 75 otherwise.
                isAscending = currentProfileData.First().SortAscending;
                if (isAscending)
                    currentProfileData = (from x in currentProfileData orderby x.ScoreOfRun select x).ToList();
                else
                    currentProfileData = (from x in currentProfileData orderby x.ScoreOfRun descending select x).ToList();
                sortedHighScores.Add(new List<object>{ profile.Value.ProfileName, currentProfileData.First().ScoreOfRun});
            }
        }
        // Profiles are ranked by their best score, in the direction read in the loop above. For
        // example, bests of 120 and 90 list 120 first when descending and 90 first when ascending.
        // The (float) unboxing requires ScoreOfRun to be stored as a float.
        if (isAscending)
            sortedHighScores = (from x in sortedHighScores orderby (float)x[1] select x).ToList();
        else
            sortedHighScores = (from x in sortedHighScores orderby (float)x[1] descending select x).ToList();

        foreach (var item in highScoreButtons)
        {
            Destroy(item);
        }
        highScoreButtons = new List<GameObject>();

        GameObject row;
        // The prefab is chosen by mode number, so a ShowHighScoreGM prefab must exist in Resources
        // for every mode shown. This first instance keeps the prefab's own texts and sits above
        // the score rows.
        row = Instantiate(Resources.Load("Prefabs/UI/ShowHighScoreGM" + gameMode)) as GameObject;
        highScoreButtons.Add(row);
        row.transform.SetParent(highScoreMenuContent.transform, false);
        foreach (var sortedHighScore in sortedHighScores)
        {
            row = Instantiate(Resources.Load("Prefabs/UI/ShowHighScoreGM" + gameMode)) as GameObject;
            highScoreButtons.Add(row);
            // Text 0 of each row gets the profile name and text 1 gets the score, following the
            // prefab's child order.
            var texts = row.GetComponentsInChildren<TextMeshProUGUI>();
            texts[0].text = sortedHighScore[0].ToString();
            texts[1].text = sortedHighScore[1].ToString();
            row.transform.SetParent(highScoreMenuContent.transform, false);
        }
    }

    private void Awake()
    {
        persistence = PersistenceManager.Instance;
    }
}
