/*
 * Drives the About menu with text commands and reads the OpenURL lines that the commands print,
 * checking the website link, a feedback mailto whose subject carries the version and whose body
 * lists OS, CPU and RAM, and the credits text; after the language is switched, the same link opens
 * a page without the language folder.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AboutMenuTests
    {
        [Fact]
        public void WebsiteFollowsTheLanguageAndFeedbackOpensMailWithVersionAndSystemInfo()
        {
            using TestGame game = TestGame.FirstStart();
            Assert.Contains("OpenURL: http://project-site.example/en/home.html", game.Run("click About", "click Visit website"));
            string mail = game.Run("click Send feedback");
            Assert.Contains("OpenURL: mailto:feedback@project-site.example?subject=Feedback (version 1.3.0)&body=Hello,%0A%0Amy feedback:", mail);
            Assert.Contains("%0AOS: ", mail);
            Assert.Contains($"%0ACPU: {SystemInfo.processorType}%0A", mail);
            Assert.Contains($"%0ARAM: {SystemInfo.systemMemorySize} MB", mail);
            Assert.Contains("Made by the project team.", game.Run("click Credits", "screen"));

            // Backs out twice to the main menu, selects entry 1 of the language list and saves, so
            // the later clicks must use the translated labels.
            game.Run("click <", "click <", "click Settings", "click Language", "choose Language 1", "click Speichern", "click <", "click Über");
            Assert.Contains("OpenURL: http://project-site.example/index.html", game.Run("click Webseite besuchen"));
        }
    }
}
