/*
 * Holds an audio settings screen whose three sliders write straight into a shared GameSettings
 * object, with a copy taken in Start kept as the undo point. ResetToBackup copies the three
 * volumes back from that copy and SaveAndQuit keeps the edits. Both then destroy the copy, save
 * global settings and call the base back navigation.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class AudioSettingsMenu : Menu
{
    [SerializeField]
    private AudioMixer audioMixer;

    [SerializeField]
    private GameSettings settings;
    private GameSettings backupSettings;

    [SerializeField]
    private Slider pdSlider;

    [SerializeField]
    private Slider sfxSlider;

    [SerializeField]
    private Slider musicSlider;

    public void SetSFXVolume(float volume)
    {
        settings.SFXVolume = volume;
    }

    public void SetPDVolume(float volume)
    {
        settings.PDVolume = volume;
    }

    public void SetMusicVolume(float volume)
    {
        settings.MusicVolume = volume;
    }

    public void ResetToDefault()
    {
        var canvas = CreateBaseCanvas();
        CreateTwoOptionsPopup(canvas, LanguageHelper.GetText("audioResetPopup_Title"), "");

        ShowConfirmationDialog(canvas, () =>
        {
            InternalResetToDefault();
        },
        () => { });
    }

    public void ResetToBackup()
    {
        settings.MusicVolume = backupSettings.MusicVolume;
        settings.PDVolume = backupSettings.PDVolume;
        settings.SFXVolume = backupSettings.SFXVolume;

        Destroy(backupSettings);
        PersistenceManager.Instance.SaveGlobalSettings();
        base.BackToPreviousMenu();
    }

    /// <summary>
    /// Empty, so the usual back action does nothing here; only ResetToBackup and SaveAndQuit leave,
    /// through the base version.
    /// </summary>
    public override void BackToPreviousMenu()
    {
    }

    public void SaveAndQuit()
    {
        Destroy(backupSettings);
        PersistenceManager.Instance.SaveGlobalSettings();
        base.BackToPreviousMenu();
    }

    private void InternalResetToDefault()
    {
        SetPDVolume(0.9f);
        SetSFXVolume(0.9f);
        SetMusicVolume(0.9f);
        Destroy(backupSettings);
        // Rerunning Start moves the sliders to 0.9 and takes a fresh copy, so a later
        // ResetToBackup restores the defaults rather than the values held when the menu opened.
        Start();
    }

    private void Start()
    {
        ResetVisuals();
        backupSettings = Instantiate(settings);
    }

    private void ResetVisuals()
    {
        sfxSlider.value = settings.SFXVolume;
        pdSlider.value = settings.PDVolume;
        musicSlider.value = settings.MusicVolume;
    }
}
