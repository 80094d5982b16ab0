/*
 * Tweens the object's position and local scale along animation curves set in the inspector, and
 * can jump its Animator to a named state. StartMoving or StartScaling records the current value as
 * the start and raises a flag. Each Update then adds scaled frame time to a counter and lerps from
 * that start toward the end by the curve's output at that counter. A tween stops once the
 * transform equals its end value, which clears its flag. CancelCurrentAnimation clears both flags
 * and leaves the transform where it is.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class AnimationHelper : MonoBehaviour
{
    private Animator anim;

    [SerializeField] [FormerlySerializedAs("PositionCurve")] private AnimationCurve positionCurve;
    private Vector3 positionStart;
    [SerializeField] [FormerlySerializedAs("PositionEnd")] private Vector3 positionEnd;
    /// <summary>
    /// Scales the time fed to positionCurve: at 2 with a 0.016 s frame the curve input grows by
    /// 0.032 per frame, so a linear 0-to-1 curve passes 0.99 after 31 frames.
    /// </summary>
    [SerializeField] [FormerlySerializedAs("PositionSpeedMultiplier")] float positionSpeedMultiplier = 1f;
    private float positionTimeUsed = 0f;

    private bool moveNow = false;

    [SerializeField] private Vector3 scaleStart = Vector3.one;
    [SerializeField] [FormerlySerializedAs("ScaleCurve")] private AnimationCurve scaleCurve;
    [SerializeField] [FormerlySerializedAs("ScaleEnd")] private Vector3 scaleEnd;
    [SerializeField] [FormerlySerializedAs("ScaleSpeedMultiplier")] float scaleSpeedMultiplier = 1f;
    private float scaleTimeUsed = 0f;

    private bool scaleNow = false;

    public Vector3 ScaleStart { get { return scaleStart; } set { scaleStart = value; } }
    public Vector3 ScaleEnd { get { return scaleEnd; } set { scaleEnd = value; } }
    public float ScaleSpeedMultiplier { get { return scaleSpeedMultiplier; } set { scaleSpeedMultiplier = value; } }
    public Vector3 PositionEnd { get { return positionEnd; } set { positionEnd = value; } }

    //This function is called from the animator, to make movement start
    public void StartMoving()
    {
        positionTimeUsed = 0f;
        positionStart = transform.position;
        moveNow = true;
    }

    public void StartScaling()
    {
        scaleTimeUsed = 0f;
        // Overwrites the inspector value each time, so scaling starts from the scale the object
        // has now.
        ScaleStart = transform.localScale;
        scaleNow = true;
    }

    //This function is also called from the animator, to stop the movement
    public void CancelCurrentAnimation()
    {
        scaleNow = false;
        moveNow = false;
    }

    public void TriggerAnimation(string animationState)
    {
        if (anim == null)
        {
            anim = GetComponent<Animator>();
        }
        anim.Play(animationState);
    }


    // Update is called once per frame
    void Update()
    {
        if (scaleEnd != transform.localScale && scaleNow)
        {

            scaleTimeUsed += Time.deltaTime * scaleSpeedMultiplier;
            transform.localScale = Vector3.Lerp(ScaleStart, scaleEnd, scaleCurve.Evaluate(scaleTimeUsed));
            // Snapping to the exact end once the curve passes 0.99 makes the comparison above fail
            // on the next frame, which ends the tween.
            if (scaleCurve.Evaluate(scaleTimeUsed) > 0.99f)
            {
                transform.localScale = scaleEnd;
            }

        }
        else
        {
            scaleNow = false;
        }

        if (PositionEnd != transform.position && moveNow)
        {
            //modifies the time passed based on the speed
            positionTimeUsed += Time.deltaTime * positionSpeedMultiplier;
            transform.position = Vector3.Lerp(positionStart, PositionEnd, positionCurve.Evaluate(positionTimeUsed));
            if (positionCurve.Evaluate(positionTimeUsed) > 0.99f)
            {
                transform.position = PositionEnd;

            }
        }
        else
        {
            moveNow = false;
        }
    }
}
