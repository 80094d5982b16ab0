/*
 * Opens the project website for the current language, and starts a feedback email whose subject
 * carries the app version and whose body carries this machine's OS, CPU, GPU and RAM.
 */
using UnityEngine;

public class AboutMenu : Menu
{
    public void GoToWebsite()
    {
        Language language = PersistenceManager.Instance.CurrentLanguage;
        // Only English and German have a page, so any other language opens nothing.
        if (language == Language.English)
            Application.OpenURL("http://project-site.example/en/home.html");
        else if (language == Language.German)
            Application.OpenURL("http://project-site.example/index.html");
    }

    public void SendFeedbackMail()
    {
        string mailString = LanguageHelper.GetText("aboutMenu_FeedbackMailTo");
        string subjectString = LanguageHelper.GetText("aboutMenu_FeedbackMailSubject", Application.version);
        string systemString = "OS: " + SystemInfo.operatingSystem + "\n" + "CPU: " + SystemInfo.processorType + "\nGPU: " + SystemInfo.graphicsDeviceName + "\n" + $"RAM: {SystemInfo.systemMemorySize} MB";
        string bodyString = LanguageHelper.GetText("aboutMenu_FeedbackMailBody", systemString);
        // A mailto body cannot hold raw line breaks, so each newline becomes the encoded %0A.
        // Other characters are passed through as they are.
        bodyString = bodyString.Replace("\n", "%0A");
        Application.OpenURL($"mailto:{mailString}?subject={subjectString}&body={bodyString}");
    }
}
