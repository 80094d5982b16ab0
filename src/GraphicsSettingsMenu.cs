/*
 * Shows resolution, quality and screen-mode dropdowns and applies each choice right away. The
 * current state is captured as a backup when the screen opens, so ResetToBackup can restore it.
 * ResetVisuals both fills the dropdowns and re-captures the backup, so after a reset to defaults a
 * later ResetToBackup returns to the defaults. Only SaveAndQuit raises OnUpdateGraphicsSettings.
 */
using System;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;

public class GraphicsSettingsMenu : Menu
{
    private int backupScreenWidth;
    private int backupScreenHeight;
    private FullScreenMode backupFullScreenMode;
    private int backupQualityIndex;

    [SerializeField] private TMP_Dropdown resolutionDropdown;
    [SerializeField] private TMP_Dropdown qualityDropdown;
    [SerializeField] private TMP_Dropdown screenModeDropdown;

    /// <summary>
    /// Distinct width/height pairs in dropdown order; the dropdown index maps straight into this
    /// array.
    /// </summary>
    private Resolution[] resolutionArray;

    /// <summary>
    /// Starts as an empty delegate, so invoking it with no subscribers does not throw.
    /// </summary>
    public static Action OnUpdateGraphicsSettings { get; set; } = () => { };

    public void SetResolution(int resolutionIndex)
    {
        Resolution resolution = resolutionArray[resolutionIndex];
        // Saves height before width, as every SaveResolution call in this class does, and keeps
        // the current full-screen mode.
        PersistenceManager.Instance.SaveResolution(resolution.height, resolution.width);

        if (Screen.height != resolution.height || Screen.width != resolution.width)
        {
            Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreenMode);
        }
    }

    public void SetQuality(int qualityIndex)
    {
        if (QualitySettings.GetQualityLevel() != qualityIndex)
        {
            QualitySettings.SetQualityLevel(qualityIndex);
            // Caps at 60 fps when the level turns vSync off; -1 hands frame pacing back to the
            // platform default.
            Application.targetFrameRate = QualitySettings.vSyncCount == 0 ? 60 : -1;
        }
    }

    public void SetFullScreenMode(int fullScreenModeIndex)
    {
        // The dropdown index is cast straight to FullScreenMode, so option order must follow the
        // enum values.
        if ((int)Screen.fullScreenMode != fullScreenModeIndex)
        {
            Screen.fullScreenMode = (FullScreenMode)fullScreenModeIndex;
        }
    }

    public void ResetToDefault()
    {
        GameObject popupCanvas = CreateBaseCanvas();
        CreateTwoOptionsPopup(popupCanvas, LanguageHelper.GetText("displayResetPopup_Title"), "");
        ShowConfirmationDialog(popupCanvas, () =>
        {
            InternalResetToDefault();
        }, () => { });
    }

    public void ResetToBackup()
    {
        // Restores the size and mode captured by ResetVisuals; SetQuality skips work when the
        // level already matches.
        PersistenceManager.Instance.SaveResolution(backupScreenHeight, backupScreenWidth);

        if (backupScreenWidth != Screen.width || backupScreenHeight != Screen.height || backupFullScreenMode != Screen.fullScreenMode)
        {
            Screen.SetResolution(backupScreenWidth, backupScreenHeight, backupFullScreenMode);
        }

        SetQuality(backupQualityIndex);

        base.BackToPreviousMenu();
    }

    /// <summary>
    /// The generic back action is disabled; leaving goes through SaveAndQuit or ResetToBackup.
    /// </summary>
    public override void BackToPreviousMenu()
    {

    }

    public void SaveAndQuit()
    {
        OnUpdateGraphicsSettings();
        base.BackToPreviousMenu();
    }

    private void InternalResetToDefault()
    {
        // Defaults are the display's native size in exclusive full screen at quality index 2.
        PersistenceManager.Instance.SaveResolution(Display.main.systemHeight, Display.main.systemWidth);

        Screen.SetResolution(Display.main.systemWidth, Display.main.systemHeight, FullScreenMode.ExclusiveFullScreen);
        SetQuality(2);

        // wait for the values to update
        StartCoroutine(WaitForReset());
    }

    private void Start()
    {
        ResetVisuals();
    }

    private IEnumerator WaitForReset()
    {
        yield return null;
        ResetVisuals();
    }

    private void ResetVisuals()
    {
        backupScreenWidth = Screen.width;
        backupScreenHeight = Screen.height;
        backupFullScreenMode = Screen.fullScreenMode;
        backupQualityIndex = QualitySettings.GetQualityLevel();

        resolutionDropdown.ClearOptions();

        var resolutionList = new System.Collections.Generic.List<string>();
        int resolutionIndex = 0;

        // Only width and height are copied, so modes that differ only in refresh rate become equal
        // and Distinct merges them; e.g. 1920x1080 at 60 Hz and at 144 Hz give one entry.
        resolutionArray = Screen.resolutions
            .Select(resolution => new Resolution { width = resolution.width, height = resolution.height })
            .Distinct()
            .ToArray();

        // IndexOf gives -1 when the current window size is not among the listed modes.
        resolutionIndex = resolutionArray.ToList().IndexOf(new Resolution { width = Screen.width, height = Screen.height });

        resolutionArray.ToList().ForEach(res =>
        {
            resolutionList.Add(res.width + " x " + res.height);
        });

        resolutionDropdown.AddOptions(resolutionList);
        resolutionDropdown.value = resolutionIndex;
        resolutionDropdown.RefreshShownValue();

        screenModeDropdown.value = (int)Screen.fullScreenMode;
        qualityDropdown.value = QualitySettings.GetQualityLevel();
    }
}
