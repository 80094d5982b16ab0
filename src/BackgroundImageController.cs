/*
 * Cycles an Image through a list of sprites. A coroutine started in OnEnable fades the tint from
 * black to white over half a second, holds for timeForEachBackground seconds, fades back to black
 * and swaps in the next sprite while it is dark. The index wraps by modulo, so three sprites go 0,
 * 1, 2, 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundImageController : MonoBehaviour
{
    [SerializeField]
    private List<Sprite> backgrounds;
    [SerializeField]
    private float timeForEachBackground;

    private Image imageComponent;
    private int backgroundIndex;

    void OnEnable()
    {
        imageComponent = GetComponent<Image>();

        StartCoroutine(BackgroundAction());
    }

    private IEnumerator BackgroundAction()
    {
        float timer = 0;
        while (gameObject.activeInHierarchy)
        {
            //Fade in
            while (timer < 0.5f)
            {
                timer += Time.deltaTime;
                // Doubling the 0 to 0.5 s timer gives the 0 to 1 fraction that Lerp needs.
                float color = Mathf.Lerp(0, 1, timer * 2);
                imageComponent.color = new Color(color, color, color);
                yield return null;
            }

            timer = 0;
            yield return new WaitForSeconds(timeForEachBackground);


            //Fade out
            while (timer < 0.5f)
            {
                timer += Time.deltaTime;
                float color = Mathf.Lerp(1, 0, timer * 2);
                imageComponent.color = new Color(color, color, color);
                yield return null;
            }

            imageComponent.sprite = backgrounds[backgroundIndex];
            timer = 0;
            backgroundIndex = (backgroundIndex + 1) % backgrounds.Count;
        }
    }
}
