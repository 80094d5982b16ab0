/*
 * Main menu page that quits the application, opens the high score view and plays the main menu
 * music for as long as it exists. On enable it reads GameManager.MenuToOpenInMainMenu, for example
 * the campaign view set when a campaign level is quit, and goes straight to that menu.
 */
using UnityEngine;

public class MainMenu : Menu
{
    public void QuitGame()
    {
        Application.Quit();
    }

    public void StartHighScoreMenu()
    {
        ChangeMenu(MenuType.HighscoreView).GetComponent<HighScoreMenu>().ShowHighScores();
    }

    protected override void OnEnable()
    {
        // initial setup
        transform.parent.GetComponentInChildren<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Textures/WhiteSlash");

        if (GameManager.Instance.MenuToOpenInMainMenu != MenuType.MainView)
        {
            MenuType toOpen = GameManager.Instance.MenuToOpenInMainMenu;
            // Reset before ChangeMenu so that enabling this menu again later does not reopen the
            // same view.
            GameManager.Instance.MenuToOpenInMainMenu = MenuType.MainView;
            ChangeMenu(toOpen);
        }
    }

    private void Awake()
    {
        // To get endless loop for main menu song
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlaySound("mainMenuMusic");
        }
    }

    private void OnDestroy()
    {
        // Stops the main menu song when the menu goes
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.StopSound("mainMenuMusic");
        }
    }
}
