/*
 * Moves the camera's local z to a destination, shaped by turnCameraCurve. Only one zoom runs at a
 * time; calls made during one are ignored.
 */
using System.Collections;
using UnityEngine;

public class ZoomCamera2D : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Multiplier at which the turnCameraCurve is evaluated.")]
    private float zoomCameraSpeed = 1;

    [SerializeField]
    private Transform theCamera;

    private Coroutine zoomCoroutine = null;
    public bool IsDoingAnimation
    {
        get
        {
            return zoomCoroutine != null;
        }
    }

    [Header("Turn Animation")]
    [SerializeField]
    [Tooltip("Animation curve for moving the camera to a different rotation")]
    private AnimationCurve turnCameraCurve;

    public void ZoomCamera(float destinationValue)
    {
        if (zoomCoroutine == null)
        {
            zoomCoroutine = StartCoroutine(Zoom(destinationValue));
        }
    }

    IEnumerator Zoom(float destinationValue)
    {
        var startZoom = theCamera.transform.localPosition.z;
        // The base duration is 0.5 seconds; zoomCameraSpeed 2 halves it to 0.25 seconds of playing
        // time.
        float timeNeeded = 0.5f;
        float timeElapsed = 0;

        while (timeElapsed < timeNeeded)
        {
            // While the game is not playing, the zoom pauses without advancing time.
            if (!IngameMenuManager.Instance.IsGamePlaying())
            {
                yield return null;
                continue;
            }

            timeElapsed += Time.deltaTime * zoomCameraSpeed;
            float calT = turnCameraCurve.Evaluate(timeElapsed / timeNeeded);
            // Local x and y are set to 0 on every step.
            theCamera.transform.localPosition = new Vector3(0, 0, Mathf.Lerp(startZoom, destinationValue, calT));

            yield return null;
        }

        // Clearing the handle makes IsDoingAnimation false and lets the next ZoomCamera call
        // start.
        zoomCoroutine = null;
    }
}
