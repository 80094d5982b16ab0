/*
 * Builds the profile screen and, through NameScreen, the edit profile screen. On the profile
 * screen, a ProfileSlider on the scrolled content lays out copies of the panel prefab from an
 * anchor. The edit, delete, scores and achievements buttons call ProfileMenu methods and are also
 * handed to the slider as profileButtons; the add button only changes menu.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>The profile screen with its slider of profile panels, and the rename screen.</summary>
    public static partial class Views
    {
        public static GameObject ProfileView() => Prefab(() =>
        {
            var (root, menu) = Screen<ProfileMenu>("ProfileView", "##profileMenu_Title");
            BackArrow(root.transform);
            GameObject scroll = Ui("Profiles", root.transform);
            GameObject content = Ui("Content", scroll.transform);
            Add<ScrollRect>(scroll, "content", content.transform);
            GameObject anchor = Ui("Anchor", content.transform);
            Button(root.transform, "##profileMenu_Add", menu, "ChangeMenu", (int)MenuType.AddProfileView);
            Button edit = Button(root.transform, "##profileMenu_Edit", menu, "EditProfile");
            Button delete = Button(root.transform, "##profileMenu_Delete", menu, "DeleteProfile");
            Button scores = Button(root.transform, "##profileMenu_Scores", menu, "ShowProfile");
            Button achievements = Button(root.transform, "##profileMenu_Achievements", menu, "ShowAchievements");
            // The slider's tuning: 300 between panels, a threshold of 100 and a slide speed of
            // 0.1, all in the slider's own units.
            Set(menu, "slider", Add<ProfileSlider>(content,
                "distanceBetweenElements", 300f, "scrollComponent", scroll, "sliderAnchor", anchor.transform,
                "sliderPanelPrefab", ProfilePanel(), "sliderThreshold", 100f, "slideSpeed", 0.1f,
                "profileButtons", new object[] { edit, delete, scores, achievements }));
            return root;
        });

        /// <summary>A profile's panel: its Button is off and its first Image is the "current" highlight, off.</summary>
        private static GameObject ProfilePanel() => Prefab(() =>
        {
            GameObject root = Ui("ProfilePanel");
            Image(root.transform, "Highlight", false);
            Button button = Add<Button>(root);
            button.targetGraphic = Image(root.transform, "Frame");
            // The button stays disabled in the prefab, with the Frame image as its target graphic.
            button.enabled = false;
            Text(root.transform, "", "Name");
            return root;
        });

        /// <summary>
        /// Reuses NameScreen with EditProfileMenu; its confirm button calls ConfirmEdit.
        /// </summary>
        public static GameObject EditProfileView() => NameScreen<EditProfileMenu>("EditProfileView", "##editProfileMenu_Title", "##standard_Confirm", "ConfirmEdit");
    }
}
