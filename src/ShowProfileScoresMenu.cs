/*
 * Shows a profile's finished runs as a three-step drill-down: buttons for each game mode, then for
 * each axis type within a mode, then one row per run. A button click calls ChangeMenu for this
 * same view and hands the run list and the chosen keys to the next step on the component it
 * returns. Every step first destroys the instances tracked in statButtons and refills that list,
 * so only the current step's entries remain under the content object.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShowProfileScoresMenu : Menu
{
    [SerializeField]
    private GameObject showProfileMenuContent;

    [SerializeField]
    private GameObject scalingButton;

    private PersistenceManager persistence;

    private List<GameObject> statButtons = new List<GameObject>();

    public void ShowProfile(string profileName)
    {
        List<BaseRunData> results = persistence.GetProfileData(profileName);
        // Canceled runs are dropped here, so none of the later steps see them.
        results = results.FindAll(x => !x.IsCanceledGame);

        var sortedResults = results.GroupBy(x => (x.GameModeName, x.GameModeNumber));

        foreach (var entry in statButtons)
        {
            Destroy(entry);
        }

        statButtons = new List<GameObject>();

        // create a new entry for each game mode played by the user
        foreach (var gameMode in sortedResults)
        {
            GameObject btn = Instantiate(scalingButton);
            statButtons.Add(btn);

            btn.GetComponentsInChildren<TextMeshProUGUI>()[0].text = gameMode.Key.GameModeName;
            // The foreach variable is fresh on each iteration in C#, so each listener keeps its
            // own game mode number. The button shows the mode's name but passes on only the
            // number.
            btn.GetComponent<Button>().onClick.AddListener(() => ShowAxisTypesMenu(results, gameMode.Key.GameModeNumber, profileName));

            // Passing false keeps the prefab's local layout values instead of its world position.
            btn.transform.SetParent(showProfileMenuContent.transform, false);
        }

        SelectFirstItem();
    }

    private void ShowAxisTypesMenu(List<BaseRunData> results, int gameMode, string profileName)
    {
        ChangeMenu(MenuType.ShowProfileScoresView).GetComponent<ShowProfileScoresMenu>().ShowAxisTypes(results, gameMode, profileName);
    }

    private void ShowAxisTypes(List<BaseRunData> results, int gameMode, string profileName)
    {
        var sortedResults = results.Where(x => x.GameModeNumber == gameMode)
            .GroupBy(x => x.AxisTypeDescription)
            .OrderBy(x => x.Key);

        foreach (var entry in statButtons)
        {
            Destroy(entry);
        }

        statButtons = new List<GameObject>();

        // create a new entry for each Axis value for each game mode played by the user
        foreach (var axisType in sortedResults)
        {
            GameObject btn = Instantiate(scalingButton);
            statButtons.Add(btn);

            btn.GetComponentsInChildren<TextMeshProUGUI>()[0].text = axisType.Key;
            // The group is keyed by description, but the AxisType passed on is taken from the
            // group's first run.
            btn.GetComponent<Button>().onClick.AddListener(() => ShowValuesMenu(results, gameMode, axisType.First().AxisType, profileName));

            btn.transform.SetParent(showProfileMenuContent.transform, false);
        }

        SelectFirstItem();
    }

    private void ShowValuesMenu(List<BaseRunData> results, int gameMode, AxisType axisType, string profileName)
    {
        ChangeMenu(MenuType.ShowProfileScoresView).GetComponent<ShowProfileScoresMenu>().ShowValues(results, gameMode, axisType, profileName);
    }

    private void ShowValues(List<BaseRunData> results, int gameMode, AxisType axisType, string profileName)
    {
        var sorted = results.Where(x => x.GameModeNumber == gameMode && x.AxisType == axisType);

        // The first matching run's SortAscending decides the order for all rows; ToList fixes the
        // sorted sequence before it is iterated.
        if (sorted.First().SortAscending)
        {
            sorted = sorted.OrderBy(x => x.ScoreOfRun).ToList();
        }
        else
        {
            sorted = sorted.OrderByDescending(x => x.ScoreOfRun).ToList();
        }

        foreach (var entry in statButtons)
        {
            Destroy(entry);
        }

        statButtons = new List<GameObject>();
        // The prefab is loaded by game mode number, so mode 3 loads Prefabs/UI/ShowStatsGM3. This
        // first copy keeps the prefab's own texts and sits above the run rows.
        var btn = Instantiate(Resources.Load("Prefabs/UI/ShowStatsGM" + gameMode)) as GameObject;
        statButtons.Add(btn);
        btn.transform.SetParent(showProfileMenuContent.transform, false);

        foreach (var item in sorted)
        {
            btn = Instantiate(Resources.Load("Prefabs/UI/ShowStatsGM" + gameMode)) as GameObject;
            statButtons.Add(btn);

            var outputs = btn.GetComponentsInChildren<TextMeshProUGUI>();
            // Each run's Values fill the text components in order, so the prefab needs at least as
            // many text components as a run has values.
            for (int i = 0; i < item.Values.Length; i++)
            {
                outputs[i].text = item.Values[i];
            }

            btn.transform.SetParent(showProfileMenuContent.transform, false);
        }
    }

    private void SelectFirstItem()
    {
        if (statButtons.Count > 0)
        {
            EventSystem.current.SetSelectedGameObject(statButtons[0]);
        }
    }

    private void Awake()
    {
        persistence = PersistenceManager.Instance;
    }
}
