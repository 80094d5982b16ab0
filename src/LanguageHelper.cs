/*
 * Loads a localized XML string table from StreamingAssets into one static document and looks up
 * entries by element id, filling numbered placeholders. GetXmlLanguageDocument must run before
 * GetText, and again after the language changes.
 */
using System;
using System.Xml;
using UnityEngine;

public static class LanguageHelper
{
    private static XmlDocument languageXml = new XmlDocument();
    public static void GetXmlLanguageDocument()
    {
        // English is the default, so any language other than German loads the English file.
        string fileToLoad = "english.xml";
        if(PersistenceManager.Instance.CurrentLanguage == Language.German)
        {
            fileToLoad = "german.xml";
        }
        string path = System.IO.Path.Combine(Application.streamingAssetsPath, fileToLoad);
        languageXml.Load(path);
    }

    public static string GetText(string key)
    {
        // GetElementById only matches attributes typed as ID, usually declared by a DTD in the XML
        // file.
        XmlElement xmlElement = languageXml.GetElementById(key);
        if(xmlElement != null)
        {
            // Dirty way to resolve new lines characters etc.
            return xmlElement.InnerXml.Replace("\\n", "\n")
                .Replace("\\u003C", "<")
                .Replace("\\u003E", ">");
        }
        else
        {
            throw new Exception(String.Format("For language '{0}' the key '{1}' does not exits!",
                            PersistenceManager.Instance.CurrentLanguage,
                            key));
        }
    }

    public static string GetText(string key, params string[] replaces)
    {
        string text = GetText(key);
        for (int i = 0; i < replaces.Length; i++) 
        {
            // Example: "{0} of {1}" with "3" and "5" becomes "3 of 5".
            text = text.Replace("{" + i + "}", replaces[i]);
        }
        return text;
    }
}
