using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using TMPro;

/// <summary>
/// Used instead of <c>UnityEngine.SceneManagement.SceneManager</c> to load the main menu at startup of each playmode.
/// This way, the main menu will load correctly independent of where the play button is pressed.
/// </summary>
public class StartMainMenu : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Loads by name in single mode, replacing the current scene, so a scene named MainMenu
        // must be in the build.
        SceneManager.LoadScene("MainMenu");
    }
}
