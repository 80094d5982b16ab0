/*
 * Animates a table's camera from a given transform to its parent's pose and switches the camera
 * object on or off. MoveFromTransform starts the move and snaps to the start pose; Update then
 * advances elapsed seconds along moveFromCurve until the curve reaches 1, with -1 meaning idle.
 */
using UnityEngine;

/// <summary>
/// Holds individual info for a set camera placement.
/// </summary>
public class TableCamera : MonoBehaviour
{
    [SerializeField, Tooltip("An attached camera component.")]
    private Camera cam = default;

    [SerializeField,Tooltip("Defines how the camera will move. X is time in seconds, Y is progress from 0 to 1.")]
    private AnimationCurve moveFromCurve;

    private float elapsedTimeMoving = -1f;
    private Transform moveFromTransform;

    public void MoveFromTransform(Transform fromTransform)
    {
        this.elapsedTimeMoving = 0f;
        moveFromTransform = fromTransform;

        UpdateTransform(0f);
    }

    public void SetCameraEnabled(bool isEnabled)
    {
        cam.gameObject.SetActive(isEnabled);
    }

    private void Update()
    {
        if (this.elapsedTimeMoving >= 0)
        {
            this.elapsedTimeMoving += Time.deltaTime;
            var progress = moveFromCurve.Evaluate(this.elapsedTimeMoving);

            UpdateTransform(progress);

            // If moveFromCurve never reaches 1, the timer is never reset and the camera keeps
            // being placed by the curve every frame.
            if (progress >= 1f)
            {
                this.elapsedTimeMoving = -1f;
            }
        }
    }

    private void UpdateTransform(float progress)
    {
        // Both ends are read each frame, so if the start transform or the parent moves during the
        // animation, the path follows it.
        transform.position = Vector3.Lerp(this.moveFromTransform.position, transform.parent.transform.position,
            progress);
        transform.rotation = Quaternion.Lerp(this.moveFromTransform.rotation, transform.parent.transform.rotation,
            progress);
    }
}
