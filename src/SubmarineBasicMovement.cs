using UnityEngine;

/// <summary>
/// This class moves the submarine player based on the input axes of the current game mode.
/// </summary>
public class SubmarineBasicMovement : MonoBehaviour
{
    [SerializeField]
    private float speed;

    [SerializeField]
    private float androidSpeed;

    [SerializeField]
    private Transform player;

    private IngameMenuManager menuManager;

    private SubmarineGameManager submarineGameManager;

    /// <summary>
    /// This is temporary, until we got a way to detect and choose between joystick and dpad.
    /// </summary>
    [SerializeField]
    private GameObject androidUICanvas;

    // Use this for initialization
    void Start()
    {
        this.menuManager = IngameMenuManager.Instance;
        this.submarineGameManager = SubmarineGameManager.Instance;
    }

    // Update is called once per frame
    void Update()
    {
        if (this.submarineGameManager == null)
        {
            return;
        }

        // Movement is allowed only while the game is playing, the light is off and the
        // post-checkpoint pause is over, so the player cannot move while looking; debug mode skips
        // all of these checks.
        if (this.submarineGameManager.Debug || (this.menuManager.IsGamePlaying() && !this.submarineGameManager.IsLightOn && !this.submarineGameManager.WaitAfterCheckpoint))
        {
            float horizontal = hInput.GetAxisRaw("Horizontal");
            float vertical = hInput.GetAxisRaw("Vertical");
            float depth = hInput.GetAxisRaw("Depth");

            // Only do the magic if the SubmarineGameManager has a predefined AxisType.
            if (this.submarineGameManager.AxisType != AxisType.XYZ)
            {
                // In the 2D modes both input axes are mapped onto the screen plane, so the third
                // axis is never read.
                float x = 0;
                float y = 0;

                if (this.submarineGameManager.AxisType == AxisType.XY)
                {
                    x = horizontal * Time.deltaTime * speed;
                    y = vertical * Time.deltaTime * speed;
                }
                else if (this.submarineGameManager.AxisType == AxisType.ZY)
                {
                    // For ZY the depth axis drives the on-screen horizontal.
                    x = depth * Time.deltaTime * speed;
                    y = vertical * Time.deltaTime * speed;
                }
                else if (this.submarineGameManager.AxisType == AxisType.XZ)
                {
                    x = horizontal * Time.deltaTime * speed;
                    y = depth * Time.deltaTime * speed;
                }

                // Translate works in local space, so the player's rotation decides the world
                // direction.
                this.player.Translate(Vector2.right * x + Vector2.up * y);
                // Zero axis input shows the idle state, so the indicator updates every frame while
                // control is allowed.
                this.submarineGameManager.ChangeSubmarineNotificationMaterial(x == 0 && y == 0 ? SubmarineNoficationEvent.NotMoving : SubmarineNoficationEvent.Moving);
            }
            else
            {
                float x = horizontal * Time.deltaTime * speed;
                float y = vertical * Time.deltaTime * speed;
                float z = depth * Time.deltaTime * speed;
                this.player.Translate(Vector3.right * x + Vector3.up * y + Vector3.forward * z);
                this.submarineGameManager.ChangeSubmarineNotificationMaterial(x == 0 && y == 0 && z == 0 ? SubmarineNoficationEvent.NotMoving : SubmarineNoficationEvent.Moving);
            }
        }
    }
}
