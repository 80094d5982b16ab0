/*
 * Orbits a camera around the player using a yaw angleH and a pitch angleV in degrees. The angles
 * come from look input in CheckCameraInputs or from the MoveCamera coroutine started by ResetLook
 * and LookAt. While turnCoroutine is set, input is ignored and further turn requests are dropped.
 * Each LateUpdate turns the angles into rotations, pulls the camera toward the pivot until two
 * raycasts find a clear line, smooths the offsets and places the camera.
 * IngameMenuManager.Instance must exist, and a missing SubmarineGameManager is treated like a mode
 * with the light on.
 */
using System.Collections;
using UnityEngine;

/// <summary> 
/// Third person camera that orbits around the player.
/// </summary>
public class CustomizableCamera : MonoBehaviour
{
    [SerializeField] private Transform player;
    [SerializeField] private Vector3 pivotOffset;
    [SerializeField] private Vector3 camOffset;
    [SerializeField] private float smooth = 10f;
    [SerializeField] private float horizontalAimingSpeed = 360f;
    [SerializeField] private float verticalAimingSpeed = 360f;
    [SerializeField] private float maxVerticalAngle = 30f;
    [SerializeField] private float minVerticalAngle = -60f;
    [SerializeField] private bool shouldLockCursor = true;

    [Header("Turn Animation")] [SerializeField, Tooltip("Animation curve for moving the camera to a different rotation")]
    private AnimationCurve turnCameraCurve;

    [SerializeField, Tooltip("Multiplier at which the turnCameraCurve is evaluated.")]
    private float turnCameraSpeed = 1f;

    public bool IsDoingAnimation => turnCoroutine != null;

    // Angles
    private float angleH = 0.0f;
    private float angleV = 0.0f;

    // Cameras
    private Transform cam;
    private Vector3 relCameraPos;
    private float relCameraPosMag;
    private Vector3 smoothPivotOffset;
    private Vector3 smoothCamOffset;
    private Vector3 targetPivotOffset;
    private Vector3 targetCamOffset;

    // FOV
    private float defaultFOV;
    private float targetFOV;

    // Maximum Vertical Angle
    private float targetMaxVerticalAngle;
    
    /// <summary>
    /// Animates back to yaw 0 and pitch 0; a call made while a turn is running is dropped, not
    /// queued.
    /// </summary>
    public void ResetLook()
    {
        if (turnCoroutine != null)
            return;

        turnCoroutine = StartCoroutine(MoveCamera(0, 0));
    }

    public void LookAt(Vector3 lookPosition)
    {
        // Converts the direction from player to target into yaw and pitch. A target straight to
        // the player's left gives eulerAngles.y 270, which becomes -90, so the camera turns 90
        // degrees instead of 270.
        Quaternion lookRotation = Quaternion.LookRotation(lookPosition - player.position);
        
        var angleHorizontal = lookRotation.eulerAngles.y;

        // Making sure the camera moves through the smallest angle on the horizontal axis
        angleHorizontal = angleHorizontal > 180 ? angleHorizontal - 360 : angleHorizontal;

        var angleVertical = lookRotation.eulerAngles.x;
        // Unity reports upward pitch as values near 360 and downward pitch as small positive ones,
        // so 350 becomes 10 and 20 becomes -20, matching angleV, where positive is up.
        angleVertical = angleVertical > 180 ? -(angleVertical - 360) : -angleVertical;

        // Coroutine MoveCamera(angleHorizontal, angleVertical) is ran to animate the movement of the camera

        if (turnCoroutine != null)
            return;
        turnCoroutine = StartCoroutine(MoveCamera(angleHorizontal, angleVertical));
    }
    
    private Coroutine turnCoroutine;

