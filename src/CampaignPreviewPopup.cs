/*
 * Shows a preview for one campaign node from the run data held by GameManager, and either starts
 * that mini-game or routes to the cheat sheets. Awake records the node the popup was spawned
 * under. Start fills the texts, reparents the popup under the main menu manager and subscribes
 * ClosePopup to the campaign menu's static back action, which OnDestroy removes again. ClosePopup
 * undoes the node's popup state and destroys the popup; a click or scroll outside its rect also
 * closes it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using System;

/// <summary>
/// This class controll the campaign preview popup, presenting the player with info for the specific node
/// </summary>
public class CampaignPreviewPopup : MonoBehaviour
{

    [SerializeField] private TextMeshProUGUI miniGameDescription;
    [SerializeField] private TextMeshProUGUI goalDescription;
    [SerializeField] private TextMeshProUGUI scoreToReach;
    [SerializeField] private Image goalIndicator;
    [SerializeField] private Sprite goalCompleted;
    [SerializeField] private GameObject firstSelectedButton;

    private GameManager gameManager;
    private Transform associatedNode;


    public Action OnClosePopup { get; set; } = new Action(() => { });

    /// <summary>
    /// This method closes the popup and unselect the associated with it node
    /// </summary>
    public void ClosePopup()
    {
        // Handlers run first, for example the campaign menu shrinking its content back. The node's
        // Canvas leaves override sorting and the node is selected before the Canvas is destroyed,
        // and then the node resets itself.
        OnClosePopup();

        Canvas nodeCanvas = this.associatedNode.gameObject.GetComponent<Canvas>();
        nodeCanvas.overrideSorting = false;
        EventSystem.current.SetSelectedGameObject(this.associatedNode.gameObject);

        //Destroy the canvas (important) and call the method on the node script also
        GameObject.Destroy(nodeCanvas);
        this.associatedNode.GetComponent<Node>().ResetNodeAfterPopupDestroy();

        //Destroy the popup
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// This method is called to start the game based on the spceific node. We pass the data to the game and launch the miniGame
    /// </summary>
    public void StartGame()
    {
        Profile profile = PersistenceManager.Instance.CurrentProfile;
        var gameMode = gameManager.RunDataToLoad.GameModeNumber;

        // If the player has not yet seen the tutorial for this mode number, the cheat sheets open
        // with a start button instead of the scene loading.
        if(gameMode == 1 && !profile.HasSeenSubmarineTutorial)
        {
            ShowCheatSheets(showStartButton: true);
            return;
        }
        else if(gameMode == 2 && !profile.HasSeenDartTutorial)
        {
            ShowCheatSheets(showStartButton: true);
            return;
        }
        else if (gameMode == 5 && !profile.HasSeenPinataTutorial)
        {
            ShowCheatSheets(showStartButton: true);
            return;
        }
        else if (gameMode == 42 && !profile.HasSeenShellTutorial)
        {
            ShowCheatSheets(showStartButton: true);
            return;
        }
        else if (gameMode == 100 && !profile.HasSeenUfoTutorial)
        {
            ShowCheatSheets(showStartButton: true);
            return;
        }

        // The scene name is the prefix, "Game" and the mode number: mode 5 on XY loads "Game5",
        // while an XYZ run of mode 1 loads "3D-Game1".
        string scenePrefix = gameManager.RunDataToLoad.AxisType == AxisType.XYZ ? "3D-" : "";

        this.transform.parent.GetComponentInChildren<TransitionManager>().TransitionToNewScene(string.Format("{0}Game{1}", scenePrefix, gameManager.RunDataToLoad.GameModeNumber), true);
    }

    /// <summary>
    /// Shows the cheat sheets without the start button
    /// </summary>
    public void ShowCheatSheets()
    {
        ShowCheatSheets(false);
    }

    private void ShowCheatSheets(bool showStartButton)
    {
        CheatSheetManager.ShowStartButton = showStartButton;
        // ShowStartButton is a static flag set before the menu switch; the popup then closes
        // itself.
        MainMenuManager.Instance.ChangeMenu(this.transform.parent.GetComponentInChildren<CampaignMenu>(), MenuType.CheatSheetsView);

        ClosePopup();
    }

    public void Awake()
    {
        gameManager = GameManager.Instance;

        // Captured before Start reparents the popup, so it keeps pointing at the spawning node.
        associatedNode = transform.parent;
    }

    public void Start()
    {
        EventSystem.current.SetSelectedGameObject(firstSelectedButton);

        if (this.associatedNode.GetComponent<Node>().GetAvailability() == LevelStatus.completed)
        {
            goalIndicator.sprite = goalCompleted;
        }

        BaseRunData runData = gameManager.RunDataToLoad;

        miniGameDescription.text = runData.GameModeName + "\n" + runData.AxisTypeDescription;

        if (runData.GameModeNumber == 1)
        {
           goalDescription.text = LanguageHelper.GetText("scoreToReachSubmarine");
        }
        else
        {
            goalDescription.text = LanguageHelper.GetText("scoreToReach");
            scoreToReach.text = runData.ScoreToReach.ToString();
        }

        // From here on, transform.parent is the main menu manager, which StartGame and
        // ShowCheatSheets search for TransitionManager and CampaignMenu.
        this.transform.SetParent(MainMenuManager.Instance.transform);

        CampaignMenu.OnBackToPreviousMenu += ClosePopup;

    }

    private void OnDestroy()
    {
        CampaignMenu.OnBackToPreviousMenu -= ClosePopup;
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0) || Input.mouseScrollDelta != Vector2.zero)
        {
            // The mouse position is converted into the popup's local space and tested against its
            // rect.
            Vector2 localMousePosition = base.transform.InverseTransformPoint(Input.mousePosition);

            if (!this.GetComponent<RectTransform>().rect.Contains(localMousePosition))
            {
                ClosePopup();
            }
        }
    }
}
