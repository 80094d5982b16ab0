/*
 * Renames an existing profile. EditProfile records which profile to rename, OnEndEdit checks the
 * trimmed new name, and ConfirmEdit applies the name through the persistence manager and goes
 * back.
 */
using TMPro;
using UnityEngine;

public class EditProfileMenu : Menu
{
    [SerializeField]
    private TMP_InputField inputField;
    [SerializeField]
    private TextMeshProUGUI warning;

    /// <summary>
    /// EditProfile sets this, and it has to be set before OnEndEdit; if it is not, the same-name
    /// check compares against null and never matches.
    /// </summary>
    private string profileToEdit;
    private PersistenceManager persistence;
    private bool isValidName;

    public void EditProfile(string profile)
    {
        profileToEdit = profile;
    }

    public void ConfirmEdit()
    {
        if (isValidName)
        {
            string newName = inputField.text.Trim();
            persistence.EditProfileName(profileToEdit, newName);
            BackToPreviousMenu();
        }
    }

    public void OnEndEdit()
    {
        string newName = inputField.text.Trim();
        if (string.IsNullOrWhiteSpace(newName))
        {
            warning.text = LanguageHelper.GetText("profile_NameEmpty");
            warning.color = Color.red;
            isValidName = false;
        }
        else if (newName.Equals(profileToEdit))
        {
            warning.text = LanguageHelper.GetText("profile_SameName");
            warning.color = Color.red;
            isValidName = false;
        }
        else if (persistence.IsValidName(newName) == false)
        {
            warning.text = LanguageHelper.GetText("profile_NameTaken");
            warning.color = Color.red;
            isValidName = false;
        }
        else
        {
            warning.color = new Color(0, 0, 0, 0);
            isValidName = true;
        }
    }

    private void Start()
    {
        // This is looked up in Start rather than Awake, so persistence stays null until the menu's
        // first frame.
        persistence = PersistenceManager.Instance;
    }

}
