/*
 * Popup that closes on its button, on CampaignMenu's back navigation, or on a click or scroll
 * outside its rect. Closing records level 0 as completed, runs OnClosePopup and returns selection
 * to the node it was spawned under. Start moves it under MainMenuManager and subscribes to the
 * back event, and OnDestroy unsubscribes.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class TutorialPopup : MonoBehaviour
{
    public Action OnClosePopup { get; set; } = () => { };

    [SerializeField]
    private GameObject firstSelectedButton;

    private Transform associatedNode;

    public void ClosePopup()
    {
        PersistenceManager.Instance.AddCompletedLevel(0);
        OnClosePopup();
        EventSystem.current.SetSelectedGameObject(associatedNode.gameObject);
        Destroy(gameObject);
    }

    public void Awake()
    {
        // Captured in Awake, before Start moves the popup to another parent.
        associatedNode = transform.parent;
    }

    public void Start()
    {
        EventSystem.current.SetSelectedGameObject(firstSelectedButton);
        transform.SetParent(MainMenuManager.Instance.transform);
        CampaignMenu.OnBackToPreviousMenu += ClosePopup;
    }

    private void OnDestroy()
    {
        CampaignMenu.OnBackToPreviousMenu -= ClosePopup;
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0) || Input.mouseScrollDelta != Vector2.zero)
        {
            Vector2 localMousePosition = transform.InverseTransformPoint(Input.mousePosition);

            if(! GetComponent<RectTransform>().rect.Contains(localMousePosition))
            {
                ClosePopup();
            }
        }
    }
}
