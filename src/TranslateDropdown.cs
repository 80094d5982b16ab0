using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Overrider for <c>TMPro.TMP_Dropdown</c> to display the dropdown list properly,
/// according to the recommended setup.
/// </summary>
public class TMPDropDownItemChecker : TMP_Dropdown
{
    /// <summary>
    /// Checker that verifies whether the item that instantiated this item list
    /// is a template or not, in which case the item list won't need adjustments.
    /// </summary>
    /// <param name="gameObject">The gameObject to be checked for.</param>
    /// <returns> True if it is a non template dropdown item.</returns>
    public static bool Check(GameObject gameObject)
    {
        return gameObject.GetComponent<TMP_Dropdown.DropdownItem>() != null;
    }
}

[RequireComponent(typeof(TMP_Dropdown))]
/// <summary>
/// Script to translate dropdown boxes with language helper.
/// </summary>
public class TranslateDropdown : MonoBehaviour
{
    /// <summary>
    /// Raw option texts from Start, indexed like the dropdown options. The ## prefix is kept, so
    /// each retranslation starts from the key.
    /// </summary>
    private List<string> originalTexts = new List<string>();

    // Called when destroying this object.
    private void OnDestroy()
    {
        // The handler is added only when a ## option exists. Removing a handler that was never
        // added leaves the event unchanged.
        PersistenceManager.Instance.OnLanguageChanged -= UpdateLanguageText;
    }

    /// <summary>
    /// Saves text content of dropdown and translates if necessary.
    /// </summary>
    private void Start()
    {
        //flag to check if there is need to register handler
        bool anyTextTranslated = false;

        // Save text content of dropdown elements
        foreach (TMP_Dropdown.OptionData optionData in this.GetComponent<TMP_Dropdown>().options)
        {
            originalTexts.Add(optionData.text);

            //if this is a translatable text
            if(optionData.text.StartsWith("##")) {
                //then mark flag as true
                anyTextTranslated = true;
            }
        }

        //register a handler in the persistence manager only if
        //at least one translatable text has been discovered. 
        if(anyTextTranslated){
            PersistenceManager.Instance.OnLanguageChanged += UpdateLanguageText;

            //Call initial revision of content
            UpdateLanguageText();
        //otherwise destroy this class.
        } else  {
            // With nothing to translate, the component removes itself, so it never listens for
            // language changes.
            Destroy(this);
        }
    }

    /// <summary>
    /// Translates all text with ## as prefix.
    /// </summary>
    private void UpdateLanguageText()
    {
        for (int i = 0; i < originalTexts.Count; i++)
        {
            // Relies on the options list keeping the count and order it had at Start.
            if (originalTexts[i].StartsWith("##"))
            {
                // Substring(2) strips the marker, so "##Start" is looked up as "Start".
                this.GetComponent<TMP_Dropdown>().options[i].text = LanguageHelper.GetText(originalTexts[i].Substring(2));
            }
        }
        this.GetComponent<TMP_Dropdown>().RefreshShownValue();
    }
}
