/*
 * Builds the about and credits screen prefabs from the shared Build helpers. Each screen is a root
 * from Screen with a back arrow and localized text, and the about buttons call AboutMenu methods
 * by name.
 */
using UnityEngine;
using static Host.Build;

namespace Host
{
    /// <summary>The about screen (website, feedback mail) and the credits.</summary>
    public static partial class Views
    {
        public static GameObject AboutView() => Prefab(() =>
        {
            var (root, menu) = Screen<AboutMenu>("AboutView", "##aboutMenu_Title");
            BackArrow(root.transform);
            Text(root.transform, "##aboutMenu_Text");
            Button(root.transform, "##aboutMenu_Website", menu, "GoToWebsite");
            Button(root.transform, "##aboutMenu_Feedback", menu, "SendFeedbackMail");
            // The CreditsView value is passed to ChangeMenu as an int argument, which is how this
            // screen opens the credits prefab built below.
            Button(root.transform, "##aboutMenu_Credits", menu, "ChangeMenu", (int)MenuType.CreditsView);
            return root;
        });

        public static GameObject CreditsView() => Prefab(() =>
        {
            var (root, _) = Screen<Menu>("CreditsView", "##creditsMenu_Title");
            BackArrow(root.transform);
            Text(root.transform, "##creditsMenu_Text");
            return root;
        });
    }
}
