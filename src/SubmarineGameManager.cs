using Game_Modes.SubmarineGame.Adaptivity;
using AdaptivityCore;
using AdaptivityCore.AdaptivityCore.Persistence;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Serialization = UnityEngine.Serialization;

/// <summary>
/// The manager of the submarine mode. Takes care off updating the game based on the input system. Also has references to all objects which
/// can be accessed via the unity inspector by dragging and dropping. Handles adaptivity calls with the VallelioAdaptivityManager.
/// </summary>
public class SubmarineGameManager : MonoBehaviour
{
    /// <summary>
    /// Unity editor reference to the visual notification emitter which display's the submarine's current state.
    /// </summary>
    [SerializeField]
    private SubmarineNotification submarineNotification;

    /// <summary>
    /// Database adaptivity connector.
    /// </summary>
    private VallelioAdaptivityManager adaptivityManager;

    /// <summary>
    /// Standard unity debug variable, prevents camera from running out of power.
    /// </summary>
    [SerializeField]
    private bool debug;

    /// <summary>
    /// The camera with the 3d character model attached to it.
    /// </summary>
    [SerializeField]
    private CustomizableCamera customCamera;

    /// <summary>
    /// Submarine headlight object.
    /// </summary>
    [SerializeField]
    private SubmarineLights submarineLights;

    /// <summary>
    /// Current lives backing field.
    /// </summary>
    private int livesLeft;

    /// <summary>
    /// The amount of lives lost.
    /// </summary>
    private int livesLost;

    /// <summary>
    /// The amount of time the playerneeded.
    /// </summary>
    private float timeNeeded;

    /// <summary>
    /// The backing field of the CameraCharge.
    /// </summary>
    private float cameraChargeLeft;

    /// <summary>
    /// A green material.
    /// </summary>
    [SerializeField]
    private Material greenMat;

    /// <summary>
    /// The player object which holds the submarine children.
    /// </summary>
    [SerializeField]
    private GameObject player;

    /// <summary>
    /// The starting point object for the submarine.
    /// </summary>
    [SerializeField]
    private GameObject spawn;

    /// <summary>
    /// The main submarine game camera.
    /// </summary>
    [SerializeField]
    private Camera playerCamera;

    /// <summary>
    /// Zooming camera used with the 2d modes.
    /// </summary>
    [SerializeField]
    private ZoomCamera2D zoomCamera;

    /// <summary>
    /// This is the 3d material which is used with lights on.
    /// </summary>
    [SerializeField]
    private Material normalSkyBoxMat;

    /// <summary>
    /// This is the 3d material which is used with lights off.
    /// </summary>
    [SerializeField]
    private Material darkerSkyBoxMat;

    /// <summary>
    /// The small ui element which displays how many lives the player has.
    /// </summary>
    [SerializeField]
    private LivesDisplay livesDisplay;

    /// <summary>
    /// A slider which displays how much camera is left.
    /// </summary>
    [SerializeField]
    private Slider cameraChargeSlider;

    /// <summary>
    /// The slider background, changes color with remaining charge.
    /// </summary>
    [SerializeField]
    private Image sliderBackground;

    /// <summary>
    /// The ui object which displays the checkpoints.
    /// </summary>
    [Serialization.FormerlySerializedAsAttribute("checkpointUICounter")]
    [SerializeField]
    private TextMeshProUGUI checkpointUiCounter;

    /// <summary>
    /// Amount of checkpoints already reached.
    /// </summary>
    private int checkpointsReached;

    /// <summary>
    /// The axis name text.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI axisUIName;

    /// <summary>
    /// Backing field for the property IsLightOn.
    /// </summary>
    private bool isLightOn;

    /// <summary>
    /// If the current item already was answered.
    /// </summary>
    private bool itemAlreadyAnswered;

    /// <summary>
    /// The run data.
    /// </summary>
    private SubmarineGameRunData runData;

    /// <summary>
    /// The current ability type, one of the four possible ones from AxisType.
    /// </summary>
    private AbilityType abilityType;

    /// <summary>
    /// The axis type for the game mode.
    /// </summary>
    [SerializeField]
    private AxisType axisType;

    /// <summary>
    /// Used to send and connect stage data with the adaptivity core.
    /// </summary>
    private StageGeneratorSub gen;

    /// <summary>
    /// The Record for the logging, used only when the adaptivity is enabled.
    /// </summary>
    private AdditionalDataRecord posRecord;

    /// <summary>
    /// Gets the instance of the Subamrine game manager singleton.
    /// </summary>
    public static SubmarineGameManager Instance
    {
        get;
        protected set;
    }

    /// <summary>
    /// Gets a value indicating whether the game is in debug mode. Is used with a check at camera and light toggling.
    /// </summary>
    public bool Debug
    {
        get { return this.debug; }
    }

