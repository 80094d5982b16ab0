/*
 * Checks a new profile name when editing ends and, if it is valid, stores it through the
 * persistence manager and returns to the previous menu. OnEndEdit has to run first, because
 * AddProfile only acts on the flag that OnEndEdit sets.
 */
using TMPro;
using UnityEngine;

public class AddProfileMenu : Menu
{
    [SerializeField]
    private TMP_InputField inputField;
    [SerializeField]
    private TextMeshProUGUI warning;

    private PersistenceManager persistence;
    /// <summary>
    /// Only OnEndEdit sets this, and it stays false until a trimmed, non-empty name passes
    /// persistence.IsValidName.
    /// </summary>
    private bool isValidName;

    public void AddProfile()
    {
        if (isValidName)
        {
            string name = inputField.text.Trim();
            persistence.AddProfile(name);
            GameManager.Instance.FirstProfileCreation = false;
            base.BackToPreviousMenu();
        }
    }

    public void OnEndEdit()
    {
        string name = inputField.text.Trim();
        if (string.IsNullOrWhiteSpace(name))
        {
            warning.text = LanguageHelper.GetText("profile_NameEmpty");
            warning.color = Color.red;
            isValidName = false;
        }
        else if (persistence.IsValidName(name) == false)
        {
            warning.text = LanguageHelper.GetText("profile_NameTaken");
            warning.color = Color.red;
            isValidName = false;
        }
        else
        {
            // A fully transparent color hides the warning while its old text stays in place.
            warning.color = new Color(0, 0, 0, 0);
            isValidName = true;
        }
    }

    public override void BackToPreviousMenu()
    {
        if(GameManager.Instance.FirstProfileCreation == false)
            base.BackToPreviousMenu();
    }

    void Awake()
    {
        // During the first profile creation every back button is destroyed, and the override below
        // refuses to go back, so a profile must be created before leaving this menu.
        if (GameManager.Instance.FirstProfileCreation)
        {
            var backButtons = GetComponentsInChildren<ArrowBackButton>();
            foreach (var button in backButtons)
            {
                Destroy(button.gameObject);
            }
        }
        persistence = PersistenceManager.Instance;
    }
}
