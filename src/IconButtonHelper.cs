using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

/// <summary>
/// Toggles an object to display if the menu button is selected
/// </summary>
public class IconButtonHelper : MonoBehaviour
{
    [SerializeField]
    private GameObject objectToToggle;
    private Button button;

    /// <summary>
	/// resets the color of the button
	/// </summary>
	public void RemoveHoverEffect()
    {
        // The reset runs one frame later so it acts after the click has been handled; toggling the
        // object off and on clears the button's highlight state.
        StartCoroutine(WaitForReset());
    }

    private void OnEnable()
    {
        // Starts hidden each time the helper is enabled; Update decides visibility from the next
        // frame on.
        objectToToggle.SetActive(false);
        button = GetComponent<Button>();
    }

    private void Update()
    {
        EventSystem eventSystem = EventSystem.current;
        GameObject selectedObject = eventSystem ? eventSystem.GetComponent<CustomInputModule>().GetCurrentFocusedGameObject() : null;
        IconButtonHelper selectedIconButtonHelper = selectedObject ? selectedObject.GetComponentInParent<IconButtonHelper>() : null;

        if (selectedIconButtonHelper)
        {
            // When any icon button is focused, only the one whose button is the event system's
            // selection shows its object.
            objectToToggle.SetActive(eventSystem.currentSelectedGameObject == button.gameObject);
        }
        else if (selectedIconButtonHelper == this)
        {
            objectToToggle.SetActive(true);
        }
        else
        {
            objectToToggle.SetActive(false);
        }
    }

    /// <summary>
	/// resets the colors of the top buttons, otherwise the are difficult to navigate with controller
	/// </summary>
    private IEnumerator WaitForReset()
    {
        yield return null;
        button.gameObject.SetActive(false);
        button.gameObject.SetActive(true);
    }
}
