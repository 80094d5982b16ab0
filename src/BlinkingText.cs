/*
 * Makes a TextMeshPro text blink by switching its alpha between 0 and 1 every 0.7 seconds while
 * the object is enabled. When it is disabled, the blinking stops and the text is left invisible.
 */
using UnityEngine;
using System.Collections;

using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class BlinkingText : MonoBehaviour
{
    TextMeshProUGUI text;
    void Awake()
    {
        text = GetComponent<TextMeshProUGUI>();
    }

    void OnEnable()
    {
        StopCoroutine(Blink());
        StartCoroutine(Blink());
    }

    void OnDisable()
    {
        StopAllCoroutines();
        // Leaving the alpha at 0 means the next enable starts from hidden, and the first step of
        // the loop shows the text.
        text.color = new Color(text.color.r, text.color.g, text.color.b, 0);
    }

    IEnumerator Blink()
    {
        while (true)
        {
            // An exact comparison is enough here because this class only ever sets the alpha to 0
            // or 1.
            if (text.color.a == 0f)
            {
                text.color = new Color(text.color.r, text.color.g, text.color.b, 1);
                yield return new WaitForSeconds(0.7f);
            }
            else
            {
                text.color = new Color(text.color.r, text.color.g, text.color.b, 0);
                yield return new WaitForSeconds(0.7f);
            }

        }
    }
}