    //IEnumerator to move the camera from a current location to a chosen one
    private IEnumerator MoveCamera(float horizontalAngle, float verticalAngle)
    {
        // If the two yaws are more than 180 apart, angleH is shifted by 360 so the lerp takes the
        // short way: from 170 to a target of -170, angleH becomes -190 and the camera turns 20
        // degrees.
        var horizontalAngleDiff = Mathf.Abs(this.angleH - horizontalAngle);
        // Making sure the smallest angle between the current and the target is between 180 and -180 degree
        if (horizontalAngleDiff > 180)
        {
            if (angleH >= 0)
            {
                angleH -= 360;
            }
            else
            {
                angleH += 360;
            }
        }
        if (horizontalAngleDiff < -180)
        {
            angleH += 360;
        }

        var startAngleV = angleV;
        var startAngleH = angleH;
        var timeNeeded = .5f;
        var timeElapsed = 0f;
        // The half-second duration is scaled by turnCameraSpeed, so a speed of 2 finishes in 0.25
        // seconds, and the curve is always read on a 0 to 1 input.
        while (timeElapsed < timeNeeded)
        {
            // While the game is paused, or the submarine light is off, the turn holds its position
            // and its time does not advance.
            if (!(IngameMenuManager.Instance.IsGamePlaying() && (mode1Manager == null || mode1Manager.IsLightOn)))
            {
                yield return null;
                continue;
            }

            timeElapsed += Time.deltaTime * turnCameraSpeed;
            var animationProgress = turnCameraCurve.Evaluate(timeElapsed / timeNeeded);
            angleV = Mathf.Lerp(startAngleV, verticalAngle, animationProgress);
            angleH = Mathf.Lerp(startAngleH, horizontalAngle, animationProgress);
            yield return null;
        }

        // The last frame can overshoot time 1, or the curve may not end at 1, so the angles are
        // set to the exact target.
        this.angleH = horizontalAngle;
        this.angleV = verticalAngle;
        
        turnCoroutine = null;
    }
    public float GetCurrentPivotMagnitude(Vector3 finalPivotOffset)
    {
        return Mathf.Abs((finalPivotOffset - smoothPivotOffset).magnitude);
    }

    private void Awake()
    {
        this.cam = this.transform;
        this.cam.position = player.position + Quaternion.identity * pivotOffset + Quaternion.identity * camOffset;
        this.cam.rotation = Quaternion.identity;

        this.relCameraPos = this.transform.position - player.position;
        this.relCameraPosMag = this.relCameraPos.magnitude - .5f;

        this.smoothPivotOffset = pivotOffset;
        this.smoothCamOffset = camOffset;
        this.defaultFOV = this.cam.GetComponent<Camera>().fieldOfView;
        this.targetFOV = defaultFOV;

        this.angleH = player.eulerAngles.y;

        this.targetPivotOffset = pivotOffset;
        this.targetCamOffset = camOffset;
        this.targetMaxVerticalAngle = maxVerticalAngle;
    }

    /// <summary>
    /// Cached in Start and may be null; the checks below treat null the same as a light that is on.
    /// </summary>
    private SubmarineGameManager mode1Manager;

    private void Start()
    {
        mode1Manager = SubmarineGameManager.Instance;
    }

