/*
 * Shows a paged set of cheat sheets for the game mode in GameManager.Instance.RunDataToLoad, where
 * each page is a base sprite, an optional overlay sprite and a localized description. Start builds
 * the list once and opens on the first page. PreviousImage and NextImage move imageIndex, then
 * choose one of three navigation states (front, middle, end). Each state sets which buttons are
 * interactable, the start button tint and the explicit gamepad links, and each ends in
 * UpdateNavigationAndDisplay. Descriptions embed the current bindings: controller bindings when a
 * controller is connected, otherwise keyboard keys wrapped in blue rich text. BackToPreviousMenu
 * and StartGame both mark the mode as played, and StartGame then either unpauses the game or loads
 * the mode's scene.
 */
using Boo.Lang;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public partial class CheatSheetManager : Menu
{
    [SerializeField]
    private Image image, overlayImage;

    [SerializeField]
    private TextMeshProUGUI text;

    [SerializeField]
    private Button previousButton, nextButton, backButton, startButton;

    [SerializeField]
    private GameObject spacer;

    /// <summary>
    /// GetCheatSheetsForGame reads these arrays at fixed positions, so their inspector order
    /// matters and each must be long enough. submarineImages needs ten sprites (indices 0 to 9),
    /// ufoImages seven, dartImages six, and pinataImages and shellImages four each.
    /// </summary>
    [SerializeField]
    private Sprite[] pinataImages, shellImages, ufoImages, dartImages, submarineImages;

    /// <summary>
    /// Static, so the caller sets it before this menu starts. Start reads it once to show either
    /// the start button or the spacer.
    /// </summary>
    public static bool ShowStartButton { get; set; }

    /// <summary>
    /// Built once in Start and indexed by imageIndex. overlaySprite is null for pages without an
    /// overlay, and the description is already formatted with key names.
    /// </summary>
    private List<(Sprite sprite, Sprite overlaySprite, string description)> selectedCheatSheets;

    private TransitionManager transManager;

    /// <summary>
    /// The guards in PreviousImage and NextImage keep this between 0 and selectedCheatSheets.Count
    /// - 1.
    /// </summary>
    private int imageIndex;

    /// <summary>
    /// Does nothing at index 0. Otherwise it steps back, then picks the front state on reaching 0
    /// and the middle state elsewhere. For example, from index 1 it moves to 0 and disables
    /// Previous.
    /// </summary>
    public void PreviousImage()
    {
        if (imageIndex - 1 < 0)
        {
            return;
        }

        imageIndex--;
        RefreshImageAndText();

        if (imageIndex <= 0)
        {
            SetNavigationFront();
            return;
        }

        SetNavigationMiddle();
    }

    /// <summary>
    /// Mirror of PreviousImage. With Count 5 and imageIndex 3, it moves to 4, which equals Count -
    /// 1, so SetNavigationEnd enables Start. At the last index it returns without changes.
    /// </summary>
    public void NextImage()
    {
        if (imageIndex + 1 == selectedCheatSheets.Count)
        {
            return;
        }

        imageIndex++;
        RefreshImageAndText();

        if (imageIndex >= selectedCheatSheets.Count - 1)
        {
            SetNavigationEnd();
            return;
        }

        SetNavigationMiddle();
    }

    /// <summary>
    /// Marks the current mode as played before the base class leaves, so leaving through Back also
    /// counts as having seen the sheets.
    /// </summary>
    public override void BackToPreviousMenu()
    {
        PersistenceManager.Instance.SetPlayedForGame(GameManager.Instance.RunDataToLoad.GameModeNumber);
        base.BackToPreviousMenu();
    }

    /// <summary>
    /// Records the mode as played first. Under an IngameMenuManager, the menu only closes itself
    /// and unpauses, and no scene is loaded.
    /// </summary>
    public void StartGame()
    {
        PersistenceManager.Instance.SetPlayedForGame(GameManager.Instance.RunDataToLoad.GameModeNumber);

        if (GetComponentInParent<IngameMenuManager>() != null)
        {
            // Closing runs through BackToPreviousMenu, so the base menu logic finishes before the
            // game is unpaused.
            BackToPreviousMenu();
            IngameMenuManager.Instance.Paused = false;
            return;
        }

        // Scene names follow "Game<n>" or "3D-Game<n>"; mode 42 never takes the prefix even on the
        // XYZ axis. For example, mode 1 on XYZ loads "3D-Game1".
        var threeD = "";
        if (GameManager.Instance.RunDataToLoad.GameModeNumber != 42 && GameManager.Instance.RunDataToLoad.AxisType == AxisType.XYZ)
        {
            threeD = "3D-";
        }

        // Sets which view the main menu reopens later. It picks the difficulty select view when
        // the previous menu's type string is exactly DifficultySelectMenu, and the main view
        // otherwise.
        GameManager.Instance.MenuToOpenInMainMenu = GetPreviousMenu().GetType().ToString() == "DifficultySelectMenu" ? MenuType.DifficultySelectView : MenuType.MainView;
        // Without the XYZ prefix the name is plain, so mode 3 on another axis type loads Game3.
        this.transManager.TransitionToNewScene(threeD + "Game" + GameManager.Instance.RunDataToLoad.GameModeNumber, useMinimumTime: true);
    }

    /// <summary>
    /// Wraps text in a TextMeshPro color tag so that key names stand out, e.g. W becomes
    /// &lt;color=blue&gt;W&lt;/color&gt;.
    /// </summary>
    private static string Color(string input)
    {
        return "<color=blue>" + input + "</color>";
    }

    /// <summary>
    /// Every navigation state calls this last because it reads the interactable flags those states
    /// have just set. Previous links right to Next when Next is usable, else to Start. Next links
    /// left to Previous, else to Back. A disabled arrow is hidden by turning off its own Image and
    /// the second Image from GetComponentsInChildren, so each arrow needs at least two Image
    /// components in its hierarchy.
    /// </summary>
    private void UpdateNavigationAndDisplay()
    {
        // Navigation is a struct, so it is copied, edited and assigned back; editing the
        // property's field in place would not compile.
        var selectablePrevious = previousButton.navigation;
        // The implicit bool test on a UnityEngine.Object also treats a destroyed button as
        // missing.
        selectablePrevious.selectOnRight = nextButton && nextButton.interactable ? nextButton : startButton;
        previousButton.navigation = selectablePrevious;

        var selectableNext = nextButton.navigation;
        selectableNext.selectOnLeft = previousButton && previousButton.interactable ? previousButton : backButton;
        nextButton.navigation = selectableNext;

        previousButton.GetComponent<Image>().enabled = previousButton.interactable;
        previousButton.GetComponentsInChildren<Image>()[1].enabled = previousButton.interactable;
        nextButton.GetComponent<Image>().enabled = nextButton.interactable;
        nextButton.GetComponentsInChildren<Image>()[1].enabled = nextButton.interactable;
    }

    /// <summary>
    /// The list must be built before RefreshImageAndText shows entry 0. transManager comes from the
    /// same GameObject and is used only by StartGame.
    /// </summary>
    private void Start()
    {
        imageIndex = 0;
        this.transManager = GetComponent<TransitionManager>();
        selectedCheatSheets = GetCheatSheetsForGame();
        RefreshImageAndText();
        SetStartGameButton(ShowStartButton);
		SetNavigationFront();
    }

    /// <summary>
    /// Uses the primary binding on the positive side by default, or on the negative side when
    /// isPositive is false. It converts the binding to a display name, replaces the substring
    /// ZEHNERTASTATUR with NUM, and colors the result.
    /// </summary>
    private string GetPrimaryInputForKey(string key, bool isPositive = true)
    {

        var target = isPositive ? KeyTarget.PositivePrimary : KeyTarget.NegativePrimary;
        return Color(NewInput.GetDisplayName(hInput.DetailsFromKey(key, target)).Replace($"ZEHNERTASTATUR", "NUM"));
    }

    /// <summary>
    /// Controller counterpart: it colors the ToString form of the controller binding for key.
    /// </summary>
    private string GetControllerKey(string key)
    {
        return Color(hInput.DetailsFromControllerKey(key).ToString());
    }

    /// <summary>
    /// Chooses pages by pattern matching on the run data type, and run data matching no case yields
    /// an empty list. The controls pages are decided once, by whether a controller is connected at
    /// this moment, so connecting one later does not change the text of a menu that is already
    /// built.
    /// </summary>
    private List<(Sprite sprite, Sprite overlaySprite, string description)> GetCheatSheetsForGame()
    {
        var result = new List<(Sprite sprite, Sprite overlaySprite, string description)>();
        // Each case fills this array in the argument order it passes to LanguageHelper.GetText, so
        // the order must match what that text key expects.
        string[] keyStrings = null;

        switch (GameManager.Instance.RunDataToLoad)
        {
            case GM2RunData gm2Data:
                result.Add((sprite: dartImages[3], overlaySprite: null, description: LanguageHelper.GetText("cheatSheet_Description_Dart")));
                result.Add((sprite: dartImages[3], overlaySprite: dartImages[5], description: LanguageHelper.GetText("cheatSheet_Description_Dart_Vallelio")));
                result.Add((sprite: dartImages[0], overlaySprite: dartImages[1], description: LanguageHelper.GetText("cheatSheet_Description_Dart_all1")));
                result.Add((sprite: dartImages[0], overlaySprite: dartImages[2], description: LanguageHelper.GetText("cheatSheet_Description_Dart_all2")));
                // Only the first controls page has a separate _C text. The second reuses
                // cheatSheet_Controls_Dart2 with the controller's submit binding.
                if (hInput.IsControllerConnected())
                {
                    result.Add((sprite: dartImages[0], overlaySprite: null, description: LanguageHelper.GetText("cheatSheet_Controls_Dart1_C", GetControllerKey("submit_joypad"))));
                    result.Add((sprite: dartImages[3], overlaySprite: dartImages[4], description: LanguageHelper.GetText("cheatSheet_Controls_Dart2", GetControllerKey("submit_joypad"))));
                }
                else
                {
                    // Five arguments: depth positive, horizontal negative, depth negative,
                    // horizontal positive, then submit.
                    keyStrings = new string[] {
                   GetPrimaryInputForKey("depth_keyboard"), GetPrimaryInputForKey("horizontal_keyboard", false),
                   GetPrimaryInputForKey("depth_keyboard", false), GetPrimaryInputForKey("horizontal_keyboard"),
                   GetPrimaryInputForKey("submit_keyboard"),
                 };
                    result.Add((sprite: dartImages[0], overlaySprite: null, description: LanguageHelper.GetText("cheatSheet_Controls_Dart1", keyStrings)));
                    result.Add((sprite: dartImages[3], overlaySprite: dartImages[4],
                    description: LanguageHelper.GetText("cheatSheet_Controls_Dart2", GetPrimaryInputForKey("submit_keyboard"))));
                }
                break;
            // Three description pages come first, then two controls pages, for five in total.
            case PinataRunData pinataData:
                result.Add((sprite: pinataImages[3], overlaySprite: null, description: LanguageHelper.GetText("cheatSheet_Description_Pinata")));
                result.Add((sprite: pinataImages[0], overlaySprite: null, description: LanguageHelper.GetText("cheatSheet_Description_Pinata_Vallelio")));
                result.Add((sprite: pinataImages[0], overlaySprite: pinataImages[1], description: LanguageHelper.GetText("cheatSheet_Description_Pinata_all")));
                if (hInput.IsControllerConnected())
                {
                    // The controller version of the first controls page takes no key arguments.
                    result.Add((sprite: pinataImages[0], overlaySprite: pinataImages[2], description: LanguageHelper.GetText("cheatSheet_Controls_Pinata1_C")));
                    result.Add((sprite: pinataImages[3], overlaySprite: null, description: LanguageHelper.GetText("cheatSheet_Controls_Pinata2", GetControllerKey("submit_joypad"))));
                }
                else
                {
                    // Six arguments: negative then positive for depth, horizontal and vertical,
                    // with no submit key.
                    keyStrings = new string[] {
                   GetPrimaryInputForKey("depth_keyboard", false), GetPrimaryInputForKey("depth_keyboard"),
                   GetPrimaryInputForKey("horizontal_keyboard", false), GetPrimaryInputForKey("horizontal_keyboard"),
                   GetPrimaryInputForKey("vertical_keyboard", false), GetPrimaryInputForKey("vertical_keyboard"),
                 };
                    result.Add((sprite: pinataImages[0], overlaySprite: pinataImages[2], description: LanguageHelper.GetText("cheatSheet_Controls_Pinata1", keyStrings)));
                    result.Add((sprite: pinataImages[3], overlaySprite: null, description: LanguageHelper.GetText("cheatSheet_Controls_Pinata2", GetPrimaryInputForKey("submit_keyboard"))));
                }
                break;
            // Shell has the same page layout as Pinata, and its keyboard arguments match Dart.
            case ShellGameRunData shellData:
                result.Add((sprite: shellImages[2], overlaySprite: null, description: LanguageHelper.GetText("cheatSheet_Description_Shell")));
                result.Add((sprite: shellImages[0], overlaySprite: shellImages[3], description: LanguageHelper.GetText("cheatSheet_Description_Shell_Vallelio")));
                result.Add((sprite: shellImages[0], overlaySprite: shellImages[1], description: LanguageHelper.GetText("cheatSheet_Description_Shell_all")));
                if (hInput.IsControllerConnected())
                {
                    result.Add((sprite: shellImages[0], overlaySprite: null, description: LanguageHelper.GetText("cheatSheet_Controls_Shell1_C", GetControllerKey("submit_joypad"))));
                    result.Add((sprite: shellImages[2], overlaySprite: null, description: LanguageHelper.GetText("cheatSheet_Controls_Shell2", GetControllerKey("submit_joypad"))));
                }
                else
                {
                    keyStrings = new string[] {
                   GetPrimaryInputForKey("depth_keyboard"), GetPrimaryInputForKey("horizontal_keyboard", false),
                   GetPrimaryInputForKey("depth_keyboard", false), GetPrimaryInputForKey("horizontal_keyboard"),
                   GetPrimaryInputForKey("submit_keyboard"),
                };
                    result.Add((sprite: shellImages[0], overlaySprite: null, description: LanguageHelper.GetText("cheatSheet_Controls_Shell1", keyStrings)));
                    result.Add((sprite: shellImages[2], overlaySprite: null, description: LanguageHelper.GetText("cheatSheet_Controls_Shell2", GetPrimaryInputForKey("submit_keyboard"))));
                }
                break;
            // One description page comes first, then five input-specific pages, then three shared
            // pages appended after both branches, so the shared pages always come last (nine
            // pages).
            case SubmarineGameRunData submarineData:
                result.Add((sprite: submarineImages[1], overlaySprite: null, description: LanguageHelper.GetText("cheatSheet_Description_Submarine")));
                if (hInput.IsControllerConnected())
                {
                    result.Add((sprite: submarineImages[2], overlaySprite: submarineImages[9], description: LanguageHelper.GetText("cheatSheet_Controls_Submarine_LightsOut1_C")));
                    result.Add((sprite: submarineImages[2], overlaySprite: submarineImages[8], description: LanguageHelper.GetText("cheatSheet_Description_Submarine_LifeLoss")));
                    result.Add((sprite: submarineImages[2], overlaySprite: submarineImages[7], description: LanguageHelper.GetText("cheatSheet_Description_Submarine_Checkpoint")));
                    result.Add((sprite: submarineImages[2], overlaySprite: submarineImages[6], description: LanguageHelper.GetText("cheatSheet_Controls_Submarine_Lights", GetControllerKey("toggleLight_joypad"))));
                    result.Add((sprite: submarineImages[1], overlaySprite: null, description: LanguageHelper.GetText("cheatSheet_Controls_Submarine_LightsOn_C", GetControllerKey("lookAtTarget_joypad"))));
                }
                else
                {
                    // Seven arguments: negative then positive for depth, horizontal and vertical,
                    // plus the light toggle.
                    keyStrings = new string[] {
                   GetPrimaryInputForKey("depth_keyboard", false), GetPrimaryInputForKey("depth_keyboard"),
                   GetPrimaryInputForKey("horizontal_keyboard", false), GetPrimaryInputForKey("horizontal_keyboard"),
                   GetPrimaryInputForKey("vertical_keyboard", false), GetPrimaryInputForKey("vertical_keyboard"),
                   GetPrimaryInputForKey("toggleLight_keyboard"),
                };
                    result.Add((sprite: submarineImages[2], overlaySprite: submarineImages[9], description: LanguageHelper.GetText("cheatSheet_Controls_Submarine_LightsOut1", keyStrings)));
                    result.Add((sprite: submarineImages[2], overlaySprite: submarineImages[8], description: LanguageHelper.GetText("cheatSheet_Description_Submarine_LifeLoss")));
                    result.Add((sprite: submarineImages[2], overlaySprite: submarineImages[7], description: LanguageHelper.GetText("cheatSheet_Description_Submarine_Checkpoint")));
                    result.Add((sprite: submarineImages[2], overlaySprite: submarineImages[6], description: LanguageHelper.GetText("cheatSheet_Controls_Submarine_Lights", GetPrimaryInputForKey("toggleLight_keyboard"))));
                    result.Add((sprite: submarineImages[1], overlaySprite: null, description: LanguageHelper.GetText("cheatSheet_Controls_Submarine_LightsOn", GetPrimaryInputForKey("lookAtTarget_keyboard"))));
                }
                result.Add((sprite: submarineImages[0], overlaySprite: submarineImages[3], description: LanguageHelper.GetText("cheatSheet_Description_Submarine2D_LightsOn_all")));
                result.Add((sprite: submarineImages[1], overlaySprite: submarineImages[4], description: LanguageHelper.GetText("cheatSheet_Description_Submarine3D_LightsOn_all")));
                result.Add((sprite: submarineImages[1], overlaySprite: submarineImages[5], description: LanguageHelper.GetText("cheatSheet_Description_Submarine_LightsOn_all")));
                break;
            // Five description pages come first, then a single controls page. The controller
            // version passes no key arguments.
            case UfoRunData ufoData:
                result.Add((sprite: ufoImages[0], overlaySprite: null, description: LanguageHelper.GetText("cheatSheet_Description_Ufo")));
                result.Add((sprite: ufoImages[0], overlaySprite: ufoImages[1], description: LanguageHelper.GetText("cheatSheet_Description_Ufo_all1")));
                result.Add((sprite: ufoImages[0], overlaySprite: ufoImages[2], description: LanguageHelper.GetText("cheatSheet_Description_Ufo_all2")));
                result.Add((sprite: ufoImages[3], overlaySprite: ufoImages[4], description: LanguageHelper.GetText("cheatSheet_Description_Ufo_right")));
                result.Add((sprite: ufoImages[5], overlaySprite: ufoImages[6], description: LanguageHelper.GetText("cheatSheet_Description_Ufo_wrong")));
                if (hInput.IsControllerConnected())
                {
                    result.Add((sprite: ufoImages[0], overlaySprite: null, description: LanguageHelper.GetText("cheatSheet_Controls_Ufo_C")));
                }
                else
                {
                    keyStrings = new string[] {
                   GetPrimaryInputForKey("depth_keyboard"), GetPrimaryInputForKey("horizontal_keyboard", false),
                   GetPrimaryInputForKey("depth_keyboard", false), GetPrimaryInputForKey("horizontal_keyboard"),
                   GetPrimaryInputForKey("submit_keyboard"),
                };
                    result.Add((sprite: ufoImages[0], overlaySprite: null, description: LanguageHelper.GetText("cheatSheet_Controls_Ufo", keyStrings)));
                }
                break;
        }
        return result;
    }

    /// <summary>
    /// Exactly one of the start button and the spacer is active at a time.
    /// </summary>
    private void SetStartGameButton(bool value)
    {
        startButton.gameObject.SetActive(value);
        spacer.SetActive(!value);
    }

    /// <summary>
    /// State for the first page: focus goes to Next, Previous is disabled, and Start is disabled
    /// with a translucent grey tint. Back's up and right links both lead to Next because Previous
    /// cannot be selected, and the null links block moving down or left from Back.
    /// </summary>
    private void SetNavigationFront()
    {
        EventSystem.current.SetSelectedGameObject(nextButton.gameObject);
        previousButton.interactable = false;
        nextButton.interactable = true;
        startButton.interactable = false;
        startButton.GetComponent<Image>().color = new Color32(100, 100, 100, 128);
        var selectableBackButtonOnStart = backButton.navigation;
        selectableBackButtonOnStart.selectOnUp = nextButton;
        selectableBackButtonOnStart.selectOnDown = null;
        selectableBackButtonOnStart.selectOnRight = nextButton;
        selectableBackButtonOnStart.selectOnLeft = null;
        backButton.navigation = selectableBackButtonOnStart;

        UpdateNavigationAndDisplay();
    }

    /// <summary>
    /// Unlike the front and end states, this one does not move the selection, so focus stays on the
    /// arrow just pressed. Back's up link goes to Previous here.
    /// </summary>
    private void SetNavigationMiddle()
    {
        nextButton.interactable = true;
        previousButton.interactable = true;
        startButton.interactable = false;
        startButton.GetComponent<Image>().color = new Color32(100, 100, 100, 128);
        var selectableBack = backButton.navigation;
        selectableBack.selectOnUp = previousButton;
        selectableBack.selectOnDown = null;
        selectableBack.selectOnRight = nextButton;
        selectableBack.selectOnLeft = null;
        backButton.navigation = selectableBack;

        UpdateNavigationAndDisplay();
    }

    /// <summary>
    /// State for the last page. Focus goes to Start when it is shown, otherwise to Previous,
    /// because Next is being disabled. Start gets explicit links to Previous above and Back to its
    /// left, and Back's right link now points to Start.
    /// </summary>
    private void SetNavigationEnd()
    {
        if (startButton.gameObject.activeSelf)
        {
            EventSystem.current.SetSelectedGameObject(startButton.gameObject);
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(previousButton.gameObject);
        }
        nextButton.interactable = false;
        previousButton.interactable = true;
        startButton.interactable = true;
        startButton.GetComponent<Image>().color = new Color(58f / 255f, 58f / 255f, 58f / 255f, 255f);
        var selectableStart = startButton.navigation;
        selectableStart.selectOnUp = previousButton;
        selectableStart.selectOnDown = null;
        selectableStart.selectOnRight = null;
        selectableStart.selectOnLeft = backButton;
        startButton.navigation = selectableStart;
        var selectableBack = backButton.navigation;
        selectableBack.selectOnUp = previousButton;
        selectableBack.selectOnDown = null;
        selectableBack.selectOnRight = startButton;
        selectableBack.selectOnLeft = null;
        backButton.navigation = selectableBack;

        UpdateNavigationAndDisplay();
    }
}
