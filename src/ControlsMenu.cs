/*
 * Builds the controls settings screen at startup, with keyboard and controller rebind rows,
 * toggles and greyed-out fixed bindings under localized headers, then wires explicit two-column UI
 * navigation between them. Rows are added in order, each pushing one entry onto both primaryColumn
 * and secondaryColumn, so index i in each list refers to the same row. Before any edit, the input
 * save file and two navigation flags are backed up on Awake. SaveAndQuit keeps the edits,
 * ResetToBackup restores the file and flags, and OnDestroy deletes the backup file.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using File = System.IO.File;
using HardShellStudios.CompleteControl;
using System;


public class ControlsMenu : Menu
{
    [SerializeField]
    private Scrollbar scrollbar;

    [SerializeField]
    private Button saveAndQuitButton;

    [SerializeField]
    private Button resetToDefaultButton;

    [SerializeField]
    private Button cancelQuitButton;

    [SerializeField]
    private GameObject keyRebind;

    [SerializeField]
    private GameObject greyedOutRebind;

    [SerializeField]
    private GameObject divLabel;

    [SerializeField]
    private GameObject toggleRebind;

    [SerializeField]
    private GameObject header;

    [SerializeField]
    private Transform rebindParent;

    /// <summary>
    /// Left-hand selectable per row, kept index-aligned with secondaryColumn; single-control rows
    /// put the same object in both lists.
    /// </summary>
    private List<Selectable> primaryColumn   = new List<Selectable>();
    private List<Selectable> secondaryColumn = new List<Selectable>();

    /// <summary>
    /// Set by AddKeyboardToggle so ForceKeyboardControllerNavigation can move the selection back
    /// onto that toggle.
    /// </summary>
    private Toggle keyboardControllerNavigationToggle;

    /// <summary>
    /// Each toggle paired with a getter for its current stored value, so RefreshToggles can reload
    /// every toggle after a reset.
    /// </summary>
    private List<(Toggle, Func<bool>)> toggleRefreshList = new List<(Toggle, Func<bool>)>();

    /// <summary>
    /// Flag values captured by CreateBackup and written back by ResetToBackup.
    /// </summary>
    private bool backupForceKeyboardControllerNavigation;
    private bool backupKeepMouseDuringControllerUse;

    /// <summary>
    /// invert the mouse cursor
    /// </summary>
    /// <param name="isInverted"></param>
    public void InvertMouse(bool isInverted)
    {
        hInput.SetAxisInvert("lookY_mouse", isInverted);
    }

    public void ForceKeyboardControllerNavigation(bool isForced)
    {
        PersistenceManager.Instance.ForceKeyboardControllerNavigation = isForced;

        // Keeps the toggle selected when keyboard/controller navigation stays active, so focus
        // does not drop after the change.
        if (PersistenceManager.Instance.UseKeyboardControllerNavigation)
        {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(keyboardControllerNavigationToggle.gameObject);
        }
    }

    public void KeepMouseDuringControllerUse(bool shouldShow)
    {
        PersistenceManager.Instance.KeepMouseDuringControllerUse = shouldShow;
    }

    /// <summary>
    /// invert the motion of the camera
    /// </summary>
    /// <param name="isInverted"></param>
    public void InvertStick(bool isInverted)
    {
        // The stored invert flag is the negation of the toggle; the getter in CreateMenu negates
        // it back, so the toggle shows the value passed here.
        hInput.SetAxisInvert("lookY_joypad", !isInverted);
    }

    public void ResetToDefault()
    {
        GameObject popupCanvas = CreateBaseCanvas();

        CreateTwoOptionsPopup(popupCanvas, LanguageHelper.GetText("controlsResetPopup_Title"), LanguageHelper.GetText("controlsResetPopup_Subtitle"));
        // Confirming runs the reset, and declining does nothing.
        ShowConfirmationDialog(popupCanvas, () =>
        {
            InternalResetToDefault();
        }, () => { });
    }

    public void ResetToBackup()
    {
        // Replaces the edited save file with the copy from CreateBackup and reloads it, dropping
        // every rebinding made since the last backup.
        File.Delete(hUtility.GetSavePath());
        File.Move(hUtility.GetSavePath() + "Backup", hUtility.GetSavePath());
        hManager.Active().LoadPersonal();

        PersistenceManager.Instance.ForceKeyboardControllerNavigation = backupForceKeyboardControllerNavigation;
        PersistenceManager.Instance.KeepMouseDuringControllerUse = backupKeepMouseDuringControllerUse;

        base.BackToPreviousMenu();
    }

    /// <summary>
    /// The generic back action does nothing here, so the screen is left only through SaveAndQuit or
    /// ResetToBackup, which call the base version directly.
    /// </summary>
    public override void BackToPreviousMenu()
    {

    }

    public void SaveAndQuit()
    {
        base.BackToPreviousMenu();
    }

    private void InternalResetToDefault()
    {
        // Resets the bindings and flags and reloads the toggles, then backs up again. A later
        // ResetToBackup therefore returns to the defaults, not to the state before the reset.
        hInput.ResetToDefault();

        PersistenceManager.Instance.ForceKeyboardControllerNavigation = false;
        PersistenceManager.Instance.KeepMouseDuringControllerUse = false;
        RefreshToggles();

        CreateBackup();
    }

    private void Awake()
    {
        CreateBackup();
    }

    private void CreateBackup()
    {
        // Overwrites any earlier backup, because the third argument allows replacement.
        File.Copy(hUtility.GetSavePath(), hUtility.GetSavePath() + "Backup", true);

        backupForceKeyboardControllerNavigation = PersistenceManager.Instance.ForceKeyboardControllerNavigation;
        backupKeepMouseDuringControllerUse = PersistenceManager.Instance.KeepMouseDuringControllerUse;
    }

    private void Start()
    {
        // The menu must be built first, since RefreshToggles only walks toggles that CreateMenu
        // registered.
        CreateMenu();
        RefreshToggles();
    }

    private void RefreshToggles()
    {
        foreach ((var toggle, var method) in toggleRefreshList)
        {
            // Setting isOn raises onValueChanged when the value changes, so each handler runs
            // again with the value just read and writes it back unchanged.
            toggle.isOn = method();
        }
    }

    /// <summary>
    /// Build order sets both the on-screen order and the navigation order; a keyboard axis gets a
    /// row for each direction, e.g. Forward is the positive side of depth_keyboard and Backward its
    /// negative side.
    /// </summary>
    private void CreateMenu()
    {
        AddLabel(header, "controlsSettingsMenu_MouseKeyboard");
        AddLabel(divLabel, "controlsSettingsMenu_General");

        AddKeyboardToggle("controlsSettingsMenu_ForceKeyboardControllerNavigation", ForceKeyboardControllerNavigation, () => PersistenceManager.Instance.ForceKeyboardControllerNavigation);

        AddOption("controlsSettingsMenu_Confirm", "submit_keyboard", isPositive: true);
        AddOption("controlsSettingsMenu_CancelBack", "cancel_keyboard", isPositive: true);
        AddOption("controlsSettingsMenu_OpenMenu", "openMenu_keyboard", isPositive: true);
        AddOption("controlsSettingsMenu_ToggleSound", "toggleSound_keyboard", isPositive: true);

        AddLabel(divLabel, "controlsSettingsMenu_Movement");

        AddOption("controlsSettingsMenu_Forward", "depth_keyboard", isPositive: true);
        AddOption("controlsSettingsMenu_Backward", "depth_keyboard", isPositive: false);
        AddOption("controlsSettingsMenu_Left", "horizontal_keyboard", isPositive: false);
        AddOption("controlsSettingsMenu_Right", "horizontal_keyboard", isPositive: true);
        AddOption("controlsSettingsMenu_Up", "vertical_keyboard", isPositive: true);
        AddOption("controlsSettingsMenu_Down", "vertical_keyboard", isPositive: false);

        AddLabel(divLabel, "controlsSettingsMenu_GM1");

        AddToggle("controlsSettingsMenu_InvertCameraMouse", InvertMouse, () => hInput.GetAxisInvert("lookY_mouse"));
        AddOption("controlsSettingsMenu_ToggleLight", "toggleLight_keyboard", isPositive: true);
        AddOption("controlsSettingsMenu_LookTarget", "lookAtTarget_keyboard", isPositive: true);

        AddLabel(header, "controlsSettingsMenu_Controller");
        AddLabel(divLabel, "controlsSettingsMenu_General");

        AddToggle("controlsSettingsMenu_KeepMouseDuringControllerUse", KeepMouseDuringControllerUse, () => PersistenceManager.Instance.KeepMouseDuringControllerUse);
        AddOption("controlsSettingsMenu_Confirm", "submit_joypad", isPositive: true, isControllerKey: true);
        AddOption("controlsSettingsMenu_CancelBack", "cancel_joypad", isPositive: true, isControllerKey: true);
        AddOption("controlsSettingsMenu_OpenMenu", "openMenu_joypad", isPositive: true, isControllerKey: true);
        AddOption("controlsSettingsMenu_ToggleSound", "toggleSound_joypad", isPositive: true, isControllerKey: true);

        AddLabel(divLabel, "controlsSettingsMenu_Movement");

        // The controller stick and trigger movement rows only show text and join neither column,
        // so navigation skips them.
        AddGreyedOutControllerBinding("controlsSettingsMenu_DirectionalMovement", "controlsSettingsMenu_LeftStick");
        AddGreyedOutControllerBinding("controlsSettingsMenu_Up", "controlsSettingsMenu_RT");
        AddGreyedOutControllerBinding("controlsSettingsMenu_Down", "controlsSettingsMenu_LT");

        AddLabel(divLabel, "controlsSettingsMenu_GM1");

        AddGreyedOutControllerBinding("controlsSettingsMenu_CameraMovement", "controlsSettingsMenu_RightStick");
        AddToggle("controlsSettingsMenu_InvertCameraStick", InvertStick, () => !hInput.GetAxisInvert("lookY_joypad"));
        AddOption("controlsSettingsMenu_ToggleLight", "toggleLight_joypad", isPositive: true, isControllerKey: true);
        AddOption("controlsSettingsMenu_LookTarget", "lookAtTarget_joypad", isPositive: true, isControllerKey: true);

        // Must run after all rows exist, because it links the column ends to the bottom buttons.
        CalculateNavigation();
    }

    private void CalculateNavigation()
    {
        // Relies on CreateMenu having added at least one row; Last throws on an empty list.
        Navigation cancelNavigation = cancelQuitButton.navigation;
        cancelNavigation.selectOnUp = primaryColumn.Last();
        cancelQuitButton.navigation = cancelNavigation;

        Navigation resetNavigation = resetToDefaultButton.navigation;
        resetNavigation.selectOnUp = primaryColumn.Last();
        resetToDefaultButton.navigation = resetNavigation;

        Navigation saveNavigation = saveAndQuitButton.navigation;
        saveNavigation.selectOnUp = secondaryColumn.Last();
        saveAndQuitButton.navigation = saveNavigation;

        for (int i = 0; i < primaryColumn.Count; i++)
        {
            // Secondary cell: up and down move within the right column, left goes to the same
            // row's primary cell, right goes to the scrollbar. At the ends, row 0 goes up to the
            // scrollbar and the last row goes down to saveAndQuitButton.
            Navigation secondaryNavigation = new Navigation();
            secondaryNavigation.mode = Navigation.Mode.Explicit;

            secondaryNavigation.selectOnLeft = primaryColumn[i];
            secondaryNavigation.selectOnRight = scrollbar;

            secondaryNavigation.selectOnUp = i > 0 ? secondaryColumn[i - 1] : scrollbar;
            secondaryNavigation.selectOnDown = i < secondaryColumn.Count - 1 ? secondaryColumn[i + 1] : saveAndQuitButton;

            if (primaryColumn[i] == secondaryColumn[i])//because keyboard toggle has only one keybinding
            {
                secondaryNavigation.selectOnRight = scrollbar;
                // For a shared object only this navigation is set, so its left link points to
                // itself.
                secondaryColumn[i].navigation = secondaryNavigation;
            }
            else
            {
                secondaryColumn[i].navigation = secondaryNavigation;

                // Primary cell: same vertical scheme in the left column, but the last row goes
                // down to resetToDefaultButton, and left is left empty.
                Navigation primaryNavigation = new Navigation();

                primaryNavigation.mode = Navigation.Mode.Explicit;

                primaryNavigation.selectOnLeft = null;
                primaryNavigation.selectOnRight = secondaryColumn[i];

                primaryNavigation.selectOnUp = i > 0 ? primaryColumn[i - 1] : scrollbar;
                primaryNavigation.selectOnDown = i < primaryColumn.Count - 1 ? primaryColumn[i + 1] : resetToDefaultButton;

                primaryColumn[i].navigation = primaryNavigation;
            }
        }
    }

    private GameObject AddLabel(GameObject labelPrefab, string labelID)
    {
        GameObject labelGameObject = Instantiate(labelPrefab, rebindParent);
        // The first TextMeshPro child of the prefab receives the localized text.
        labelGameObject.GetComponentsInChildren<TMPro.TextMeshProUGUI>()[0].text = LanguageHelper.GetText(labelID);
        return labelGameObject;
    }

    private GameObject AddKeyboardToggle(string descriptionID, Action<bool> methodOnClick, Func<bool> defaultValueMethod)
    {
        GameObject toggleGameObject = AddToggle(descriptionID, methodOnClick, defaultValueMethod);

        // Picks up the Toggle that AddToggle just created inside this row.
        keyboardControllerNavigationToggle = toggleGameObject.GetComponentInChildren<Toggle>();

        return toggleGameObject;
    }

    private GameObject AddToggle(string descriptionID, Action<bool> methodOnClick, Func<bool> defaultValueMethod)
    {
        GameObject toggleGameObject = Instantiate(toggleRebind, rebindParent);

        toggleGameObject.GetComponentInChildren<TMPro.TextMeshProUGUI>()
            .text = LanguageHelper.GetText(descriptionID);

        toggleGameObject.GetComponentInChildren<Toggle>().onValueChanged
            .AddListener(x =>
            {
                methodOnClick(x);
            });


        // The single Toggle fills both columns, keeping the lists the same length.
        primaryColumn.Add(toggleGameObject.GetComponentInChildren<Toggle>());
        secondaryColumn.Add(toggleGameObject.GetComponentInChildren<Toggle>());

        // Registers the getter so RefreshToggles can set this toggle from stored state.
        toggleRefreshList.Add((toggleGameObject.GetComponentInChildren<Toggle>(), defaultValueMethod));

        return toggleGameObject;
    }

    private GameObject AddGreyedOutControllerBinding(string descriptionID, string key)
    {
        GameObject greyedOutBinding = Instantiate(greyedOutRebind, rebindParent);

        // The prefab's first text shows the action and its second text shows the fixed input.
        greyedOutBinding.GetComponentsInChildren<TMPro.TextMeshProUGUI>()[0].text = LanguageHelper.GetText(descriptionID);
        greyedOutBinding.GetComponentsInChildren<TMPro.TextMeshProUGUI>()[1].text = LanguageHelper.GetText(key);

        return greyedOutBinding;
    }

    private GameObject AddOption(string descriptionID, string key, bool isPositive, bool isControllerKey = false)
    {
        GameObject keyRebindObject = Instantiate(keyRebind, rebindParent);
        keyRebindObject.GetComponentsInChildren<TMPro.TextMeshProUGUI>()[0].text = LanguageHelper.GetText(descriptionID);

        // The prefab holds two rebind keys: index 0 takes the main binding, and index 1 takes the
        // alternate.
        UIRebindKey primary = keyRebindObject.GetComponentsInChildren<UIRebindKey>()[0];
        primary.KeyTarget = isPositive ? KeyTarget.Positive : KeyTarget.Negative;
        primary.IsControllerKey = isControllerKey;
        primary.UniqueName = key;

        primaryColumn.Add(primary.GetComponent<Button>());

        UIRebindKey secondary = keyRebindObject.GetComponentsInChildren<UIRebindKey>()[1];

        // Controller actions get one binding, so the alternate key is destroyed and the primary
        // button fills the secondary slot to keep the columns aligned.
        if (isControllerKey)
        {
            Destroy(secondary.gameObject);
            secondaryColumn.Add(primary.GetComponent<Button>());
            return keyRebindObject;
        }

        secondary.KeyTarget = isPositive ? KeyTarget.PositiveAlt : KeyTarget.NegativeAlt;
        secondary.IsControllerKey = isControllerKey;
        secondary.UniqueName = key;

        secondaryColumn.Add(secondary.GetComponent<Button>());

        return keyRebindObject;
    }

    private void OnDestroy()
    {
        // Removes the backup whether the screen closed by save or by reset, so the next opening
        // starts from a fresh copy.
        if (File.Exists(hUtility.GetSavePath() + "Backup"))
        {
            File.Delete(hUtility.GetSavePath() + "Backup");
        }
    }
}