    private void LateUpdate()
    {
        var ingameMenuManager = IngameMenuManager.Instance;
        // Camera input and cursor handling
        if (turnCoroutine == null && ingameMenuManager.IsGamePlaying())
        {
            // Mode 1 with a light has different cursor behaviour than other modes and those without the light
            if ((mode1Manager == null) || (mode1Manager != null && mode1Manager.IsLightOn))
            {
                CheckCameraInputs();
                if (shouldLockCursor)
                {
                    Cursor.lockState = CursorLockMode.Locked;
                    Cursor.visible = false;
                }
            }
            else if (PersistenceManager.Instance.ShouldShowMouse)
            {
                // Submarine mode with the light off: the cursor is freed only when the persistence
                // setting asks for it, otherwise it is left as it was.
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
        }


        // Calculates all rotations
        Quaternion camYRotation = Quaternion.Euler(0, angleH, 0);
        // Pitch is negated because a positive X rotation in Unity tilts the view down.
        Quaternion aimRotation = Quaternion.Euler(-angleV, angleH, 0);
        this.cam.rotation = aimRotation;

        // FOV
        this.cam.GetComponent<Camera>().fieldOfView = Mathf.Lerp(this.cam.GetComponent<Camera>().fieldOfView, targetFOV,
            Time.deltaTime);

        // Smooth camera movement
        var finalPivotOffset = player.position + camYRotation * targetPivotOffset;
        var finalCamOffset = targetCamOffset;

        // Starting at targetCamOffset.z, the camera is pulled toward the pivot in 0.5 steps until
        // both raycasts are clear, and it stops at 0 regardless. With -3 it tries -3, -2.5 and so
        // on. With -1.2 it tries -1.2, -0.7 and -0.2, then 0.3 ends the loop and -0.2 is kept. A
        // positive z skips the loop and keeps the target.
        for (var offset = targetCamOffset.z; offset <= 0; offset += .5f)
        {
            finalCamOffset.z = offset;
            if (DoubleViewingPosCheck(finalPivotOffset + aimRotation * finalCamOffset, Mathf.Abs(offset)) || offset == 0f) break;
        }

        // The lerp factor is smooth times frame time, about 0.17 at 60 fps with smooth 10; at very
        // low frame rates it passes 1, and since Lerp clamps, the offset snaps to the target.
        this.smoothPivotOffset = Vector3.Lerp(this.smoothPivotOffset, targetPivotOffset, smooth * Time.deltaTime);
        this.smoothCamOffset = Vector3.Lerp(this.smoothCamOffset, finalCamOffset, smooth * Time.deltaTime);
        
        // Update camera position and rotation
        this.cam.position = player.position + camYRotation * this.smoothPivotOffset + aimRotation * this.smoothCamOffset;
    }

    /// <summary>
    /// Clamped look axes become degree changes: a full deflection at 360 degrees per second over a
    /// 0.016 second frame adds 5.76 degrees.
    /// </summary>
    private void CheckCameraInputs()
    {
        // Mouse movement
        this.angleH += Mathf.Clamp((hInput.GetAxis("Look X")), -1f, 1f) * horizontalAimingSpeed * Time.deltaTime;
        this.angleV += Mathf.Clamp((hInput.GetAxis("Look Y")), -1f, 1f) * verticalAimingSpeed * Time.deltaTime;

        // Making sure angle.H is between 360 and -360 degree
        this.angleH %= 360;
        // The remainder keeps its sign, so yaw stays between -360 and 360; pitch is then held
        // between minVerticalAngle and targetMaxVerticalAngle, -60 and 30 by default.
        this.angleV %= 360;

        // Limit vertical angle
        this.angleV = Mathf.Clamp(this.angleV, minVerticalAngle, targetMaxVerticalAngle);
    }

    private bool DoubleViewingPosCheck(Vector3 checkPos, float offset)
    {
        var deltaPlayerHeight = player.GetComponent<CapsuleCollider>().height * .5f;

        // checks whether there is only space in a straight direction and if not only in a straight direction but also from the opposite direction 
        return ViewingPosCheck(checkPos, deltaPlayerHeight) && ReverseViewingPosCheck(checkPos, deltaPlayerHeight, offset);
    }

    /// <summary>
    /// Casts from the candidate camera position toward a point half the player's capsule height up,
    /// over relCameraPosMag; any non-trigger hit other than the player's own transform marks the
    /// position blocked.
    /// </summary>
    private bool ViewingPosCheck(Vector3 checkPos, float deltaPlayerHeight)
    {
        //if there is an object between the camera and the player move the camera closer
        if (Physics.Raycast(checkPos, (player.position + Vector3.up * deltaPlayerHeight) - checkPos, out var hit,
                relCameraPosMag, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
        {
            if (hit.transform != player && !hit.collider.isTrigger)
                return false;
        }

        return true;
    }

    private bool ReverseViewingPosCheck(Vector3 checkPos, float deltaPlayerHeight, float maxDistance)
    {
        // Casts outward from that raised point for the candidate's z distance, with the direction
        // taken from the player's position rather than the raised point; hits on the player or on
        // this camera are ignored.
        if (Physics.Raycast((player.position + Vector3.up * deltaPlayerHeight), checkPos - player.position,
                out var hit, maxDistance, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
        {
            if (hit.transform != player && hit.transform != transform && !hit.collider.isTrigger)
                return false;
        }

        return true;
    }
}
