using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ProfileSlider : MonoBehaviour
{
    /// <summary>
    /// scale factor of selected panel compared to other panels
    /// </summary>
    [Header("scale factor of selected panel compared to other panels")]
    [SerializeField]
    private float activePanelScale = 1.5f;

    /// <summary>
    /// how much space is between elements one can slide
    /// </summary>
    [Header("how much space is between elements one can slide")]
    [SerializeField]
    private float distanceBetweenElements;

    /// <summary>
    /// Component responsible for Scrolling
    /// </summary>
    [Header("Component responsible for Scrolling")]
    [SerializeField]
    private ScrollRect scrollComponent;

    /// <summary>
    /// element changing horizontal position after slide
    /// </summary>
    [Header("element changing horizontal position after slide")]
    [SerializeField]
    private Transform sliderAnchor;

    /// <summary>
    /// Profile that is currently selected in the menu
    /// </summary>
    public Profile SelectedProfile { get; private set; }

    /// <summary>
    /// elements, that can be selected by sliding
    /// </summary>
    [Header("elements, that can be selected by sliding")]
    [SerializeField]
    private GameObject sliderPanelPrefab;

    /// <summary>
    /// horizontal position to overcome to initialize a slide
    /// </summary>
    [Header("horizontal position to overcome to initialize a slide")]
    [SerializeField]
    private float sliderThreshold;

    /// <summary>
    /// speed of slide animation
    /// </summary>
    [Range(0.01f, 0.4f)]
    [Header("speed of slide animation")]
    [SerializeField]
    private float slideSpeed;

    /// <summary>
    /// all buttons interacting with the profile
    /// </summary>
    [Header("all buttons interacting with the profile")]
    [SerializeField]
    private List<Button> profileButtons;

    /// <summary>
    /// index of the profile currently loaded in persistence
    /// </summary>
    private int currentProfileIndex = 0;

    private PersistenceManager persistence;

    private List<GameObject> profilePanels;

    /// <summary>
    /// displayed profile, initially the current profile of persistence
    /// </summary>
    private int selectedProfileIndex = 0;

    /// <summary>
    /// blocks slide, until animation is finished
    /// </summary>
    private bool canSlide = true;

    private bool previouslyInteractive = true;

    /// <summary>
    /// Fill profile list and initialize slidable panels with correct values
    /// </summary>
    public void UpdateProfiles()
    {
        // Rebuilds the carousel from scratch, so calling this again never leaves duplicate panels
        // behind.
        foreach (var entry in profilePanels)
        {
            Destroy(entry);
        }

        profilePanels.Clear();
        selectedProfileIndex = 0;
        currentProfileIndex = 0;
        var sliderAnchorPosition = sliderAnchor.localPosition;
        // The anchor is centred on the first panel unless the loop finds the current profile; with
        // no profiles it keeps its old position, since the early return skips the write below.
        sliderAnchorPosition.x = 0;

        // With no profiles, SelectedProfile keeps its previous value and Update disables the
        // profile buttons.
        if (persistence.Profiles.Count == 0)
        {
            return;
        }

        GameObject currentPanel = null;

        for (int i = 0; i < persistence.Profiles.Count; i++)
        {
            //fill panels from persistence
            Profile currentProfile = persistence.Profiles.ElementAt(i).Value;
            currentPanel = Instantiate(sliderPanelPrefab, sliderAnchor.transform);
            //place panel at correct position (first element next to middle, second next to new des. middle)
            currentPanel.transform.localPosition = new Vector3(distanceBetweenElements * i, 0, 0);
            currentPanel.GetComponentsInChildren<TextMeshProUGUI>()[0].text = currentProfile.ProfileName;
            currentPanel.GetComponent<Button>().onClick.AddListener(UpdateCurrentProfile);
            profilePanels.Add(currentPanel);

            if (persistence.CurrentProfile == currentProfile)
            {
                // Shifting the anchor left by the same amount centres panel i; for i = 2 and a
                // spacing of 300, the anchor x is -600.
                sliderAnchorPosition.x = -i * distanceBetweenElements;
                currentPanel.transform.localScale *= activePanelScale;
                currentPanel.GetComponent<Button>().enabled = true;
                currentPanel.GetComponentInChildren<Image>().enabled = true;
                selectedProfileIndex = i;
                currentProfileIndex = i;
            }
        }

        if (persistence.CurrentProfile == null) //case where there exists profiles and none is selected, area is not reachable in game as there will always be one selected (errorhandling)
        {
            // With no current profile, panel 0 is enlarged and selected, but its highlight image
            // stays off because nothing is loaded.
            currentPanel = profilePanels[selectedProfileIndex];
            currentPanel.transform.localScale *= activePanelScale;
            currentPanel.GetComponent<Button>().enabled = true;
        }

        sliderAnchor.localPosition = sliderAnchorPosition;
        // Panel order follows the enumeration order of persistence.Profiles, so ElementAt with the
        // same index gives the matching profile.
        SelectedProfile = persistence.Profiles.ElementAt(selectedProfileIndex).Value;
        return;
    }

    /// <summary>
    /// Changes displayed profile and initializes slide animation after player slides too far
    /// </summary>
    /// <param name="directionFactor">positive number slides one profile to the left</param>
    public void SelectSlide(float directionFactor)
    {
        // canSlide is false while SlideAnim is running.
        if (canSlide)
        {
            //move forward or backwards
            if (directionFactor == 0)
            {
                return;
            }
            else if (directionFactor > 0)
            {
                // A positive direction moves toward index 0 and stops at the first panel, so there
                // is no wrap-around.
                if (selectedProfileIndex > 0)
                {
                    Slide(1);
                    ChangeSelectedProfilePanel(selectedProfileIndex - 1);
                }
            }
            else
            {
                // Stops at the last profile instead of wrapping.
                if (selectedProfileIndex + 1 < persistence.Profiles.Count)
                {
                    Slide(-1);
                    ChangeSelectedProfilePanel(selectedProfileIndex + 1);
                }
            }
        }
    }

    private void Awake()
    {
        persistence = PersistenceManager.Instance;
        profilePanels = new List<GameObject>();
    }

    private void ChangeSelectedProfilePanel(int panelToBeFocusedIndex)
    {
        var panelToBeFocused = profilePanels[panelToBeFocusedIndex];

        // Scaling is multiplicative, so the enlarge here and the shrink below must stay paired, or
        // panel sizes drift after repeated slides.
        panelToBeFocused.transform.localScale *= activePanelScale;
        panelToBeFocused.GetComponent<Button>().enabled = true;

        var panelToBeDownScaled = profilePanels[selectedProfileIndex];
        var panelToBeDownScaledButton = panelToBeDownScaled.GetComponent<Button>();

        // Only the selected panel keeps an enabled Button, so a click always loads the centred
        // profile.
        panelToBeDownScaledButton.transform.localScale *= 1 / activePanelScale;
        panelToBeDownScaledButton.enabled = false;

        selectedProfileIndex = panelToBeFocusedIndex;
        SelectedProfile = persistence.Profiles.ElementAt(panelToBeFocusedIndex).Value;
    }

    private void OnEnable()
    {
        // A slide cut short when the menu was hidden never ran to its end, where sliding is
        // unlocked.
        canSlide = true;
        scrollComponent.enabled = true;
        UpdateProfiles();
    }

    /// <summary>
    /// Initialize slide animation
    /// </summary>
    /// <param name="directionFactor">positive number slides one profile to the left</param>
    private void Slide(float directionFactor)
    {
        canSlide = false;
        Vector3 oldPos = sliderAnchor.localPosition;
        Vector3 newPos = new Vector3(oldPos.x + (distanceBetweenElements * directionFactor), 0, 0);
        // The animation starts from where the drag left the content, keeping the jump back to x =
        // 0 in SlideAnim from showing as a snap.
        oldPos = new Vector3(oldPos.x + (Mathf.Abs(transform.localPosition.x) * directionFactor), oldPos.y, oldPos.z);
        StartCoroutine(SlideAnim(oldPos, newPos));
    }

    /// <summary>
    /// Animation responsible for sliding
    /// </summary>
    /// <param name="oldPos">old profile position</param>
    /// <param name="newPos">new profile position</param>
    /// <returns></returns>
    private IEnumerator SlideAnim(Vector3 oldPos, Vector3 newPos)
    {
        float progress = 0;
        // The scroll rect is off during the animation so a drag cannot fight the lerp; the content
        // is reset to x = 0 so the drag offset does not trigger another slide.
        scrollComponent.enabled = false;
        transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
        // Progress advances by slideSpeed per frame, not by time; slideSpeed = 0.1 takes about 10
        // frames at any frame rate.
        while (progress < 1)
        {
            sliderAnchor.localPosition = Vector3.Lerp(oldPos, newPos, progress);
            progress += slideSpeed;
            yield return null;
        }
        // Ensures the end position is exact, because the loop can stop short of t = 1.
        sliderAnchor.localPosition = newPos;
        scrollComponent.enabled = true;
        canSlide = true;
        // Gives focus back to the newly centred panel so controller input keeps working.
        EventSystem.current.SetSelectedGameObject(profilePanels[selectedProfileIndex]);
    }

    private void Update()
    {
        if (profilePanels.Count > 0)
        {
            if (!previouslyInteractive)
            {
                // previouslyInteractive keeps the buttons from being toggled every frame; they are
                // only switched when the profile count moves between zero and nonzero.
                profileButtons.ForEach(x => x.interactable = true);
                previouslyInteractive = true;
            }

            CheckButtonInputs();

            float sliderPos = transform.localPosition.x;
            // A drag beyond the threshold in either direction counts as one slide; the sign of the
            // offset picks the direction.
            if (Mathf.Abs(sliderPos) > sliderThreshold)
            {
                SelectSlide(sliderPos);
            }
        }
        else if (previouslyInteractive)
        {
            profileButtons.ForEach(x => x.interactable = false);
            previouslyInteractive = false;
        }
    }

    /// <summary>
    /// loads the selected profile into persistence
    /// </summary>
    private void UpdateCurrentProfile()
    {
        var selectedProfilePanelImage = profilePanels[selectedProfileIndex].GetComponentInChildren<Image>();
        selectedProfilePanelImage.enabled = true;

        if (currentProfileIndex != selectedProfileIndex)
        {
            // Turns off the highlight on the previously loaded profile so only one panel shows as
            // current.
            profilePanels[currentProfileIndex].GetComponentInChildren<Image>().enabled = false;
        }

        persistence.CurrentProfile = persistence.Profiles.ElementAt(selectedProfileIndex).Value;
        currentProfileIndex = selectedProfileIndex;
    }

    /// <summary>
    /// provides the possibility of button navigation for profile slider
    /// </summary>
    private void CheckButtonInputs()
    {
        // Controller input is only read while the centred panel has focus, so other focused
        // buttons keep their horizontal navigation.
        if (EventSystem.current.currentSelectedGameObject == profilePanels[selectedProfileIndex])
        {
            // Dead zone of 0.3; the sign is flipped on the next line because a positive value
            // passed to SelectSlide moves left.
            var horizontalInput = hInput.GetAxisRaw("Horizontal") > 0.3f ? 1 : hInput.GetAxisRaw("Horizontal") < -0.3f ? -1 : 0;
            SelectSlide(-horizontalInput);

            if (hInput.GetButtonDown("Submit"))
            {
                UpdateCurrentProfile();
            }
        }
    }
}
