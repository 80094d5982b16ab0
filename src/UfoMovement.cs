/*
 * Moves the saucer's Rigidbody in the horizontal plane from two input axes, relative to the
 * camera's right and forward vectors, and tilts the visible mesh toward the direction of travel.
 * It acts only while the in-game menu reports play. Velocity is capped at maxVelocity. With no
 * input, velocity decays every physics step.
 */
using UnityEngine;

public class UfoMovement : MonoBehaviour
{
    [Header("References")]
    [SerializeField]
    private Transform ufoCam = default;
    [SerializeField]
    private Transform meshTransform = default;

    private Rigidbody ufoRigidbody;
    private IngameMenuManager menuManager;
    [SerializeField]
    private GameObject androidUICanvas = default;

    [Header("Movement")]
    [SerializeField]
    private float acceleration = 7f;
    [SerializeField]
    private float ufoDecelerationRatio = 0.7f;
    [SerializeField]
    private float maxVelocity = 5f;

    [Header("Tilt")]
    [SerializeField]
    private float tiltAngle = 15f;
    [SerializeField]
    private float tiltSpeedRatio = 0.1f;

    void Start()
    {
        menuManager = IngameMenuManager.Instance;
        ufoRigidbody = GetComponent<Rigidbody>();
    }
    void FixedUpdate()
    {
        if (menuManager.IsGamePlaying())
        {
            Vector3 movementInput = new Vector3(hInput.GetAxisRaw("Horizontal"), 0, hInput.GetAxisRaw("Depth"));
            // Stops diagonal input from being faster: (1,0,1) has length 1.414 and becomes about
            // (0.707,0,0.707).
            movementInput = Vector3.ClampMagnitude(movementInput, 1);
            Vector3 targetRotation = Vector3.zero;
            if (movementInput.x != 0 || movementInput.z != 0)
            {
                // The camera vectors are used as they are, so forward may have a y part; only the
                // x and z of the result are applied below.
                Vector3 isometricTransformedInputRight = movementInput.x * ufoCam.right;
                Vector3 isometricTransformedInputForward = movementInput.z * ufoCam.forward;
                Vector3 acceleratedVelocityThisFrame = (isometricTransformedInputRight + isometricTransformedInputForward) * acceleration * Time.fixedDeltaTime;

                // Vertical velocity is kept, but the cap applies to the whole vector, y included.
                ufoRigidbody.velocity = Vector3.ClampMagnitude(new Vector3
                (
                    ufoRigidbody.velocity.x + acceleratedVelocityThisFrame.x,
                    ufoRigidbody.velocity.y,
                    ufoRigidbody.velocity.z + acceleratedVelocityThisFrame.z
                ), maxVelocity);

                // Forward input tilts around x and right input around negative z, each by up to
                // tiltAngle degrees. With no input the target is level.
                targetRotation = new Vector3(movementInput.z, 0f, -movementInput.x) * tiltAngle;
            }
            else if (ufoRigidbody.velocity.magnitude > 0.0001f)
            {
                // Each physics step multiplies every velocity component by 0.9^0.7, about 0.929,
                // until the speed is below 0.0001.
                ufoRigidbody.velocity *= Mathf.Pow(0.9f, ufoDecelerationRatio);
            }
            // A fixed lerp factor of 0.1 covers 10% of the remaining angle each step, so the tilt
            // eases in rather than turning at a constant rate.
            meshTransform.localRotation = Quaternion.Lerp(meshTransform.localRotation, Quaternion.Euler(targetRotation), tiltSpeedRatio);
        }
    }
}
