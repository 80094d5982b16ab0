/*
 * Drives one button on the campaign map: its look follows the level status that PersistenceManager
 * computes from the node id and its prerequisite nodes, and it is refreshed whenever completed
 * levels change. ConfigureNode sets the id, prerequisites and run data and attaches the click
 * action: a tutorial popup for node 0 without run data, a closing popup for other nodes without
 * run data, and for level nodes a scroll into view followed by a preview popup. Awake must fetch
 * the Button before ConfigureNode, otherwise no click listener is added. Each popup receives
 * OnClosePopup to call when it closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// States the availability of a level.
/// </summary>
[RequireComponent(typeof(Button))]
public class Node : MonoBehaviour
{
    /// <summary>
    /// Key for the stored level status; id 0 without run data marks the start node.
    /// </summary>
    [SerializeField] private int id;
    /// <summary>
    /// Nodes whose status decides whether this one is locked; ConfigureNode appends to this list.
    /// </summary>
    [SerializeField] private List<Node> prerequisitesNodes;

    /// <summary>
    /// Run data loaded when the player plays this node.
    /// Null for the start (tutorial) node and the end node.
    /// </summary>
    [SerializeField] private BaseRunData runDataToLoad;

    //Sprites and Icons
    [SerializeField] private Sprite completedSprite, completedHighlighted, completedPressed;
    /// <summary>
    /// Normal, highlighted and pressed sprites for each status, applied to the Button by
    /// UpdateAvailabilityDisplay.
    /// </summary>
    [SerializeField] private Sprite unlockedSprite, unlockedHighlighted, unlockedPressed;
    [SerializeField] private Sprite lockedSprite, lockedHighlighted, lockedPressed;
    /// <summary>
    /// Indices 0 to 4 are colour mode icons and 5 to 9 their black-and-white forms, as chosen in
    /// SetGameIcon; 10 is the start node icon and 11 the end node icon.
    /// </summary>
    [SerializeField] private List<Sprite> gameIcons;
    [SerializeField] private GameObject gameIconLayer;
    /// <summary>
    /// Its image alpha shows the lock: 0.8 when locked, 0 otherwise.
    /// </summary>
    [SerializeField] private GameObject lockIconLayer;

    //Prefabs

    /// <summary>
    /// Campaign-Info View
    /// </summary>
    [SerializeField] private GameObject previewPrefab;

    /// <summary>
    /// Tutorial-Popup Prefab
    /// </summary>
    [SerializeField] private GameObject tutorialPrefab;

    /// <summary>
    /// Campaign-Completed-Popup Prefab
    /// </summary>
    [SerializeField] private GameObject campaignDonePrefab;

    /// <summary>
    /// Fetched in Awake; RequireComponent keeps a Button on this object.
    /// </summary>
    private Button button;

    public int Id { get => id; set => id = value; }

    /// <summary>
    /// Defaults to an empty action, so handing it to a popup never passes null.
    /// </summary>
    public Action OnClosePopup { get; set; } = () => { };

    /// <summary>
    /// Method to create a node from code.
    /// </summary>
    /// <param name="id">This node's id</param>
    /// <param name="prerequisites">Used to determine a node's current state functionally</param>
    /// <param name="runDataToLoad">If null, sets node as a special node indicating a tutorial or a "the end" node.</param>
    /// <param name="onLevelCompleted">Invoked when this node's campaign level is completed</param>
    public void ConfigureNode(int id, List<Node> prerequisites, BaseRunData runDataToLoad, UnityAction onLevelCompleted)
    {
        this.id = id;
        this.name = "node " + id;
        // Nodes created from code may have no serialized list yet.
        if (prerequisitesNodes == null)
            prerequisitesNodes = new List<Node>();
        // Appends to any prerequisites already set rather than replacing them.
        prerequisitesNodes.AddRange(prerequisites);
        if (runDataToLoad == null)
        {
            // With no run data, id 0 marks the start node and any other id the end node.
            if (id == 0)
            {
                //This is the start node, so special conditions should be met
                gameObject.tag = "InitiallySelectable";
                gameIconLayer.GetComponent<Image>().sprite = gameIcons[10];
                if (button != null)
                {
                    button.onClick.AddListener(() => OpenTutorial());
                }
            }
            else
            {
                //This is the end node, meant only for the player to see some sort of "Thank You for Playing!" prompt
                gameIconLayer.GetComponent<Image>().sprite = gameIcons[11];
                if (button != null)
                {
                    button.onClick.AddListener(() => OpenCongrats());
                }
            }
            // Applies the status look now that the id and prerequisites it depends on are set.
            UpdateAvailabilityDisplay();
        }
        else
        {
            // Level nodes carry the same tag as the start node; the end node does not get it.
            gameObject.tag = "InitiallySelectable";
            this.runDataToLoad = runDataToLoad;
            // Marks the run as a campaign level and forwards its completion to onLevelCompleted.
            this.runDataToLoad.IsCampaignLevel = true;
            this.runDataToLoad.OnCampaignLevelCompleted = () => onLevelCompleted.Invoke();
            if (button != null)
            {
                button.onClick.AddListener(() =>
                {
                    StartCoroutine(FocusAndOpenPreview());
                });
            }
            UpdateAvailabilityDisplay();
        }
    }
    public bool ShouldScrollInsteadOfSnapping { get; set; }

    /// <summary>
    /// Restores the normal sprite after the preview set a highlighted one; it chooses only between
    /// completed and unlocked.
    /// </summary>
    public void ResetNodeAfterPopupDestroy()
    {
        button.image.sprite = GetAvailability() == LevelStatus.completed ? completedSprite : unlockedSprite;
    }

    public List<Node> Prerequisites { get => prerequisitesNodes; set => prerequisitesNodes = value; }

    public LevelStatus GetAvailability()
    {
        return PersistenceManager.Instance.CheckLevelStatus(id, prerequisitesNodes);
    }

    public IEnumerator GetIntoFocus()
    {
        CampaignMenu cm = GetComponentInParent<CampaignMenu>();
        if (ShouldScrollInsteadOfSnapping)
        {
            // Waits one frame before moving the scrollbar.
            yield return null;
            // Sets the scrollbar to the smallest positive float, just above the low end of its
            // range.
            cm.Scrollbar.value = float.Epsilon;
        }
        else
        {
            // Forces a layout pass so the positions read below are current.
            Canvas.ForceUpdateCanvases();
            RectTransform content = cm.Content;
            float halfNodeHeight = cm.HeightOfNodes / 2f;
            // Offset is the content origin minus this node's position, both in the content
            // parent's space; the content's y becomes offset.y minus half a node height, e.g.
            // offset.y 500 with nodes 100 high gives 450.
            Vector2 offset = (Vector2)content.transform.parent.InverseTransformPoint(content.transform.position) - (Vector2)content.transform.parent.InverseTransformPoint(transform.position);
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, offset.y - halfNodeHeight);
        }
    }

    private void OpenTutorial()
    {
        TutorialPopup tutorialView = Instantiate(tutorialPrefab, transform).GetComponent<TutorialPopup>();
        tutorialView.OnClosePopup = OnClosePopup;
        CampaignMenu cm = GetComponentInParent<CampaignMenu>();
        // Closing the tutorial also runs the map's line colour fix after the handler assigned
        // above.
        tutorialView.OnClosePopup += () => cm.FixLineColorsAfterTutorial();
    }

    private void OpenCongrats()
    {
        // The popup is parented to the second Node found under this node's parent, not to this
        // node.
        TutorialPopup congrats = Instantiate(campaignDonePrefab, transform.parent.GetComponentsInChildren<Node>()[1].transform).GetComponent<TutorialPopup>();
        congrats.OnClosePopup = OnClosePopup;
    }

    private IEnumerator FocusAndOpenPreview()
    {
        // Waits for the focus coroutine to finish before opening the preview.
        yield return GetIntoFocus();
        OpenPreviewMenu();
    }

    /// <summary>
    /// Method to see campaign information when clicking on a level.
    /// Campaign is then launched by playing in the preview menu
    /// </summary>
    private void OpenPreviewMenu()
    {
        LevelStatus status = GetAvailability();
        // Locked nodes stay clickable but open nothing.
        if (status != LevelStatus.locked)
        {
            // Makes this node's run data the one the game loads.
            GameManager.Instance.RunDataToLoad = runDataToLoad;
            CampaignPreviewPopup previewPopup = Instantiate(previewPrefab, transform).GetComponent<CampaignPreviewPopup>();
            previewPopup.OnClosePopup = OnClosePopup;
            // The added Canvas with override sorting draws this node, and the popup under it,
            // above siblings at sorting order 0.
            Canvas canvas = gameObject.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 1;
            button.image.sprite = GetAvailability() == LevelStatus.completed ? completedHighlighted : unlockedHighlighted;
        }
    }

    private void SetGameIcon(bool useBlackAndWhite)
    {
        // Start and end nodes keep the icon set in ConfigureNode; unknown mode numbers leave the
        // icon unchanged.
        if (runDataToLoad == null)
            return;
        switch (runDataToLoad.GameModeNumber)
        {
            case 1:
                gameIconLayer.GetComponent<Image>().sprite = gameIcons[useBlackAndWhite ? 9 : 4];
                break;
            case 2:
                gameIconLayer.GetComponent<Image>().sprite = gameIcons[useBlackAndWhite ? 8 : 3];
                break;
            case 5:
                gameIconLayer.GetComponent<Image>().sprite = gameIcons[useBlackAndWhite ? 5 : 0];
                break;
            case 42:
                gameIconLayer.GetComponent<Image>().sprite = gameIcons[useBlackAndWhite ? 6 : 1];
                break;
            case 100:
                gameIconLayer.GetComponent<Image>().sprite = gameIcons[useBlackAndWhite ? 7 : 2];
                break;
            default:
                break;
        }
    }

    private void Awake()
    {
        button = GetComponent<Button>();
        // Subscribed here and removed in OnDestroy, so a destroyed node gets no further updates.
        PersistenceManager.Instance.OnCompletedLevelsUpdated += UpdateAvailabilityDisplay;
    }

    private void OnDestroy()
    {
        PersistenceManager.Instance.OnCompletedLevelsUpdated -= UpdateAvailabilityDisplay;
    }

    private void UpdateAvailabilityDisplay()
    {
        LevelStatus status = GetAvailability();
        // The button stays clickable even when locked; OpenPreviewMenu checks the status.
        button.interactable = true;
        if (status == LevelStatus.completed)
        {
            button.image.sprite = completedSprite;
            // SpriteState is a struct, so it is copied, changed and assigned back.
            SpriteState spriteState = button.spriteState;
            spriteState.highlightedSprite = completedHighlighted;
            spriteState.pressedSprite = completedPressed;
            button.spriteState = spriteState;
            lockIconLayer.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            SetGameIcon(false);
        }
        else if (status == LevelStatus.locked)
        {
            button.image.sprite = lockedSprite;
            SpriteState spriteState = button.spriteState;
            spriteState.highlightedSprite = lockedHighlighted;
            spriteState.pressedSprite = lockedPressed;
            button.spriteState = spriteState;
            lockIconLayer.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.8f);
            SetGameIcon(true);
        }
        else if (status == LevelStatus.unlocked)
        {
            button.image.sprite = unlockedSprite;
            SpriteState spriteState = button.spriteState;
            spriteState.highlightedSprite = unlockedHighlighted;
            spriteState.pressedSprite = unlockedPressed;
            button.spriteState = spriteState;
            lockIconLayer.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            SetGameIcon(false);
        }
        // The end node's icon is dimmed to 0.8 alpha.
        if (runDataToLoad == null && id != 0)
        {
            gameIconLayer.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.8f);
        }
    }
}
