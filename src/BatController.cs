/*
 * Moves the bat for one use. In Y-axis mode it throws the bat along an animation curve toward an
 * aim point and then snaps it back; in other modes it fires the animator's swing trigger. UseBat
 * starts a use, FixedUpdate advances a throw once per physics step, and ResetBatAnimator puts the
 * animator at the end of its move-back state.
 */
using UnityEngine;

public class BatController : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve throwAnimation;

    [SerializeField]
    private Transform bat;

    private bool batFlying;
    private bool batSwinging;
    private Animator batAnimator;
    private float animationProgress = 0.0f;
    private Vector3 startPosition;
    private Vector3 childStartPosition;
    private Vector3 targetPosition;

    public void UseBat(Vector3 aim)
    {
        // A throw still in flight ends first, so the new one starts from the pose before it.
        if (batFlying)
        {
            bat.position = startPosition;
            animationProgress = 0.0f;
        }
        startPosition = bat.position;
        // Saved so the child's local offset, which changes during the throw, can be restored when
        // the bat lands.
        childStartPosition = bat.transform.GetChild(0).localPosition;
        AxisType axisType = PinataGameManager.Instance.AxisType;


        batAnimator.applyRootMotion = axisType == AxisType.Y;

        if (axisType == AxisType.Y)
        {
            ThrowBat(aim);
        } else
        {
            batAnimator.SetTrigger("swingBat");
        }
        
    }

    public void ResetBatAnimator()
    {
        batAnimator.ResetTrigger("swingBat");
        batAnimator.Play("moveBack", -1, 1);
    }

    void Start()
    {
        batAnimator = bat.GetComponent<Animator>();
    }

    void FixedUpdate()
    {
        batAnimator.applyRootMotion = PinataGameManager.Instance.AxisType == AxisType.Y;

        if (batFlying)
        {
            UpdateBatPosition();
        }
    }

    private void UpdateBatPosition()
    {
        // Progress is measured in seconds of flight, so the curve's time axis sets how long a
        // throw takes. The child also spins 25 degrees each physics step.
        animationProgress += Time.deltaTime;
        bat.GetChild(0).Rotate(Vector3.left, -25);
        bat.position = Vector3.Lerp(startPosition, targetPosition, throwAnimation.Evaluate(animationProgress));

        // Once the bat is within 0.01 units of the target, the throw ends and the bat, its child
        // and the progress all go back to their starting state.
        if (Vector3.Distance(bat.position, targetPosition) < 0.01)
        {
            batFlying = false;
            bat.GetChild(0).transform.localRotation = Quaternion.Euler(Vector3.zero);
            bat.eulerAngles = Vector3.zero;
            bat.GetChild(0).localPosition = childStartPosition;
            bat.position = startPosition;
            animationProgress = 0.0f;
        }
    }

    private void ThrowBat(Vector3 targetPosition)
    {
        startPosition = bat.position;
        bat.eulerAngles = new Vector3(0, 0, -90f);
        this.targetPosition = targetPosition;
        batFlying = true;
    }
}
