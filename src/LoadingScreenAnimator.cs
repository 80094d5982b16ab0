/*
 * Spins a UI element around its z axis in fixed steps timed with unscaled time, so it keeps
 * turning while the time scale is 0. On destroy it restores its starting position and rotation.
 */
using UnityEngine;

public class LoadingScreenAnimator : MonoBehaviour
{
    RectTransform rectTransform;
    Vector3 startPosition;
    Quaternion startRotation;
    float randomOffset;
    float delay = diff;
    const float diff = 1f / 60f;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        startPosition = rectTransform.position;
        startRotation = rectTransform.rotation;
        // Each step is a random 2.5 to 11.5 degrees in one direction or the other, so it is never
        // close to zero.
        if (Random.Range(0, 2) == 0)
        {
            randomOffset = Random.Range(-11.5f, -2.5f);
        }
        else
        {
            randomOffset = Random.Range(2.5f, 11.5f);
        }
    }

    void Update()
    {
        if (delay > 0)
        {
            delay -= Time.unscaledDeltaTime;
        }
        else
        {
            delay = diff;
            // One step each time the delay has run out, so at most about 60 steps per second of
            // real time.
            rectTransform.Rotate(new Vector3(0, 0, randomOffset));
        }
    }

    private void OnDestroy()
    {
        rectTransform.transform.SetPositionAndRotation(startPosition, startRotation);
    }
}
