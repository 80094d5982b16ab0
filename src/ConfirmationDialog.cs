/*
 * Stores which dialog button was pressed in Result for other code to read. Start wires the first
 * child Button to No and, when one exists, the second to Yes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationDialog : MonoBehaviour
{
    public PopupResult Result { get; set; }

    public void OnYesBtnPressed()
    {
        Result = PopupResult.YES;
    }

    public void OnNoBtnPressed()
    {
        Result = PopupResult.NO;
    }

    private void Start()
    {
        // Hierarchy order decides the roles, so the No button must come before Yes.
        this.transform.GetComponentsInChildren<Button>()[0].onClick.AddListener(OnNoBtnPressed);
        if (this.transform.GetComponentsInChildren<Button>().Length > 1)
        {
            this.transform.GetComponentsInChildren<Button>()[1].onClick.AddListener(OnYesBtnPressed);
        }
    }
}
