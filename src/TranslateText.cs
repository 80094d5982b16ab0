using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
/// <summary>
/// Script to translate text of Unity UI text fields.
/// </summary>
public class TranslateText : MonoBehaviour
{
    private string originalText = "";

    private void OnDestroy()
    {
        // Guards against the manager instance being null when this object is destroyed.
        if (PersistenceManager.Instance != null)
        {
            PersistenceManager.Instance.OnLanguageChanged -= UpdateLanguageText;
        }
    }

    /// <summary>
    /// Saves original text and translates it.
    /// </summary>
    void Start()
    {
        // Text as set in the editor; a ## prefix marks it as a translation key.
        originalText = GetComponent<TextMeshProUGUI>().text;

        //if the text is not a translatable one
        if(!originalText.StartsWith("##")) {
            //then destroy this script, since it doesn't need updating
            //the translation on every language change!
            Destroy(this);
            return;
        }

        // Keep only the key, so "##Title" becomes "Title" and every update looks up the same key.
        originalText = originalText.Substring(2);
        PersistenceManager.Instance.OnLanguageChanged += UpdateLanguageText;

        // Call first translation
        UpdateLanguageText();
    }

    /// <summary>
    /// Called when language is changed. Assigns new text from language helper.
    /// </summary>
    private void UpdateLanguageText()
    {
        this.GetComponent<TextMeshProUGUI>().text = LanguageHelper.GetText(originalText);
    }
}
