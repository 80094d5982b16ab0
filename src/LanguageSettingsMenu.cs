/*
 * Applies the language picked in the dropdown at once, and on save routes first-time users to the
 * right main-menu screen before leaving.
 */
using System.Linq;
using TMPro;
using UnityEngine;

public class LanguageSettingsMenu : Menu
{
    [SerializeField]
    private TMP_Dropdown languageDropdown;

    [SerializeField]
    private GameSettings gameSettings;

    public void ChangeLanguage(int value)
    {
        // The dropdown index is cast to Language, so option order must follow the enum values.
        PersistenceManager.Instance.CurrentLanguage = (Language)value;
    }

    public void OnSave()
    {
        PersistenceManager persistenceManager = PersistenceManager.Instance;

        // Order matters: the permissions prompt comes first, and only after it has been shown is a
        // missing profile created or the first existing one picked.
        if (!gameSettings.HasAskedForPermissions)// save, but open permission menu
        {
            GameManager.Instance.MenuToOpenInMainMenu = MenuType.PermissionsSettingsView;
        }
        else if (persistenceManager.CurrentProfile == null)// no profile selected and not first entry
        {
            if (!persistenceManager.Profiles.Any())// there are no profiles
            {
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

    /// <summary>
    /// The generic back action is disabled, so only OnSave closes this menu.
    /// </summary>
    public override void BackToPreviousMenu()
    {
    }

    private void Start()
    {
        languageDropdown.value = (int)PersistenceManager.Instance.CurrentLanguage;
    }
}
