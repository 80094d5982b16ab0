using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelSelectMenu : Menu
{
    [SerializeField]
    private Button randomLevelButton;
    [SerializeField]
    private GameObject parent;

    private List<GameObject> buttons = new List<GameObject>();

    protected override void OnEnable()
    {
        base.OnEnable();
        UpdateLevels();
    }

    private void Awake()
    {
        randomLevelButton.onClick.AddListener(() => StartDifficultySelection(null));
    }

    /// <summary>
    /// Generates all levels from the resources folder and places them into the Level-Menu.
    /// </summary>
    private void UpdateLevels()
    {

        // Levels are loaded from the 2D or 3D folder depending on the current axis type, so the
        // list changes with that setting.
        string folder = GameManager.Instance.RunDataToLoad.AxisType == AxisType.XYZ ? "3D/" : "2D/";
        string path = "Prefabs/Levels/" + folder;
        Object[] prefabs = Resources.LoadAll(path);

        foreach (GameObject button in buttons)
        {
            Destroy(button);
        }

        foreach (var item in prefabs)
        {
            GameObject levelPrefab = item as GameObject;
            GameObject newButton = Instantiate(Resources.Load("Prefabs/UI/Level"), parent.transform) as GameObject;
            TMPro.TextMeshProUGUI[] texts = newButton.GetComponentsInChildren<TMPro.TextMeshProUGUI>();

            LevelInfo levelInfo = levelPrefab.GetComponentInChildren<LevelInfo>(true);

            // A level prefab without LevelInfo still gets a button, labelled by its asset name.
            if (levelInfo == null)
            {
                texts[0].text = item.name;
                texts[1].text = LanguageHelper.GetText("levelSelectMenu_Description") + " " + item.name;
            }
            else
            {
                texts[0].text = LanguageHelper.GetText(levelInfo.LevelName, levelInfo.LevelID.ToString());
                texts[1].text = LanguageHelper.GetText(levelInfo.Description);
            }

            // The click stores the full resource path, e.g. "Prefabs/Levels/2D/" plus the prefab
            // name, which UpdateText later passes to Resources.Load.
            newButton.GetComponent<Button>().onClick.AddListener(() => StartDifficultySelection(path + item.name));
            buttons.Add(newButton);
        }
    }

    /// <summary>
    /// Stores the path to the selected level, so it can be loaded correctly in a higher scope.
    /// </summary>
    /// <param name="path">Resource path of the level, or null when no level was picked.</param>
    private void StartDifficultySelection(string path)
    {
        GameManager.Instance.RunDataToLoad.LevelPath = path;
        ChangeMenu(MenuType.DifficultySelectView);
    }
}
