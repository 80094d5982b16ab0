/*
 * Hides a TextMeshPro text at start. On StartFadeOut it shows the text fully opaque and lowers its
 * alpha linearly to zero over maxTimeOnDisplay seconds, leaving the RGB values unchanged.
 */
using UnityEngine;
using TMPro;

#pragma warning disable 649
public class FadeOutText : MonoBehaviour
#pragma warning restore 649
{
    [SerializeField]
    private float maxTimeOnDisplay = 3f;

    float timeAlreadyOnDisplay = 0;

    private TextMeshProUGUI textMeshProUgui;

    private bool startFadeOut = false;

    /// <summary>
    /// Calling this during a fade restarts it from full opacity.
    /// </summary>
    public void StartFadeOut()
    {

        textMeshProUgui.color = new Color(textMeshProUgui.color.r, textMeshProUgui.color.g, textMeshProUgui.color.b, 1);
        timeAlreadyOnDisplay = 0;
        startFadeOut = true;
    }
    void Start()
    {
        textMeshProUgui = GetComponent<TextMeshProUGUI>();
        textMeshProUgui.color = new Color(textMeshProUgui.color.r, textMeshProUgui.color.g, textMeshProUgui.color.b, 0);

    }

    // Update is called once per frame
    void Update()
    {
        if (startFadeOut)
        {
            if (timeAlreadyOnDisplay < maxTimeOnDisplay)
            {
                // Unscaled time keeps the fade running while Time.timeScale is 0. With 3 seconds,
                // alpha is 0.5 after 1.5 seconds.
                timeAlreadyOnDisplay += Time.unscaledDeltaTime;

                float relativeTimeAlreadyOnDisplay = timeAlreadyOnDisplay / maxTimeOnDisplay;
                textMeshProUgui.color = new Color(textMeshProUgui.color.r, textMeshProUgui.color.g,
                    textMeshProUgui.color.b, 1 - relativeTimeAlreadyOnDisplay);
            }
            else
            {
                startFadeOut = false;

            }
        }
    }
}
