/*
 * Animates two cameras. A switch moves a third person camera between the first person view and an
 * end point, and a focus turns the active camera toward a point, then back on the next call. Start
 * methods only record targets and raise a flag. Update drives at most one of the two animations
 * per frame, switch before focus, advancing progress along an AnimationCurve up to its last key.
 * An optional follow timer also aims the third person camera at a transform.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class PinataCameraControl : MonoBehaviour
{

    [SerializeField]
    private Camera firstPersonCamera;
    [SerializeField]
    private Camera thirdPersonCamera;

    /// <summary>
    /// 0 means the first person camera is active, 1 the third person camera. Switches set it and
    /// focus reads it to choose which camera to turn.
    /// </summary>
    [SerializeField]
    private int activeCamera = -1;

    [SerializeField]
    [FormerlySerializedAs("cameraFokusCurve")]
    private AnimationCurve cameraFocusCurve;
    [SerializeField]
    private AnimationCurve cameraSwitchCurve;

    public float SwitchAnimationProgress { get; private set; }

    public bool CameraSwitchActive
    {
        get; private set;
    }

    public bool CameraFocusActive { get; private set; }
    public float FocusAnimationProgress { get; private set; }

    private Vector3 endPosition;
    private Vector3 lookAt;
    private float followObjectTimer;
    private Transform transformToFollow;
    /// <summary>
    /// Shared by switch and focus: when set, the curve is sampled from its end back toward 0, so
    /// the animation plays backwards.
    /// </summary>
    private bool reverse;
    private Vector3 startPostion;
    private Vector3 startLookAt;

    /// <summary>
    /// Start switch to third person view, looking at given target
    /// </summary>
    /// <param name="endposition"> The end position after camera switch</param>
    /// <param name="lookAt">The target the camera is looking at after camera transformation</param>
    public void StartCameraSwitch(Vector3 endposition, Vector3 lookAt)
    {
        // Requests made while a switch or focus is running are ignored, not queued.
        if (!CameraFocusActive && !CameraSwitchActive)
        {
            this.endPosition = endposition;
            this.lookAt = lookAt;
            CameraSwitchActive = true;
        }
    }

    /// <summary>
    /// Start switch to third person view, looking at looked at point in first person view
    /// </summary>
    public void StartCameraSwitch()
    {
        Vector3 dir = Vector3.zero;
        switch (PinataGameManager.Instance.AxisType)
        {
            case AxisType.X:
                dir = firstPersonCamera.transform.position.z > 0 ? Vector3.back : Vector3.forward;
                break;
            case AxisType.Y:
                dir = Vector3.right+ Vector3.forward * 1.5f;
                break;
            case AxisType.Z:
                dir = Vector3.right + Vector3.forward;
                break;
        }
        
        // The end point is 4 units along +x plus three times the axis offset from the first person
        // camera, which stays the look target. Example for Z: offset (1,0,1) gives (7,0,3).
        StartCameraSwitch(firstPersonCamera.transform.position + ( Vector3.right * 4+ dir * 3), firstPersonCamera.transform.position);
    }

    /// <summary>
    /// Start looking focus on the given object for a certain amount of time
    /// </summary>
    /// <param name="lookAt">The target the camera is looking at after focus</param>
    public void StartCameraFocus(Vector3 lookAt)
    {
        if (!CameraFocusActive && !CameraSwitchActive)
        {
            this.lookAt = lookAt;
            CameraFocusActive = true;
        }
    }

    public float RotateOnX(float rotValue, float lowerBound, float upperBound)
    {
        if (rotValue != 0)
        {
            // rotation.x is the quaternion's x component, and the bound is tested before the step,
            // so one step can end slightly past it. Zero input leaves the camera unchanged but
            // still returns the current value.
            if (firstPersonCamera.transform.rotation.x < upperBound && rotValue>=0)
            {
                firstPersonCamera.transform.RotateAround(firstPersonCamera.transform.position, Vector3.right, rotValue);
            }

            if (firstPersonCamera.transform.rotation.x > lowerBound && rotValue <= 0)
            {
                firstPersonCamera.transform.RotateAround(firstPersonCamera.transform.position, Vector3.right, rotValue);
            }
        }
        return firstPersonCamera.transform.rotation.x;
    }

    public void FollowObject(Transform transformToFollow, float followTime)
    {
        followObjectTimer = followTime;
        this.transformToFollow = transformToFollow;
    }

    public void CancelCameraSwitch()
    {
        CameraFocusActive = false;
        CameraSwitchActive = false;
        SwitchAnimationProgress = 0;
        FocusAnimationProgress = 0;
        activeCamera = 0;
        reverse = false;
        firstPersonCamera.enabled = true;
        thirdPersonCamera.transform.position = firstPersonCamera.transform.position;
        thirdPersonCamera.enabled = false;
    }

    private void Start()
    {
        activeCamera = 0;
        firstPersonCamera.enabled = true;
        thirdPersonCamera.enabled = false;
    }

    private void Update()
    {
        // For the Y axis the rotation is not reset, so pitch applied by RotateOnX persists between
        // frames.
        ResetCameraRotation();
        if (CameraSwitchActive)
        {
            SwitchBetweenCameras();
        }
        else if (CameraFocusActive)
        {
            FokusCamera();
        }
        // Follow runs after the switch in the same frame, so while the timer is positive its
        // LookAt replaces the switch's look direction on the third person camera.
        if(followObjectTimer > 0 && !CameraFocusActive)
        {
            followObjectTimer -= Time.deltaTime;
            thirdPersonCamera.transform.LookAt(transformToFollow);
        } 
        else if(followObjectTimer < 0)
        {
            transformToFollow = null;
            followObjectTimer = 0;
        }
    }

    private void ResetCameraRotation()
    {
        if(PinataGameManager.Instance.AxisType == AxisType.X)
        {
            firstPersonCamera.transform.rotation = Quaternion.Euler(0, 90, 0);
        } else if (PinataGameManager.Instance.AxisType == AxisType.Z)
        {
            firstPersonCamera.transform.rotation = Quaternion.identity;
        }
    }

    private void SwitchBetweenCameras()
    {
        // Progress 0 marks the first frame of a switch: the direction, the start pose and the
        // initial third person pose are captured once here.
        if (SwitchAnimationProgress == 0)
        {
            reverse = activeCamera == 1;
            thirdPersonCamera.enabled = true;
            startPostion = firstPersonCamera.transform.position;
            startLookAt = startPostion + firstPersonCamera.transform.forward;

            if (reverse)
            {
                thirdPersonCamera.transform.position = endPosition;
                thirdPersonCamera.transform.LookAt(lookAt);
            }
            else
            {
                thirdPersonCamera.transform.position = startPostion;
                thirdPersonCamera.transform.forward = startLookAt;
            }
        }

        // Progress is capped at the curve's last key time, which sets the animation length in
        // seconds.
        SwitchAnimationProgress = Mathf.Min(SwitchAnimationProgress + Time.deltaTime, cameraSwitchCurve[cameraSwitchCurve.length - 1].time);
        // Reverse samples at end minus progress, so the factor runs from the curve's last value
        // back to its first, the opposite of a forward switch.
        float animationFactor = cameraSwitchCurve.Evaluate(reverse ? cameraSwitchCurve[cameraSwitchCurve.length - 1].time - SwitchAnimationProgress : SwitchAnimationProgress);
        thirdPersonCamera.transform.position = Vector3.Lerp(startPostion, endPosition, animationFactor);
        thirdPersonCamera.transform.LookAt(Vector3.Lerp(startLookAt, lookAt, animationFactor));

        if (SwitchAnimationProgress >= cameraSwitchCurve[cameraSwitchCurve.length - 1].time)
        {
            SwitchAnimationProgress = 0;
            CameraSwitchActive = false;
            // After a reverse switch this is overwritten with 0, so the first person camera
            // becomes active again, and reverse is cleared so the next focus turns toward its
            // target.
            activeCamera = 1;
            if (reverse)
            {
                firstPersonCamera.enabled = true;
                thirdPersonCamera.enabled = false;
                activeCamera = 0;
                reverse = false;
            }
        }
    }

    private void FokusCamera()
    {
        if (FocusAnimationProgress == 0)
        {
            // On a forward run the point one unit ahead of the active camera becomes the start. A
            // reverse run keeps the earlier start and snaps to the target so it can turn back.
            Camera fokusCamera = activeCamera == 0 ? firstPersonCamera : thirdPersonCamera;
            startLookAt = reverse ? startLookAt : fokusCamera.transform.position + fokusCamera.transform.forward;
            if (reverse)
            {
                fokusCamera.transform.LookAt(lookAt);
            }
        }

        FocusAnimationProgress = Mathf.Min(FocusAnimationProgress + Time.deltaTime, cameraFocusCurve[cameraFocusCurve.length - 1].time);

        // Reversed sampling turns the camera from the target back toward the saved start point.
        float animationFactor = cameraFocusCurve.Evaluate(reverse ? cameraFocusCurve[cameraFocusCurve.length - 1].time - FocusAnimationProgress : FocusAnimationProgress);


        if (activeCamera == 0)
        {
            firstPersonCamera.transform.LookAt(Vector3.Lerp(startLookAt, lookAt, animationFactor));
        }
        else if (activeCamera == 1)
        {
            thirdPersonCamera.transform.LookAt(Vector3.Lerp(startLookAt, lookAt, animationFactor));
        }

        if (FocusAnimationProgress >= cameraFocusCurve[cameraFocusCurve.length - 1].time)
        {
            FocusAnimationProgress = 0;
            CameraFocusActive = false;
            // Toggling here makes consecutive focus calls alternate between turning toward the
            // target and turning back.
            reverse = !reverse;
        }
    }
}
