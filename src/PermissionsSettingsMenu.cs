/*
 * Edits two linked permission toggles and writes them to the shared game settings on save. If
 * permissions have not been asked yet, the screen turns into a one-button first-run prompt, and
 * saving then routes to profile creation or selects a profile.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PermissionsSettingsMenu : Menu
{
    [SerializeField]
    private Toggle isDbSavingAllowedToggle;

    [SerializeField]
    private Toggle isDbSavingAllowedViaWifiOnlyToggle;

    [SerializeField]
    private GameSettings gameSettings;

    public void OnIsDbSavingAllowedToggled()
    {
        // Wi-Fi-only saving requires saving to be allowed, so switching saving off also turns the
        // Wi-Fi option off and locks it.
        if (!isDbSavingAllowedToggle.isOn)
        {
            isDbSavingAllowedViaWifiOnlyToggle.interactable = false;

            if (isDbSavingAllowedViaWifiOnlyToggle.isOn)
            {
                isDbSavingAllowedViaWifiOnlyToggle.isOn = false;
            }
        }
        else
        {
            isDbSavingAllowedViaWifiOnlyToggle.interactable = true;
        }
    }

    public void OnIsDbSavingAllowedViaWifiOnlyToggled()
    {
    }

    public void OnSave()
    {
        gameSettings.IsDbSavingAllowed = isDbSavingAllowedToggle.isOn;
        gameSettings.IsDbSavingAllowedViaWifiOnly = isDbSavingAllowedViaWifiOnlyToggle.isOn;
        
        // Marks the prompt as shown, so the language menu no longer redirects here;
        // SaveGlobalSettings is called only from OnSave in this class.
        gameSettings.HasAskedForPermissions = true;

        PersistenceManager.Instance.SaveGlobalSettings();
        PersistenceManager persistenceManager = PersistenceManager.Instance;

        if (persistenceManager.CurrentProfile == null)// no profile selected - must be first entry
        {
            if (!persistenceManager.Profiles.Any())// there are no profiles
            {
                // no profiles yet, open settings menu with one single option that will directly create a profile
                GameManager.Instance.FirstProfileCreation = true;
                GameManager.Instance.MenuToOpenInMainMenu = MenuType.AddProfileView;
            }
            else// select first profile
            {
                persistenceManager.CurrentProfile = persistenceManager.Profiles.First().Value;
            }
        }

        base.BackToPreviousMenu();
    }

    public override void BackToPreviousMenu()
    {
    }

    public void OnCancel()
    {
        // Puts the toggles back to the stored values, discarding unsaved changes.
        isDbSavingAllowedToggle.isOn = gameSettings.IsDbSavingAllowed;
        isDbSavingAllowedViaWifiOnlyToggle.isOn = gameSettings.IsDbSavingAllowedViaWifiOnly;

        base.BackToPreviousMenu();
    }

    public void OnResetToDefaults()
    {
        GameObject popupCanvas = CreateBaseCanvas();
        CreateTwoOptionsPopup(popupCanvas, LanguageHelper.GetText("permissionResetPopup_Title"), LanguageHelper.GetText("permissionResetPopup_Subtitle"));
        ShowConfirmationDialog(popupCanvas, () =>
        {
            InternalResetToDefaults();
        }, () => { });
    }

    /// <summary>
    /// Changes gameSettings only in memory, including the DSGVO flag; nothing is persisted until
    /// OnSave.
    /// </summary>
    private void InternalResetToDefaults()
    {
        isDbSavingAllowedToggle.isOn = false;
        isDbSavingAllowedViaWifiOnlyToggle.isOn = false;

        gameSettings.IsDbSavingAllowed = false;
        gameSettings.IsDbSavingAllowedViaWifiOnly = false;
        gameSettings.IsDsgvoAccepted = false;
    }

    private void Start()
    {
        isDbSavingAllowedToggle.isOn = gameSettings.IsDbSavingAllowed;
        isDbSavingAllowedViaWifiOnlyToggle.isOn = gameSettings.IsDbSavingAllowedViaWifiOnly;

        if (!gameSettings.HasAskedForPermissions)
        {
            // Relies on the child button order: on first run the first two buttons are removed,
            // and the third is relabelled as the only way out, Save.
            Button[] buttons = GetComponentsInChildren<Button>();
            Destroy(buttons[0].gameObject);
            Destroy(buttons[1].gameObject);

            buttons[2].GetComponentInChildren<TMPro.TextMeshProUGUI>().text = LanguageHelper.GetText("settingsMenu_Save");
        }
    }
}
