/*
 * Moves the player along one chosen axis and keeps a UI slider and a positional sound in step with
 * it. FixedUpdate pins the coordinates not being played, applies key input and clamps to half the
 * reference object's scale. For the Y axis the input is a camera pitch through PinataCameraControl
 * rather than a translation. Update picks the sync direction: while any input axis is nonzero the
 * slider is set from the player, otherwise the player is placed from the slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class OneDimensionalMovement : MonoBehaviour
{
    [SerializeField]
    private float speed;
    /// <summary>
    /// These bounds are compared with the x component of the first person camera's rotation
    /// quaternion in RotateOnX, not with Euler degrees.
    /// </summary>
    private float minRotationAngle = -0.29f;
    private float maxRotationAngle = 0.05f;
    [SerializeField]
    private Transform player;

    [SerializeField]
    private bool debug;

    [SerializeField]
    private bool isPathFinding;

    [SerializeField]
    private Transform reference;

    private IngameMenuManager menuManager;
    [SerializeField]
    private Slider verticalSlider;
    [SerializeField]
    private Slider horizontalSlider;

    private float rotation;
    public float YValuePos { get; private set; }
    private PinataGameManager pinataManager;
    private PinataCameraControl camControl;
    bool inputActive;
    /// <summary>
    /// Runs only when no input axis is held, the menu reports play and the state is Select, so the
    /// slider drives the player only while no key input is held.
    /// </summary>
    private void SetPlayerToSliderPosition()
    {
        if (!inputActive && menuManager.IsGamePlaying() && PinataGameManager.Instance.GameState == PinataGameManager.PinataGameState.Select)
        {
            switch (PinataGameManager.Instance.AxisType)
            {
                case AxisType.X:
                    // Slider 0 maps to plus half the reference depth and 1 to minus half; 0.5 is
                    // the center.
                    player.position = new Vector3(player.position.x, player.position.y, ((-horizontalSlider.value + 0.5f) * reference.lossyScale.z));
                    break;
                case AxisType.Y:
                    float end = 0.06f;
                    float start = -34.2f;
                    // The slider value sets the pitch of the player's third child in degrees: 1
                    // gives -34.2, 0 gives 0.06 * 100 = 6, and 0.5 gives -34.2 + 0.5 * 40.2 =
                    // -14.1.
                    player.GetChild(2).transform.rotation = Quaternion.Euler(start + (1 - verticalSlider.value) * (end * 100 - start), 0, 0);
                    break;
                case AxisType.Z:
                    // Unlike the X case the slider is not inverted: 0 gives minus half the
                    // reference depth, 1 gives plus half.
                    player.position = new Vector3(player.position.x, player.position.y, ((verticalSlider.value - 0.5f) * reference.lossyScale.z));
                    break;
                default:
                    break;
            }

            if (isPathFinding)
            {
                UpdateSonification();
            }
        }
    }

    /// <summary>
    /// Initialisation of soundposition and slider position
    /// </summary>
    void Start()
    {
        pinataManager = PinataGameManager.Instance;
        menuManager = IngameMenuManager.Instance;
        camControl = GetComponent<PinataCameraControl>();
        UpdateSlider();
        UpdateSonification();
    }

    /// <summary>
    /// Update the sonification and slider positions
    /// </summary>
    private void Update()
    {
        verticalSlider.gameObject.SetActive(pinataManager.AxisType != AxisType.X);
        horizontalSlider.gameObject.SetActive(pinataManager.AxisType == AxisType.X);
        var gameState = pinataManager.GameState;
        bool sliderEnabled = gameState == PinataGameManager.PinataGameState.Select;
        horizontalSlider.enabled = sliderEnabled;
        verticalSlider.enabled = sliderEnabled;

        // Raw axes are read, so any nonzero key state counts as input. This flag decides whether
        // the slider follows the player here or the player follows the slider.
        inputActive = hInput.GetAxisRaw("Horizontal") != 0 || hInput.GetAxisRaw("Vertical") != 0 || hInput.GetAxisRaw("Depth") != 0;
        if (gameState == PinataGameManager.PinataGameState.Spawn)
        {
            UpdateSonification();
        }
        if (inputActive)
        {
            UpdateSlider();

            if (isPathFinding)
            {
                UpdateSonification();
            }
        }
        SetPlayerToSliderPosition();

    }

    private void FixedUpdate()
    {
        // Fixed coordinates are reapplied every physics step, so only the axis being played can
        // change. For X the player is also turned 90 degrees about Y.
        switch (pinataManager.AxisType)
        {
            case AxisType.X:
                player.position = new Vector3(-0.5f, player.position.y, player.position.z);
                player.rotation = Quaternion.Euler(0, 90, 0);
                break;
            case AxisType.Z:
                player.position = new Vector3(0.4f, player.position.y, player.position.z);
                player.rotation = Quaternion.identity;
                break;
            case AxisType.Y:
                player.position = new Vector3(1.5f, 0, 0.66f);
                player.rotation = Quaternion.identity;
                break;
        }

        if (menuManager.IsGamePlaying() && PinataGameManager.Instance.GameState == PinataGameManager.PinataGameState.Select)
        {
            if (pinataManager.AxisType == AxisType.X || debug)
            {
                var hMovement = hInput.GetAxisRaw("Horizontal") * Time.deltaTime * speed;
                // Translate works in local space. With the 90 degree yaw set above, local right
                // points along world -z, so horizontal input moves the player in depth.
                player.Translate(Vector3.right * hMovement);
            }
            if (pinataManager.AxisType == AxisType.Y || debug)
            {
                // Vertical input is negated and tripled before pitching the camera; inside
                // FixedUpdate Time.deltaTime returns the fixed step.
                var vMovement = -hInput.GetAxisRaw("Vertical") * Time.deltaTime * (speed * 3);
                rotation = camControl.RotateOnX(vMovement, minRotationAngle, maxRotationAngle);
            }
            if (pinataManager.AxisType == AxisType.Z || debug)
            {
                var dMovement = hInput.GetAxisRaw("Depth") * Time.deltaTime * speed;
                player.Translate(Vector3.forward * dMovement);
            }

            // Clamping runs after movement, so every axis stays within half the reference object's
            // scale around the origin.
            var maxX = reference.lossyScale.x / 2;
            var maxY = reference.lossyScale.y / 2;
            var maxZ = reference.lossyScale.z / 2;
            Vector3 playerPos = player.position;
            player.position = new Vector3(Mathf.Clamp(playerPos.x, -maxX, maxX), Mathf.Clamp(playerPos.y, -maxY, maxY), Mathf.Clamp(playerPos.z, -maxZ, maxZ));
        }
    }

    /// <summary>
    /// Update the position of the sonification dependent on playerposition in chosen axis
    /// </summary>
    private void UpdateSonification()
    {
        AxisType axis = pinataManager.AxisType;
        switch (axis)
        {
            case AxisType.X:
                Vector3 soundPosX = new Vector3(-player.position.z, player.position.y, player.position.x);
                AudioManager.Instance.UpdatePosition(Address.Player, soundPosX, reference.lossyScale, AxisType.X);
                break;
            case AxisType.Y:

                // Maps the quaternion x between the bounds onto 0..1: -0.29 gives 0, 0.05 gives 1
                // and -0.12 gives 0.5. The sound's y is then -(value - 0.5), running from +0.5
                // down to -0.5.
                YValuePos = Mathf.Clamp01((rotation - minRotationAngle) / (maxRotationAngle - minRotationAngle));
                AudioManager.Instance.UpdatePosition(Address.Player, new Vector3(0, -(YValuePos - 0.5f), 0), Vector3.one, AxisType.Y);
                break;
            case AxisType.Z:
                AudioManager.Instance.UpdatePosition(Address.Player, player.position, reference.lossyScale, AxisType.Z);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Update Slider in the selected axis dependent on the position of the playable character in the scene
    /// </summary>
    private void UpdateSlider()
    {
        switch (pinataManager.AxisType)
        {
            case AxisType.X:
                // The Z component from PositionCalc is read for the X axis too and inverted,
                // mirroring the inverted mapping used when the player is placed from the slider.
                horizontalSlider.value = 1 - PositionCalc.GetPositionFromVector(player.position, reference.lossyScale, AxisType.Z).z;
                break;
            case AxisType.Y:
                YValuePos = Mathf.Clamp01((rotation - minRotationAngle) / (maxRotationAngle - minRotationAngle));
                verticalSlider.value = 1 - YValuePos;
                break;
            case AxisType.Z:
                verticalSlider.value = PositionCalc.GetPositionFromVector(player.position, reference.lossyScale, AxisType.Z).z;
                break;
            default:
                break;
        }
    }

}