    /// <summary>
    /// Gets or sets the amount of checkpoints reached that are needed to win.
    /// </summary>
    public int CheckpointsReached
    {
        get
        {
            return this.checkpointsReached;
        }

        set
        {
            this.checkpointsReached = value;
            this.checkpointUiCounter.text = string.Format("{0}/{1}", this.checkpointsReached, this.Checkpoints.Count);
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the headlights are on or off.
    /// </summary>
    public bool IsLightOn
    {
        get
        {
            return this.isLightOn;
        }

        set
        {
            this.isLightOn = value;

            // If the Axis type is XYZ we enable the skybox stuff.
            if (this.axisType == AxisType.XYZ)
            {
                // Changes the 3D skybox material.
                RenderSettings.skybox = value ? this.normalSkyBoxMat : this.darkerSkyBoxMat;
            }

            // Adds the camera culling mask property to either show the invisible terrain or not.
            int lightLayer = LayerMask.NameToLayer("VisibleOnlyWithoutLight");
            int playerLayer = LayerMask.NameToLayer("Player");
            // With the light on, every layer except "VisibleOnlyWithoutLight" is drawn. With it
            // off, only the player layer and that layer are drawn, which hides the rest of the
            // level.
            this.playerCamera.cullingMask = value ? ~(1 << lightLayer) : (1 << playerLayer) | (1 << lightLayer);
            this.submarineLights.IsOn = value;
        }
    }

    /// <summary>
    /// Gets or sets the axis type of the current game mode. Changes to the axis type will also modify the ability type connected to
    /// the game mode for the adaptivity.
    /// </summary>
    public AxisType AxisType
    {
        get
        {
            return this.axisType;
        }

        set
        {
            this.axisType = value;

            switch (this.axisType)
            {
                case AxisType.XY:
                    this.abilityType = AbilityType.SubmarineAxisXYTime;
                    break;

                case AxisType.XZ:
                    this.abilityType = AbilityType.SubmarineAxisXZTime;
                    break;

                case AxisType.ZY:
                    this.abilityType = AbilityType.SubmarineAxisZYTime;
                    break;

                case AxisType.XYZ:
                    this.abilityType = AbilityType.SubmarineAxisXYZTime;
                    break;

                default:
                    throw new InvalidOperationException("The submarine game mode does not support one dimensional AxisTypes.");

            }

            // The axis label is also rewritten when the language changes, through the subscription
            // made in Start.
            this.axisUIName.text = LanguageHelper.GetText(value.ToString());
            // runData must already exist when this setter runs; SetupRunData assigns it before it
            // sets AxisType.
            this.runData.AxisType = value;
        }
    }

    /// <summary>
    /// Gets a value indicating whether the camera is in use or moving currently.
    /// </summary>
    public bool IsUsingCamera
    {
        get;
        protected set;
    }

    /// <summary>
    /// Gets or sets a value used to wait for a second after reaching a checkpoint.
    /// </summary>
    public bool WaitAfterCheckpoint
    {
        get;
        set;
    }

    protected int NextTarget
    {
        get;
        set;
    }

    protected Background Reference
    {
        get;
        set;
    }

    protected int LivesLeft
    {
        get
        {
            return this.livesLeft;
        }

        set
        {
            this.livesLeft = value;

            this.livesDisplay.CurrentLives = this.livesLeft;
        }
    }

    protected float CameraChargeLeft
    {
        get
        {
            return cameraChargeLeft;
        }

        set
        {
            // Negative charge is stored as zero, but the slider receives the raw value. The slider
            // clamps it to its own minimum of 0.
            cameraChargeLeft = value < 0 ? 0 : value;

            // changes the slider value.
            this.cameraChargeSlider.value = value;

            // changes the color of the background.
            float percent = this.cameraChargeSlider.value / (this.runData.MaxCameraCharge + 1);
            // The divisor is max charge plus one, so a full bar never quite reaches pure green.
            // For example, with a max of 9 and a value of 9, percent is 0.9.
            this.sliderBackground.color = Color.Lerp(Color.red, Color.green, percent);
        }
    }

    protected List<Trackable> Checkpoints
    {
        get;
        set;
    }

    protected AudioManager Audio
    {
        get;
        set;
    }

    protected IngameMenuManager Menu
    {
        get;
        set;
    }

    protected bool Done
    {
        get;
        set;
    }

    /// <summary>
    /// Gets the spawn point game object.
    /// </summary>
    protected GameObject Spawn
    {
        get { return this.spawn; }
    }

    /// <summary>
    /// Gets the customizable camera reference.
    /// </summary>
    protected CustomizableCamera CustomCamera
    {
        get { return this.customCamera; }
    }

    /// <summary>
    /// Gets the player reference.
    /// </summary>
    protected GameObject Player
    {
        get
        {
            return this.player;
        }
    }

    /// <summary>
    /// Returns whether the adaptivity is enabled in the current session.
    /// </summary>
    /// <returns>
    /// If the adaptivity is enabled.
    /// </returns>
    public bool IsAdaptivityActive()
    {
        return this.runData.IsAdaptivityEnabled;
    }

    /// <summary>
    /// Loses a live.
    /// </summary>
    public void LoseLife()
    {
        this.Audio.PlaySound("lose");
        // The player respawns at the last checkpoint reached, or at the spawn while the first
        // checkpoint is still the target.
        Vector3 newPlayerPos = this.NextTarget == 0 ? this.Spawn.transform.position : this.Checkpoints[this.NextTarget - 1].transform.position;

        if (this.IsAdaptivityActive())
        {
            this.LogPosRecord(this.recordLifeLost);

            // A lost life is also an incorrect answer (student caused an "CollisionEnter").
            if (!this.itemAlreadyAnswered)
            {
                VallelioAdaptivityManager.Instance.SetItemOutcome(this.abilityType, AdaptivityItem.AnswerState.Incorrect);
                this.itemAlreadyAnswered = true;
            }
        }

        this.Player.transform.position = newPlayerPos;
        this.livesLost++;
        // The decrement goes through the LivesLeft setter, so the lives display updates before the
        // loss check.
        if (--this.LivesLeft <= 0)
        {
            this.Lose();
        }

        this.ChangeSubmarineNotificationMaterial(SubmarineNoficationEvent.LostLife);

    }

    /// <summary>
    /// Move the camera to focus on the current target (only in 3D Mode)
    /// </summary>
    public virtual void LookAtTargetInit()
    {
        if ((this.AxisType == AxisType.XYZ)
            && !this.CustomCamera.IsDoingAnimation
            && this.IsLightOn
            && (this.Checkpoints[this.NextTarget] != null))
        {
            this.CustomCamera.LookAt(this.Checkpoints[this.NextTarget].transform.position);
        }
    }

    /// <summary>
    /// Toggles the camera on and off.
    /// </summary>
    public virtual void ToggleCameraInit()
    {
        // An empty battery blocks only switching the light on; a light that is already on can
        // still be switched off.
        if (!this.IsLightOn && this.CameraChargeLeft <= 0 && !this.debug)
        {
            return;
        }

        if (this.AxisType == AxisType.XYZ) // Old 3D Behaviour
        {
            if (this.IsLightOn)
            {
                if (!this.IsUsingCamera)
                {
                    this.IsUsingCamera = true;
                    this.StartCoroutine(this.DeactivateCamera());
                }
            }
            else
            {
                this.IsLightOn = true;
                this.LogPosRecord(this.recordLightOn);
            }
        }
        else
        {
            // While the camera was turning, the player clicked the button
            // to toggle the flashlight. We're just going to ignore that.
            // You're welcome.
            if (this.IsUsingCamera)
            {
                // While a zoom animation is running, further toggle presses are dropped.
                return;
            }

            this.IsUsingCamera = true;

            // 2D behaviour
            if (!this.IsLightOn)
            {
                this.LogPosRecord(this.recordLightOn);
                this.IsLightOn = true;
                // Switching on sets the light before zooming out. Switching off waits for the
                // zoom-in to finish and then flips the light, so the terrain stays hidden until
                // the animation ends.
                this.StartCoroutine(this.ToggleZoomInit(-22f, false));
            }
            else
            {
                this.StartCoroutine(this.ToggleZoomInit(-5f, true));
            }
        }
    }

    /// <summary>
    /// Checks if this was the next target that need to be found.
    /// </summary>
    /// <param name="tracked">The tracked object.</param>
    /// <returns>True if this is the NextTarget.</returns>
    public bool CheckIfNextTarget(int tracked)
    {
        // A negative argument never matches, and after a win NextTarget is -1, so later hits are
        // ignored.
        if (tracked >= 0 && this.NextTarget == tracked)
        {
            this.Audio.PlaySound("win");
            // This starts the one-second pause during which SubmarineBasicMovement blocks
            // movement.
            this.StartCoroutine(this.PauseControls());

            this.CheckpointsReached++;

            // Hides the current spawn point if it is Checkpoint (0).
            this.Reference.IsActive = false;
            this.Reference.gameObject.GetComponent<Renderer>().enabled = false;

            // Changes the material of the 3D checkpoint.
            MeshRenderer renderer = this.Checkpoints[this.NextTarget].gameObject.GetComponent<MeshRenderer>();
            if (renderer != null)
            {
                renderer.material = this.greenMat;
            }

            // Changes the sprite color of the 2D checkpoint.
            SpriteRenderer visualSprite = this.Checkpoints[this.NextTarget].gameObject.GetComponent<SpriteRenderer>();
            if (visualSprite != null)
            {
                visualSprite.color = Color.green;
            }

            if (this.IsAdaptivityActive())
            {
                this.LogPosRecord("foundTarget");

                if (!this.itemAlreadyAnswered)
                {
                    // Reached the target means that the current item was correct.
                    this.adaptivityManager.SetItemOutcome(this.abilityType, AdaptivityItem.AnswerState.Correct);
                }
            }

            // Sets the next target of the player.
            if (++this.NextTarget >= this.Checkpoints.Count)
            {
                // Setting NextTarget to -1 marks the run as finished. Update stops reading
                // Checkpoints once Done is set by Win.
                this.NextTarget = -1;
                this.Win();
            }
            else
            {
                if (this.IsAdaptivityActive())
                {
                    // The adaptive item is an offset from the checkpoint just reached; only the
                    // first checkpoint is placed absolutely, in Start.
                    AdaptivityCheckpoint nextItem = this.NextAdaptivityCheckpoint();
                    // The answered flag is reset only after the next item is fetched, so each
                    // checkpoint reports exactly one outcome.
                    this.itemAlreadyAnswered = false;

                    Vector3 newOffset = new Vector3(nextItem.ItemXCoord, nextItem.ItemYCoord, nextItem.ItemZCoord);

                    // determine new target and add to the previous target
                    this.Checkpoints[this.NextTarget].transform.position = this.Checkpoints[this.NextTarget - 1].transform.position + newOffset;

                    // Make the hitboxes bigger or smaller.
                    if (this.runData.AxisType == AxisType.XYZ)
                    {
                        this.Checkpoints[this.NextTarget].GetComponent<SphereCollider>().radius = nextItem.SizeOfRadius;
                    }
                    else
                    {
                        this.Checkpoints[this.NextTarget].GetComponent<CircleCollider2D>().radius = nextItem.SizeOfRadius;
                    }
                }

                // Prepare the next Render.
                this.Reference = this.Checkpoints[this.NextTarget].gameObject.GetComponentInChildren<Background>();
                this.Reference.IsActive = true;

                this.Reference.gameObject.GetComponent<Renderer>().enabled = true;
                this.Checkpoints[this.NextTarget].gameObject.GetComponent<Renderer>().enabled = true;
            }

            // Hides previous reference point
            if (this.NextTarget - 2 == -1)
            {
                this.Spawn.gameObject.GetComponent<Renderer>().enabled = false;
            }
            else if (this.NextTarget - 2 >= 0)
            {
                this.Checkpoints[this.NextTarget - 2].gameObject.GetComponent<Renderer>().enabled = false;
            }

            // This also covers the inital win action.
            this.ChangeSubmarineNotificationMaterial(SubmarineNoficationEvent.ReachedCheckpoint);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Changes the submarine action indicator material.
    /// </summary>
    /// <param name="actionIndicator">The enum value which type of action happened.</param>
    public void ChangeSubmarineNotificationMaterial(SubmarineNoficationEvent actionIndicator)
    {
        if (!submarineNotification)
        {
            return;
        }

        this.submarineNotification.ChangeMaterial(actionIndicator);
    }

    /// <summary>
    /// Creates a new level or loads one if a path is submitted.
    /// </summary>
    protected virtual GameObject SetupLevel()
    {
        GameObject level = null;

        // With no level path, a random level is generated. That uses Reference, so Reference must
        // be set before this call.
        if (this.runData.LevelPath == null)
        {
            level = this.GenerateLevel();
            runData.LevelName = LanguageHelper.GetText("submarineGameManager_RandomLevel");
        }
        else
        {
            level = Instantiate(Resources.Load(this.runData.LevelPath)) as GameObject;
            runData.LevelName = level.GetComponentInChildren<LevelInfo>().LevelName;
        }

        return level;
    }

    /// <summary>
    /// Starts up the singleton and the level and the player.
    /// </summary>
    protected virtual void Start()
    {
        // Cache the singletons.
        this.Audio = AudioManager.Instance;
        this.Menu = IngameMenuManager.Instance;

        switch (this.AxisType)
        {
            case AxisType.XY:
                this.abilityType = AbilityType.SubmarineAxisXYTime;
                break;

            case AxisType.XZ:
                this.abilityType = AbilityType.SubmarineAxisXZTime;
                break;

            case AxisType.ZY:
                this.abilityType = AbilityType.SubmarineAxisZYTime;
                break;

            case AxisType.XYZ:
                this.abilityType = AbilityType.SubmarineAxisXYZTime;
                break;

            default:
                throw new InvalidOperationException("The submarine game mode only supports two dimensional AxisTypes.");
        }

        // To make sure the Axis Title gets changed if the language is changed
        // we make sure to subscribe to the Language change event here.
        PersistenceManager.Instance.OnLanguageChanged += this.UpdateAxisUIName;


        // A list which keeps track of the checkpoint targets. It is getting sorted before execution.
        this.Checkpoints = new List<Trackable>();

        // Hide the Spawn render at the game start.
        this.Reference = this.Spawn.GetComponentInChildren<Background>();
        // Reference starts as the spawn's Background, and GenerateLevel reads its scale to size
        // the offsets.
        this.Spawn.GetComponentInChildren<Background>().GetComponent<Renderer>().enabled = false;

        // Setup the level and checkpoints.
        this.SetupLevelAndCheckpoints();

        // Reset the score.
        CheckpointsReached = 0;
        // The first checkpoint is the initial target. In adaptive mode it is moved to the position
        // the adaptivity item requests.
        NextTarget = 0; // start with first checkpoint

        if (this.IsAdaptivityActive())
        {
            this.adaptivityManager = VallelioAdaptivityManager.Instance;

            // A missing ability defaults to 0, and a NaN value is replaced with 0 below.
            float currentPlayerAbilityValue = PersistenceAdaptivityManager.Instance.CurrentAbility(this.abilityType) ?? 0;
            UnityEngine.Debug.Log(this.abilityType.ToString());

            // Init session.
            currentPlayerAbilityValue = float.IsNaN(currentPlayerAbilityValue) ? 0 : currentPlayerAbilityValue;
            this.gen = new StageGeneratorSub(this.Reference.transform.lossyScale.x, this.AxisType);
            this.adaptivityManager.InitializeSession(this.abilityType, currentPlayerAbilityValue, this.gen);

            // Request items from adaptivity.
            AdaptivityCheckpoint nextItem = this.NextAdaptivityCheckpoint();
            Vector3 newCheckpointPos = new Vector3(nextItem.ItemXCoord, nextItem.ItemYCoord, nextItem.ItemZCoord);

            // Place the first checkpoint as requested by the adaptivity system.
            this.Checkpoints[this.NextTarget].transform.position = newCheckpointPos;
            if (this.runData.AxisType == AxisType.XYZ)
            {
                this.Checkpoints[this.NextTarget].GetComponent<SphereCollider>().radius = nextItem.SizeOfRadius;
            }
            else
            {
                this.Checkpoints[this.NextTarget].GetComponent<CircleCollider2D>().radius = nextItem.SizeOfRadius;
            }

            // Record init.
            this.posRecord = new AdditionalDataRecord();
            this.LogPosRecord("start");
        }

        // Render preparation
        this.Reference = this.Checkpoints[this.NextTarget].GetComponentInChildren<Background>();
        this.Reference.GetComponent<Renderer>().enabled = true;
        this.Checkpoints[this.NextTarget].GetComponent<Renderer>().enabled = true;
        this.Player.transform.position = this.Spawn.transform.position;
        this.Reference.IsActive = true;

        // The light starts off, and the setter also applies the dark culling mask and skybox.
        this.IsLightOn = false;
        this.IsUsingCamera = this.IsLightOn;


        // Rotate the submarine model to match the axis type.
        if (this.AxisType == AxisType.XY)
        {
        this.player.GetComponentInChildren<MeshFilter>().transform.localRotation = Quaternion.Euler(new Vector3(0,-180,0));
        }
        else if (this.AxisType == AxisType.XZ)
        {
            this.player.GetComponentInChildren<MeshFilter>().transform.localRotation = Quaternion.Euler(new Vector3(90,-90,90));
        }
        else if (this.AxisType == AxisType.ZY)
        {
            this.player.GetComponentInChildren<MeshFilter>().transform.localRotation = Quaternion.Euler(new Vector3(0,-90,0));
        }
        else if (this.AxisType == AxisType.XYZ)
        {
            this.player.GetComponentInChildren<MeshFilter>().transform.localRotation = Quaternion.Euler(new Vector3(0,0,0));
        }
        else
        {
            throw new InvalidEnumArgumentException("The AxisType " + this.AxisType + " is not supported!");
        }

        Audio.GameModeMutedSonification = false;
    }

    private void UpdateAxisUIName()
    {
        this.axisUIName.text = LanguageHelper.GetText(this.axisType.ToString());
    }

    // The handler is removed with the game, so a later language change does not reach it.
    private void OnDestroy()
    {
        PersistenceManager.Instance.OnLanguageChanged -= this.UpdateAxisUIName;
    }

    /// <summary>
    /// Loads any submitted data from the persistence layer.
    ///
    /// Has to override because of the specific submarine run data.
    /// </summary>
    protected virtual void SetupRunData()
    {
        this.runData = GameManager.Instance.RunDataToLoad as SubmarineGameRunData;

        if (this.runData == null)
        {
            this.runData = new SubmarineGameRunData();
        }
        else if (this.axisType != AxisType.XYZ)
        {
            if (this.runData.AxisType == AxisType.XY || this.runData.AxisType == AxisType.XZ || this.runData.AxisType == AxisType.ZY)
            {
                this.AxisType = runData.AxisType;
            }
        }

        runData.IsCanceledGame = false;

        this.livesDisplay.DefaultLives = this.runData.MaxLives;
        this.LivesLeft = this.runData.MaxLives;

        this.cameraChargeSlider.minValue = 0;
        this.cameraChargeSlider.maxValue = this.runData.MaxCameraCharge;
        this.CameraChargeLeft = this.runData.MaxCameraCharge;
    }

    /// <summary>
    /// Performs the camera draining logic.
    /// </summary>
    protected virtual void Update()
    {
        if (this.adaptivityManager != null)
        {
            this.adaptivityManager.ToggleGraphActivation();
        }

        this.timeNeeded += Time.deltaTime;

        if (this.IsLightOn)
        {
            this.ChangeSubmarineNotificationMaterial(SubmarineNoficationEvent.LightsOn);
            CameraChargeLeft -= Time.deltaTime;

            // When the charge runs out, the toggle is forced and the light turns off through the
            // normal path. In debug mode the light stays on with a charge of zero.
            if (CameraChargeLeft <= 0 && !debug)
            {
                CameraChargeLeft = 0;
                this.ToggleCameraInit();
            }
        }

        if (this.Menu.IsGamePlaying())
        {
            if (hInput.GetButtonDown("ToggleLight"))
            {
                this.ToggleCameraInit();
            }

            if (hInput.GetButtonDown("LookAtTarget"))
            {
                this.LookAtTargetInit();
            }

            if (Done)
            {
                return;
            }

            // Audio positions are measured from the current reference marker.
            Vector3 refPosition = this.Reference.transform.position;
            Vector3 playerPos = this.Player.transform.position - refPosition;
            Vector3 targetPos = this.Checkpoints[this.NextTarget].transform.position - refPosition;

            // In the 2D modes the screen's x and y are remapped into the 3D axes the sonification
            // expects. For example, in XZ the screen's y becomes z.
            if (this.axisType == AxisType.XZ)
            {
                playerPos = new Vector3(playerPos.x, 0, playerPos.y);
                targetPos = new Vector3(targetPos.x, 0, targetPos.y);
            }
            else if (this.axisType == AxisType.ZY)
            {
                playerPos = new Vector3(0, playerPos.y, playerPos.x);
                targetPos = new Vector3(0, targetPos.y, targetPos.x);
            }

            float refScale = this.Reference.transform.lossyScale.x;
            // Only the player position is clamped to the reference cube, at plus or minus half the
            // scale; the target position is not clamped.
            playerPos = new Vector3(
                Mathf.Clamp(playerPos.x, -refScale / 2, refScale / 2),
                Mathf.Clamp(playerPos.y, -refScale / 2, refScale / 2),
                Mathf.Clamp(playerPos.z, -refScale / 2, refScale / 2));
            this.Audio.UpdatePosition(Address.Player, playerPos, new Vector3(refScale, refScale, refScale), this.axisType);
            this.Audio.UpdatePosition(Address.Target, targetPos, new Vector3(refScale, refScale, refScale), this.axisType);
        }
    }

    /// <summary>
    /// Blocks the movement for one second after a checkpoint is reached.
    /// </summary>
    /// <returns>The click lock release.</returns>
    private IEnumerator PauseControls()
    {
        this.WaitAfterCheckpoint = true;

        // Give the player some time to turn their headlights off.
        yield return new WaitForSeconds(1f);

        this.WaitAfterCheckpoint = false;
    }

    /// <summary>
    /// Requests the next checkpoint values from the adaptivity database.
    /// </summary>
    /// <returns>The next checkpoint values from the database.</returns>
    private AdaptivityCheckpoint NextAdaptivityCheckpoint()
    {
        // request first fixed item
        AdaptivityCheckpoint nextItem = (AdaptivityCheckpoint)this.adaptivityManager.NextItem(this.abilityType);

        // randomly select side of reference point
        bool forceXgteZero = UnityEngine.Random.value > 0.5;
        bool forceYgteZero = UnityEngine.Random.value > 0.5;
        bool forceZgteZero = UnityEngine.Random.value > 0.5;

        bool denyItem = false;

        denyItem = CheckDenyItem(forceXgteZero, forceYgteZero, forceZgteZero, nextItem, denyItem);

        // perform adaptivityManager backtracking max. 3 items
        int counter = 0;
        // At most 3 replacement items are requested. If all of them are denied, the last one is
        // used anyway.
        while (denyItem && counter < 3)
        {
            nextItem = (AdaptivityCheckpoint)this.adaptivityManager.DenyItem(this.abilityType, nextItem);
            counter++;

            denyItem = CheckDenyItem(forceXgteZero, forceYgteZero, forceZgteZero, nextItem, denyItem);
        }

        return nextItem;
    }

    private bool CheckDenyItem(bool forceXgteZero, bool forceYgteZero, bool forceZgteZero, AdaptivityCheckpoint nextItem, bool denyItem)
    {
        // The incoming denyItem value is overwritten here, so only the coordinates decide the
        // result.
        denyItem = forceXgteZero ? nextItem.ItemXCoord <= 0 : nextItem.ItemXCoord >= 0;
        denyItem = forceYgteZero ? denyItem || nextItem.ItemYCoord <= 0 : denyItem || nextItem.ItemYCoord >= 0;
        denyItem = this.AxisType != AxisType.XYZ ? denyItem : forceZgteZero ? denyItem || nextItem.ItemZCoord <= 0 : denyItem || nextItem.ItemZCoord >= 0;
        return denyItem;
    }

    /// <summary>
    /// Changes the zoom level of the camera. Used with the 2d sonification
    /// </summary>
    /// <returns>The btn toggle zoom.</returns>
    /// <param name="destinationValue">Destination value.</param>
    /// <param name="flipLightValueAfterwards">If set to <c>true</c> flip light value afterwards.</param>
    private IEnumerator ToggleZoomInit(float destinationValue, bool flipLightValueAfterwards)
    {
        this.zoomCamera.ZoomCamera(destinationValue);
        yield return null;

        while (this.zoomCamera.IsDoingAnimation)
        {
            yield return null;
        }

        this.IsUsingCamera = false;
        if (flipLightValueAfterwards)
        {
            this.IsLightOn = !this.IsLightOn;
        }
    }

    /// <summary>
    /// Resets the camera. Used with 3D sonification.
    /// </summary>
    /// <returns>The button click lock.</returns>
    private IEnumerator DeactivateCamera()
    {
        while (this.CustomCamera.IsDoingAnimation)
        {
            yield return null;
        }

        this.CustomCamera.ResetLook();

        while (this.CustomCamera.IsDoingAnimation)
        {
            yield return null;
        }

        this.IsLightOn = false;
        this.IsUsingCamera = false;
    }

    /// <summary>
    /// Wins the game.
    /// </summary>
    private void Win()
    {
        this.Done = true;
        float bestHighscore = PersistenceManager.Instance.GetHighScoreForCurrentProfile(this.runData);
        float highscore = PersistenceManager.Instance.GetHighScore(this.runData); // overall

        if (this.IsAdaptivityActive())
        {
            this.adaptivityManager.FinishSession(this.abilityType);

            // negative time needed, because more time takes -> worse achievement
            PersistenceManager.Instance.CheckAchievementsForGame(AchievementType.Submarine, timeNeeded * -1);
        }

        this.runData.SetValues(this.timeNeeded, this.livesLost, this.CameraChargeLeft);
        PersistenceManager.Instance.SendResult(runData);

        string highscoreText = "";

        if (this.runData.IsCampaignLevel)
        {
            this.runData.OnCampaignLevelCompleted();
            highscoreText = LanguageHelper.GetText("game_CampaignCompleted");
        }
        else if (this.timeNeeded < bestHighscore)
        {
            if (this.timeNeeded < highscore)
            {
                highscoreText = LanguageHelper.GetText("game_HighScoreNew");
            }
            else
            {
                highscoreText = LanguageHelper.GetText("game_PersonalHighScoreNew");
            }
        }
        else
        {
            highscoreText = LanguageHelper.GetText("game_HighScoreValue", Math.Round(bestHighscore, 2).ToString()) + "s";
        }

        IngameMenuManager.Instance.DeclareGameOver(
            LanguageHelper.GetText("game_GameOver"),
            LanguageHelper.GetText("game_TimeNeeded", Math.Round(timeNeeded, 2) + "s", highscoreText));
    }

    /// <summary>
    /// Loses the game by declaring gameover.
    /// </summary>
    private void Lose()
    {
        this.Done = true;
        if (this.IsAdaptivityActive())
        {
            this.adaptivityManager.FinishSession(this.abilityType);

            // Send level with unfinished status to persistence
            this.runData.IsCanceledGame = true;
            this.runData.SetValues(this.timeNeeded, this.livesLost, this.CameraChargeLeft);
            PersistenceManager.Instance.SendResult(this.runData);
        }

        this.Menu.DeclareGameOver(
            LanguageHelper.GetText("game_GameOver"),
            LanguageHelper.GetText("game_CampaignNotCompleted"), true);
    }

    /// <summary>
    /// Initializes the singleton.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            // Only the duplicate component is destroyed, not its GameObject; SetupRunData still
            // runs below on the duplicate too.
            Destroy(this);
        }

        // Run data is loaded in Awake so that it exists before any Start, including the AxisType
        // setter.
        this.SetupRunData();
    }

    private float GetRandomValidReferenceValue(float referenceSize)
    {
        // The reference size must be at least 4. The offset magnitude is drawn from 1 up to size/2
        // - 0.5, with a random sign. For example, a size of 10 gives a range of 1 to 4.5.
        if (referenceSize / 2 < 2)
        {
            throw new Exception("Reference size is too small");
        }

        float referenceValue = UnityEngine.Random.Range(1, referenceSize / 2 - 0.5f);

        return UnityEngine.Random.Range(0, 2) != 0 ? -1 * referenceValue : referenceValue;
    }

    private GameObject GenerateLevel()
    {
        string path = this.AxisType == AxisType.XYZ ? "3D" : "2D";
        GameObject level = Instantiate(Resources.Load("Prefabs/Levels/RandomLevel")) as GameObject;
        float refSize = this.Reference.transform.lossyScale.x;

        List<GameObject> checkpoints = new List<GameObject>();

        for (int i = 0; i < 4; i++)
        {
            GameObject checkpoint = Instantiate(Resources.Load("Prefabs/" + path + "/Checkpoint"), level.transform) as GameObject;
            checkpoint.gameObject.name = "Checkpoint (" + i + ")";
            checkpoint.GetComponent<Trackable>().Number = i;
            checkpoints.Add(checkpoint);
        }

        GameObject target = Instantiate(Resources.Load("Prefabs/" + path + "/Target"), level.transform) as GameObject;

        level.transform.position = Vector3.zero;

        float x = this.GetRandomValidReferenceValue(refSize);
        float y = this.GetRandomValidReferenceValue(refSize);
        float z = this.GetRandomValidReferenceValue(refSize);

        // The chain is built from relative offsets: the spawn, then 4 checkpoints, then the
        // target. In 2D modes z is ignored.
        checkpoints[0].transform.position = new Vector3(x, y, this.AxisType == AxisType.XYZ ? z : 0) + this.Spawn.transform.position;

        for (int i = 1; i < checkpoints.Count; i++)
        {
            x = this.GetRandomValidReferenceValue(refSize);
            y = this.GetRandomValidReferenceValue(refSize);
            z = this.GetRandomValidReferenceValue(refSize);

            checkpoints[i].transform.position = new Vector3(x, y, this.AxisType == AxisType.XYZ ? z : 0) + checkpoints[i - 1].transform.position;
        }

        x = this.GetRandomValidReferenceValue(refSize);
        y = this.GetRandomValidReferenceValue(refSize);
        z = this.GetRandomValidReferenceValue(refSize);

        target.transform.position = new Vector3(x, y, this.AxisType == AxisType.XYZ ? z : 0) + checkpoints.Last().transform.position;

        return level;
    }

    /// <summary>
    /// Creates a level with checkpoints and assigns to them the number (a random one if its auto-made)
    /// </summary>
    private void SetupLevelAndCheckpoints()
    {
        // create a new random level or load the given one
        GameObject level = this.SetupLevel();

        // Any Trackable below the level is collected, including the Target if it carries one.
        this.Checkpoints = level.GetComponentsInChildren<Trackable>().ToList();

        foreach (var a in this.Checkpoints)
        {
            int counter = 0;

            foreach (var b in this.Checkpoints)
            {
                if (a.Number == b.Number)
                {
                    counter++;
                }
            }

            // Duplicate numbers are rejected before sorting. Gaps are allowed and are closed by
            // the renumbering below.
            if (counter > 1)
            {
                throw new Exception("Invalid List of checkpoints.");
            }
        }

        if (!this.Checkpoints.Any())
        {
            throw new Exception("Invalid List of checkpoints, empty");
        }

        // sorts by Trackable.Number
        this.Checkpoints.Sort((a, b) => Math.Sign(a.Number.CompareTo(b.Number)));

        // renumber checkpoints to ensure list is always complete
        for (int i = 0; i < this.Checkpoints.Count; i++)
        {
            this.Checkpoints[i].Number = i;
        }
    }

    /// <summary>
    /// Logs additional data with the adaptivity backend.
    /// </summary>
    /// <param name="reason">One of the predefined values.</param>
    private void LogPosRecord(string reason)
    {
        if (this.IsAdaptivityActive())
        {
            Vector3 playerPos = this.player.transform.localPosition;
            // Offsets are measured from the last checkpoint reached, or from the origin before the
            // first one.
            Vector3 lastCheckpointPos = this.NextTarget > 0 ? this.Checkpoints[this.NextTarget - 1].transform.localPosition : Vector3.zero;
            Vector3 refScale = this.Checkpoints[this.NextTarget].transform.lossyScale;

            Vector3 playerPosToRefPos = playerPos - lastCheckpointPos;
            Vector3 playerPosToTargetPos = this.Checkpoints[this.NextTarget].transform.localPosition - playerPos;

            // Both offsets are scaled per axis by the target's world scale.
            playerPosToRefPos = new Vector3(playerPosToRefPos.x * refScale.x, playerPosToRefPos.y * refScale.y, playerPosToRefPos.z * refScale.z);
            playerPosToTargetPos = new Vector3(playerPosToTargetPos.x * refScale.x, playerPosToTargetPos.y * refScale.y, playerPosToTargetPos.z * refScale.z);

            this.posRecord.SpecialDataDescriptor = reason;
            VallelioAdaptivityManager.Instance.LogRecord(this.abilityType, this.posRecord.LogPositions(playerPosToTargetPos, playerPosToRefPos, true));

            // Each log entry uses a new record, so data is never carried over between entries.
            this.posRecord = new AdditionalDataRecord();
        }
    }

    /// <summary>
    /// Recording String for losing a life.
    /// </summary>
    private string recordLifeLost = "lifeLost";

    /// <summary>
    /// Recording String for turning on the light.
    /// </summary>
    private string recordLightOn = "lightOn";
}
