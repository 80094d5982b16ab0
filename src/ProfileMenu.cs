/*
 * Drives a profile management screen. Each action reads the profile currently selected in the
 * ProfileSlider and either opens another menu, passing that profile's name to the component of the
 * menu ChangeMenu returns, or asks for confirmation before deleting it. Going back is refused
 * while persistence has no current profile.
 */
using UnityEngine;

public class ProfileMenu : Menu
{
    [SerializeField]
    private ProfileSlider slider;

    private PersistenceManager persistence;

    public override void BackToPreviousMenu()
    {
        if (CheckForCurrentProfile())
        {
            base.BackToPreviousMenu();
        }
    }

    public void ShowProfile()
    {
        ChangeMenu(MenuType.ShowProfileScoresView).GetComponent<ShowProfileScoresMenu>().ShowProfile(slider.SelectedProfile.ProfileName);
    }

    public void EditProfile()
    {
        ChangeMenu(MenuType.EditProfileView).GetComponent<EditProfileMenu>().EditProfile(slider.SelectedProfile.ProfileName);
    }

    public void ShowAchievements()
    {
        ChangeMenu(MenuType.AchievementsView).GetComponent<ShowAchievementsMenu>().ShowAchievementsForProfile(slider.SelectedProfile.ProfileName);
    }

    public void DeleteProfile()
    {
        var canvas = CreateBaseCanvas();
        CreateTwoOptionsPopup(canvas, LanguageHelper.GetText("deleteProfilePopup_Title", slider.SelectedProfile.ProfileName), LanguageHelper.GetText("deleteProfilePopup_Subtitle"));

        // The selected profile is read when the user confirms, not when the popup opens;
        // UpdateProfiles then rebuilds the slider panels from the remaining profiles.
        ShowConfirmationDialog(canvas, () =>
        {
            persistence.DeleteProfile(slider.SelectedProfile.ProfileName);
            slider.UpdateProfiles();
        },
        () => { });
    }

    private void Awake()
    {
        persistence = PersistenceManager.Instance;
    }

    private bool CheckForCurrentProfile()
    {
        if (PersistenceManager.Instance.CurrentProfile == null)
        {
            var canvas = CreateBaseCanvas();

            CreateOneOptionPopup(canvas, LanguageHelper.GetText("noProfilePopup_Title"), LanguageHelper.GetText("noProfilePopup_Subtitle"));

            // A single acknowledgement popup whose callbacks both do nothing, so the user stays on
            // this menu.
            ShowConfirmationDialog(canvas, () => { }, () => { });
            return false;
        }
        return true;
    }
}
