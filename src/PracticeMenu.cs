/*
 * Practice menu page listing game nodes. Each Play method stores fresh adaptivity-enabled run data
 * on GameManager and opens difficulty selection. Each Show...CheatSheets method stores plain run
 * data and opens the cheat sheets with the start button hidden. A static sibling index remembers
 * the last selected node: Update records it, and WaitAndFixSelected restores and focuses it one
 * frame after OnEnable. WaitAndFixSelected also shows a one-time warning popup for a profile with
 * no completed levels.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using System.Linq;
using UnityEngine.UI;

public class PracticeMenu : Menu
{
    private GameManager gameManager;
    /// <summary>
    /// Static, so it survives this menu being destroyed and recreated. -1 means nothing is
    /// remembered and maps to the first node.
    /// </summary>
    private static int onEnableCurrentlySelectedObject = -1;

    [SerializeField]
    private Transform nodesParent;

    [SerializeField]
    private EventSystem eventSystem;

    public void PlaySubmarineGame()
    {
        gameManager.RunDataToLoad = new SubmarineGameRunData { IsAdaptivityEnabled = true };
        ChangeMenu(MenuType.DifficultySelectView);
    }

    public void Play2DMode02()
    {
        gameManager.RunDataToLoad = new GM2RunData() { IsAdaptivityEnabled = true };
        ChangeMenu(MenuType.DifficultySelectView);
    }

    public void PlayShellGame()
    {
        gameManager.RunDataToLoad = new ShellGameRunData() { IsAdaptivityEnabled = true };
        ChangeMenu(MenuType.DifficultySelectView);
    }

    public void PlayPinataGame()
    {
        gameManager.RunDataToLoad = new PinataRunData() { IsAdaptivityEnabled = true };
        ChangeMenu(MenuType.DifficultySelectView);
    }

    public void PlayUfoGame()
    {
        gameManager.RunDataToLoad = new UfoRunData() { IsAdaptivityEnabled = true };
        ChangeMenu(MenuType.DifficultySelectView);
    }

    public void ShowPinataCheatSheets()
    {
        gameManager.RunDataToLoad = new PinataRunData();
        CheatSheetManager.ShowStartButton = false;
        ChangeMenu(MenuType.CheatSheetsView);
    }

    public void ShowShellCheatSheets()
    {
        gameManager.RunDataToLoad = new ShellGameRunData();
        CheatSheetManager.ShowStartButton = false;
        ChangeMenu(MenuType.CheatSheetsView);
    }

    public void ShowUfoCheatSheets()
    {
        gameManager.RunDataToLoad = new UfoRunData();
        CheatSheetManager.ShowStartButton = false;
        ChangeMenu(MenuType.CheatSheetsView);
    }

    public void ShowDartCheatSheets()
    {
        gameManager.RunDataToLoad = new GM2RunData();
        CheatSheetManager.ShowStartButton = false;
        ChangeMenu(MenuType.CheatSheetsView);
    }

    public void ShowSubmarineCheatSheets()
    {
        gameManager.RunDataToLoad = new SubmarineGameRunData();
        CheatSheetManager.ShowStartButton = false;
        ChangeMenu(MenuType.CheatSheetsView);
    }

    public override void BackToPreviousMenu()
    {
        // Clearing the index here means that opening this menu again starts on the first node.
        base.BackToPreviousMenu();
        // komischer workaround, um jetzt endlich einen Kontextwechsel ohne Error zu überleben
        onEnableCurrentlySelectedObject = -1;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        gameManager = GameManager.Instance;

        // the following needs a frame delay before updating controller navigation! the Instantiate(go, parent) method caused this, 1 Frame later it fixed an error with empty selectable objects (unity issue)
        StartCoroutine(WaitAndFixSelected());
    }

    protected override void Update()
    {
        base.Update();
        // Only objects tagged InitiallySelectable are recorded, so selecting any other object
        // leaves the stored index unchanged.
        if (eventSystem && eventSystem.currentSelectedGameObject && eventSystem.currentSelectedGameObject.CompareTag("InitiallySelectable"))
        {
            onEnableCurrentlySelectedObject = eventSystem.currentSelectedGameObject.transform.GetSiblingIndex();
        }
    }

    private IEnumerator WaitAndFixSelected()
    {
        // The index is read before the one-frame wait, and -1 becomes 0. Example: a stored 2
        // selects and focuses the third child of nodesParent.
        int id = onEnableCurrentlySelectedObject == -1 ? 0 : onEnableCurrentlySelectedObject;
        yield return null;

        if (PersistenceManager.Instance.UseKeyboardControllerNavigation)
        {
            eventSystem.firstSelectedGameObject = nodesParent.GetChild(id).gameObject;
            eventSystem.firstSelectedGameObject.GetComponent<Selectable>().Select();
            eventSystem.firstSelectedGameObject.GetComponent<Selectable>().OnSelect(null);
        }

        if (id != 0) // a little hack, for the first selected nodes, they are already highlighted
        {
            // Passing true makes a scrolling panel wait one layout frame and then set the
            // scrollbar, instead of following its open animation.
            StartCoroutine(nodesParent.GetChild(id).GetComponent<ShowGameOptionsMenu>().GetIntoFocus(true));
        }

        if (PersistenceManager.Instance.CurrentProfile != null && !PersistenceManager.Instance.CurrentProfile.CompletedLevels.Any())
        {
            // The marker entry makes the list non-empty, so the warning appears only once per
            // profile.
            PersistenceManager.Instance.CurrentProfile.CompletedLevels.Add(-100);
            GameObject canvas = CreateBaseCanvas();

            CreateOneOptionPopup(canvas, LanguageHelper.GetText("arcadeFirstWarning_Title"), LanguageHelper.GetText("arcadeFirstWarning_Subtitle"), null);
            // Both callbacks are empty, so the dialog only informs.
            ShowConfirmationDialog(canvas, () => { }, () => { });
        }
    }
}
