/*
 * Sizes and tints a slider handle each frame from the game manager's tolerance. Start caches the
 * handle area, its first child as the handle, and this object's rect. It then starts a coroutine
 * that hides the Images under this object until the game reaches the Select state. Update greys
 * the handle outside Select and stretches it along the configured axis.
 */
using UnityEngine;
using UnityEngine.UI;

public class HandleSizer : MonoBehaviour {
    public enum Axis { X, Y }

    [SerializeField]
    private float padding;
    [SerializeField]
    private GameObject handleArea;

    [SerializeField]
    private Color colorful;
    [SerializeField]
    private Color colorless;

    private RectTransform handleAreaTransform;
    private RectTransform handleTransform;
    private RectTransform sliderTransform;

    private PinataGameManager pinataManager;
    [SerializeField]
    private Axis axis = Axis.X;

    /// <summary>
    /// The percentage value of the slider
    /// </summary>
    public float Percentage { get; set; }

    /// <summary>
    /// Initialisation of variables of this class.
    /// </summary>
    private void Start() {
        handleAreaTransform = handleArea.GetComponent<RectTransform>();
        handleTransform = handleArea.transform.GetChild(0).GetComponent<RectTransform>();
        sliderTransform = GetComponent<RectTransform>();
        pinataManager = PinataGameManager.Instance;
        StartCoroutine(WaitForEndOfIntroAndEnableUI());
    }

    /// <summary>
    /// GetComponentsInChildren only finds Images on active objects here, so Images under objects
    /// inactive at that moment are left as they are. Once Select is reached, one more frame passes
    /// before the Images are shown.
    /// </summary>
    private System.Collections.IEnumerator WaitForEndOfIntroAndEnableUI() {
        foreach (Image image in this.transform.GetComponentsInChildren<Image>()) {
            image.enabled = false;
        }
        while (pinataManager.GameState != PinataGameManager.PinataGameState.Select) {
            yield return null;
        }
        yield return null;
        foreach (Image image in this.transform.GetComponentsInChildren<Image>()) {
            image.enabled = true;
        }
    }

    /// <summary>
    /// Dynamically adapt color and size of the handle depending on game state and tolerance.
    /// </summary>
    private void Update() {
        handleTransform.gameObject.GetComponent<Image>().color = pinataManager.GameState != PinataGameManager.PinataGameState.Select ? colorless : colorful;
        // Tolerance is capped at 2, so the handle is at most twice the slider's length minus
        // padding. Example: width 400, tolerance 0.25 and padding 10 give a handle width of 400 *
        // 0.25 - 10 = 90.
        Percentage = Mathf.Min(pinataManager.Tolerance, 2);

        if (axis == Axis.X) {
            float sliderWidth = sliderTransform.rect.width * Percentage;
            handleTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sliderWidth - padding);

        } else if (axis == Axis.Y) {
            float sliderHeight = sliderTransform.rect.height * Percentage;
            handleTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sliderHeight - padding);
        }

    }
}
