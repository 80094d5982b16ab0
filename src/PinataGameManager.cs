/*
 * Runs the pinata minigame as a per-frame state machine in Update. The blindfold intro leads to
 * Spawn, which picks a target value in [-1, 1] (from the adaptivity pool or at random) and places
 * the sound target. Select waits for Submit, Reveal spawns the pinata and starts the swing
 * coroutine, Waiting lets Submit skip that coroutine, and NextRound checks for game over before
 * returning to Spawn. Positions are compared as normalized values, where ±1 corresponds to half
 * the reference object's scale. Score and round changes go through property setters that fire
 * events for the score text and round slider, so those events must exist before either setter
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using AdaptivityCore;
using AdaptivityCore.AdaptivityCore.Persistence;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Main class of the Pinata Minigame.<br />
/// Controls flow of the game and is responsible for generating the Pinata Stage for the next round and calculating the score of the round.
/// </summary>
public class PinataGameManager : MonoBehaviour
{
    #region singleton
    /// <summary>
    /// Set by the first instance's Awake; a later duplicate destroys only its own component, not
    /// its GameObject.
    /// </summary>
    public static PinataGameManager Instance {get; private set;}
    #endregion singleton

    [Header("UI Elements")]
    [SerializeField]
    private Animator blindfoldingAnim;
    [SerializeField]
    private GameObject postProcessing;
    [SerializeField]
    private SmoothDeltaSlider roundSlider;
    [SerializeField]
    private GameObject eventsystem;

    [SerializeField]
    [Tooltip("Text that will be used to display the player's score.")]
    private IntDeltaText scoreText;

    [SerializeField]
    private TMPro.TextMeshProUGUI axisUIName;

    private PinataCameraControl cameraControl;

    [Header("Gameobjects")]
    [SerializeField]
    private GameObject bat;
    [SerializeField]
    private PinataController pinataController;

    /// <summary>
    /// The game ends once CurrentRound reaches this value; it is also the round slider's maximum
    /// and the total passed to SetValues.
    /// </summary>
    [SerializeField]
    private int maxRounds = 10;
    [Header("Game Modifiers")]
    [SerializeField]
    private bool advancedScore;

    [Header("Game Info")]
    [SerializeField]
    private float targetValue;
    [SerializeField]
    private int score;
    private PinataStage currentStage;
    /// <summary>
    /// Result of the last CheckHit. It is reset to false in NextRound, so the Select frames of the
    /// next round add nothing to hits.
    /// </summary>
    private bool targetHit;
    private Vector3 selectedPosition;
    private Vector3 targetPosition;
    /// <summary>
    /// The player's selection on the same normalized scale as targetValue, set by CheckHit.
    /// </summary>
    private float selectedValue;
    /// <summary>
    /// Signed difference selectedValue minus targetValue; its sign decides which side a near-miss
    /// pinata is pushed to.
    /// </summary>
    private float hitDistanceValue;
    private AudioManager audioManager;
    private Transform player;
    private Transform reference;
    /// <summary>
    /// Set by SkipReplay so that NextRound moves on without waiting for the camera switch; cleared
    /// at each Spawn.
    /// </summary>
    private bool skippingReveal;
    private float currentRound;

    /// <summary>
    /// current value of rounds played
    /// </summary>
    public float CurrentRound
    {
        get => currentRound;
        set
        {
            currentRound = value;
            OnRoundChanged.Invoke(value);
        }
    }
    /// <summary>
    /// Event triggering on current round change.
    /// </summary>
    public UnityFloatEvent OnRoundChanged { get; private set; }
    /// <summary>
    /// Counts the rounds that were hits; reported together with maxRounds and score at game over.
    /// </summary>
    private int hits;

    /// <summary>
    /// current score of the player
    /// </summary>
    public int Score
    {
        get => score;
        set
        {
            score = value;
            OnScoreChanged.Invoke(value);
        }
    }
    public UnityIntEvent OnScoreChanged { get; private set; }
    /// <summary>
    /// Waiting stands apart at 10 and is entered only by the swing coroutine.
    /// </summary>
    public enum PinataGameState { Intro, Spawn, Select, Reveal, NextRound, Waiting = 10 }
    public PinataGameState GameState { get; private set; }
    private Coroutine swingAnimation;
    private bool done;
    private PinataRunData runData;
    private AbilityType activeAbilityType;
    /// <summary>
    /// Created in LoadAdaptivity and replaced in EndRound, so each round logs into a fresh record.
    /// </summary>
    private AdditionalDataRecord posRecord;

    public GameObject Pinata { get; set; }
    public float Tolerance { get; private set; }
    public AxisType AxisType => runData.AxisType;

    /// <summary>
    /// Reads the selection and tests it against the target. With adaptivity on, it reports success
    /// or failure and logs the selected and target positions, then moves to Reveal. Update calls it
    /// on Submit during Select.
    /// </summary>
    public void SubmitPosition()
    {
        SetSelectedPosition();
        targetHit = CheckHit();

        if (runData.IsAdaptivityEnabled)
        {
            
            VallelioAdaptivityManager.Instance.SetItemOutcome(
                activeAbilityType,
                targetHit ? AdaptivityItem.AnswerState.Success : AdaptivityItem.AnswerState.Fail);

            // Rebuilds the selection as a one-axis vector, negated on X and Y in the same way
            // targetPosition is built in Spawn, so both logged vectors share one sign convention.
            // On X, the player's z drives the x component.
            Vector3 selected = new Vector3();
            switch (AxisType)
            {
                case AxisType.X:
                    selected.x = -selectedPosition.z;
                    break;
                case AxisType.Y:
                    selected.y = -selectedPosition.y;
                    break;
                case AxisType.Z:
                    selected.z = selectedPosition.z;
                    break;
                default:
                    break;
            }

            if (posRecord != null)
            {
                posRecord.SpecialDataDescriptor = "hit";
                VallelioAdaptivityManager.Instance.LogRecord(activeAbilityType, 
                    posRecord.LogPositions(selected,
                                           targetPosition,
                                           true));
            }
        }

        GameState = PinataGameState.Reveal;
    }

    /// <summary>
    /// Skipping is refused on the last round, so the final swing plays out before NextRound ends
    /// the game.
    /// </summary>
    public void SkipReplay()
    {
        if(currentRound < maxRounds)
        {
            skippingReveal = true;
            if(swingAnimation != null)
            {
                // Stopping the coroutine keeps it from calling EndRound a second time after the
                // direct call below.
                StopCoroutine(swingAnimation);
            }
            cameraControl.CancelCameraSwitch();
            GetComponent<BatController>().ResetBatAnimator();

            roundSlider.SkipAnimation();
            EndRound();
        }
    }

    /// <summary>
    /// Creates the score and round events and wires them to the score text and round slider before
    /// loading run data, ahead of any Start that subscribes to them.
    /// </summary>
    protected virtual void Awake()
    {
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
            Destroy(this);

        if (OnScoreChanged == null)
        {
            OnScoreChanged = new UnityIntEvent();
            OnScoreChanged.AddListener(scoreText.SetNumber);
        }
        if (OnRoundChanged == null)
        {
            OnRoundChanged = new UnityFloatEvent();
            OnRoundChanged.AddListener(roundSlider.SetValue);
        }

        SetupRunData();
    }

    /// <summary>
    /// Reference's lossyScale converts between world positions and normalized values throughout.
    /// Sonification stays muted until the first Spawn.
    /// </summary>
    void Start()
    {
        cameraControl = GetComponent<PinataCameraControl>();

        audioManager = AudioManager.Instance;
        audioManager.GameModeMutedSonification = true;

        player = GameObject.FindGameObjectWithTag("Player").transform;
        reference = GameObject.FindGameObjectWithTag("Reference").transform;

        roundSlider.GetComponent<Slider>().maxValue = maxRounds;

        if (runData.IsAdaptivityEnabled)
        {
            LoadAdaptivity();
        }

        axisUIName.text = LanguageHelper.GetText(AxisType.ToString());
        PersistenceManager.Instance.OnLanguageChanged += UpdateAxisUIName;
    }

    private void UpdateAxisUIName()
    {
        axisUIName.text = LanguageHelper.GetText(AxisType.ToString());
    }

    // The handler is removed with the game, so a later language change does not reach it.
    private void OnDestroy()
    {
        PersistenceManager.Instance.OnLanguageChanged -= UpdateAxisUIName;
    }
    /// <summary>
    /// Falls back to a default PinataRunData when the game manager holds no run data or data of
    /// another type. The run's tolerance applies until an adaptive stage replaces it.
    /// </summary>
    private void SetupRunData()
    {
        runData = GameManager.Instance.RunDataToLoad as PinataRunData;
        if(runData == null)
        {
            runData = new PinataRunData();
        }

        runData.IsCanceledGame = false;
        Tolerance = runData.Tolerance;
    }

    /// <summary>
    /// Maps the run's axis to its ability, using PinataAll when no axis matches. It then starts an
    /// adaptivity session seeded with the stored ability value (or 0), with StageGeneratorPinata
    /// building the stage pool.
    /// </summary>
    private void LoadAdaptivity()
    {
        activeAbilityType = AbilityType.PinataAll;
        switch (AxisType)
        {
            case AxisType.X:
                activeAbilityType = AbilityType.PinataX;
                break;
            case AxisType.Y:
                activeAbilityType = AbilityType.PinataY;
                break;
            case AxisType.Z:
                activeAbilityType = AbilityType.PinataZ;
                break;
            default:
                break;
        }

        float currentParam = PersistenceAdaptivityManager.Instance.CurrentAbility(activeAbilityType) ?? 0;

        VallelioAdaptivityManager.Instance.InitializeSession(activeAbilityType,
            currentParam,
            new StageGeneratorPinata());
        posRecord = new AdditionalDataRecord();
    }

    private void Update()
    {
        if (runData.IsAdaptivityEnabled)
        {
            VallelioAdaptivityManager.Instance.ToggleGraphActivation();
        }

        //disable Eventsystem when ESC-Menu is open
        eventsystem.SetActive(IngameMenuManager.Instance.IsGamePlaying());

        // Nothing advances while the in-game menu reports that the game is not playing, or after
        // GameOver has set done.
        if (done || !IngameMenuManager.Instance.IsGamePlaying())
            return;

        switch (GameState)
        {
            case PinataGameState.Intro:
                blindfoldingAnim.SetBool("blindfold", true);
                var blindfoldState = blindfoldingAnim.GetCurrentAnimatorStateInfo(0);
                // Intro ends when layer 0 is in the blindfolding state at 99% or more of its
                // normalized time.
                if (blindfoldState.IsName("blindfolding") && blindfoldState.normalizedTime >= 0.99f)
                {
                    postProcessing.SetActive(true);
                    GameState = PinataGameState.Spawn;
                }
                break;

            case PinataGameState.Spawn:
                cameraControl.CancelCameraSwitch();
                skippingReveal = false;
                audioManager.GameModeMutedSonification = false;

                if (runData.IsAdaptivityEnabled)
                {
                    LoadStage();
                }
                else
                {
                    targetValue = Random.Range(-1.0f, 1.0f);
                }

                // Goes through the setter, so the round slider animates; the first Spawn sets it
                // to 1.
                CurrentRound++;

                // Scales the target by half the reference size, negated on X and Y. For example,
                // targetValue 0.5 with scale.x 4 gives x = -1.
                switch (AxisType)
                {
                    case AxisType.X:
                        targetPosition = new Vector3(-targetValue * reference.lossyScale.x/2, 0, 0);
                        audioManager.UpdatePosition(Address.Target, targetPosition, reference.lossyScale, AxisType);
                        break;
                    case AxisType.Y:
                        targetPosition = new Vector3(0, -targetValue * reference.lossyScale.y/2, 0);
                        audioManager.UpdatePosition(Address.Target, targetPosition, reference.lossyScale, AxisType);
                        break;
                    case AxisType.Z:
                        targetPosition = new Vector3(0, 0, targetValue * reference.lossyScale.z/2);
                        audioManager.UpdatePosition(Address.Target, targetPosition, reference.lossyScale, AxisType);
                        break;
                    default:
                        break;
                }

                GameState = PinataGameState.Select;
                break;

            case PinataGameState.Select:
                // If Submit arrived this frame, SubmitPosition has already set targetHit, so a hit
                // round adds exactly one to hits here. From the next frame the state is Reveal.
                if (hInput.GetButtonDown("Submit"))
                {
                    SubmitPosition();
                }
                
                hits += targetHit ? 1 : 0;
                break;

            // Runs for a single frame, because the coroutine switches GameState to Waiting before
            // its first yield.
            case PinataGameState.Reveal:
                audioManager.GameModeMutedSonification = true;
                cameraControl.StartCameraSwitch();
                SpawnPinata();
                swingAnimation = StartCoroutine(SwingAnimationPlaceholder());
                break;

            case PinataGameState.Waiting:
                if (hInput.GetButtonDown("Submit"))
                {
                    SkipReplay();
                }
                break;

            case PinataGameState.NextRound:
                if (!done)
                {
                    // && binds tighter than ||, so a campaign run ends once its score target is
                    // met, and any run ends after maxRounds rounds.
                    if (runData.IsCampaignLevel && score >= runData.ScoreToReach || CurrentRound >= maxRounds)
                    {
                        // GameOver sets done, so Update returns early from the next frame on, even
                        // though the code below still runs in this frame.
                        GameOver();
                    }
                }

                targetHit = false;
                if (!skippingReveal && !cameraControl.CameraSwitchActive)
                {
                    cameraControl.StartCameraSwitch();
                }
                
                // Waits until the camera switch is 90% done, unless the reveal was skipped, then
                // removes the pinata and starts the next round.
                if (cameraControl.SwitchAnimationProgress >= 0.9F || skippingReveal)
                {
                    pinataController.CleanUp();

                    GameState = PinataGameState.Spawn;
                }
                break;
        }
    }

    /// <summary>
    /// Draws the next adaptive item, denying it and drawing again while its target lies within 0.1
    /// of the previous stage's target, so consecutive rounds differ. The chosen stage then sets
    /// tolerance and target.
    /// </summary>
    private void LoadStage()
    {
        // get Adaptive Item
        AdaptivityItem adaptiveItem = VallelioAdaptivityManager.Instance.NextItem(activeAbilityType);
        PinataStage nextStage = (PinataStage)adaptiveItem.Stage;

        if(currentStage != null)
        {
            while (Mathf.Abs(nextStage.TargetValue - currentStage.TargetValue) < 0.1f)
            {
                VallelioAdaptivityManager.Instance.DenyItem(activeAbilityType,
                    adaptiveItem);
                adaptiveItem = VallelioAdaptivityManager.Instance.NextItem(activeAbilityType);
                nextStage = (PinataStage)adaptiveItem.Stage;
            }
        }

        currentStage = nextStage;

        Tolerance = this.currentStage.Tolerance;
        targetValue = currentStage.TargetValue;
    }

    private void SetSelectedPosition()
    {
        // On Y, the selection comes from OneDimensionalMovement rather than from the player
        // transform.
        if (AxisType == AxisType.Y)
        {
            selectedPosition = Vector3.zero;
            // Simplifies to 2 * YValuePos - 1, mapping 0..1 onto -1..1; for example, YValuePos
            // 0.75 gives 0.5.
            selectedPosition.y = -(1 - GetComponent<OneDimensionalMovement>().YValuePos - 0.5f) * 2;
            UnityEngine.Debug.Log("selectedPosition: " +
                selectedPosition.y + "Target: " + targetValue);
        }
        else
        {
            selectedPosition = player.localPosition;
        }
    }

    /// <summary>
    /// Off the Y axis, a hit places the pinata at the selection. A near miss is moved away from the
    /// selection so that it sits exactly 0.2 from it (0.35 on Y). For example, with target 0.4,
    /// selection 0.5 and tolerance 0.05, the distance of 0.1 misses and the pinata spawns at 0.3.
    /// On Y, values are negated and a hit spawns at the target.
    /// </summary>
    private void SpawnPinata()
    {
        float minSpawnDistance = 0.2f; // the closer the pinata spawns to the hit distance, the larger this number should be
        float minSpawnDistanceY = 0.35f;
        if(AxisType != AxisType.Y)
        {
            if (targetHit)
            {
                pinataController.SpawnPinata(selectedValue);
            }
            else if(!targetHit && Mathf.Abs(hitDistanceValue) < minSpawnDistance)
            {
                pinataController.SpawnPinata(targetValue - Mathf.Sign(hitDistanceValue) * (minSpawnDistance - Mathf.Abs(hitDistanceValue)));
            }
            else
            {
                pinataController.SpawnPinata(targetValue);
            }
        }
        else
        {
            if(!targetHit && Mathf.Abs(hitDistanceValue) < minSpawnDistanceY)
            {
                UnityEngine.Debug.Log("TargetNotHit & hit Distance < actualTolerance");
                pinataController.SpawnPinata(-targetValue + Mathf.Sign(hitDistanceValue) * (minSpawnDistanceY - Mathf.Abs(hitDistanceValue)));
            }
            else
            {
                UnityEngine.Debug.Log("Normal Target");
                pinataController.SpawnPinata(-targetValue);
            }
        }
    }

    /// <summary>
    /// Converts the selection to the normalized scale. On X and Z it is the player's local z
    /// divided by half the reference scale (scale 10 and z 2.5 give 0.5); on Y it is already
    /// normalized.
    /// </summary>
    private bool CheckHit()
    {
        switch (AxisType)
        {
            case AxisType.X:
                selectedValue = selectedPosition.z / reference.lossyScale.x * 2;
                break;
            case AxisType.Y:
                selectedValue = selectedPosition.y;
                break;
            case AxisType.Z:
                selectedValue = selectedPosition.z / reference.lossyScale.z * 2;
                break;
            default:
                break;
        }

        hitDistanceValue = selectedValue - targetValue;
        // For example, tolerance 0.3, target 0.2 and selection 0.5 give a distance of 0.3, which
        // still counts as a hit.
        return Mathf.Abs(hitDistanceValue) <= Tolerance + 0.001f; // the 0.001f is added because we had floating point inaccuracy; it's necessary to fix it.
    }
    /// <summary>
    /// Puts the game in Waiting, swings the bat and moves the camera, waits an extra second after a
    /// miss, then ends the round. SkipReplay may stop it before it finishes.
    /// </summary>
    private IEnumerator SwingAnimationPlaceholder()
    {
        GameState = PinataGameState.Waiting;
        if (AxisType == AxisType.Y)
        {
            yield return new WaitForSeconds(1f);
            Vector3 spawnPosY = targetHit ? pinataController.CalcSpawnPosition(-targetValue) : pinataController.CalcSpawnPosition(-selectedValue);
            // Pushes the bat's aim point 5 units past the spawn point along the direction from the
            // bat to the spawn point.
            spawnPosY += (spawnPosY - bat.transform.position).normalized * 5f;
            GetComponent<BatController>().UseBat(spawnPosY);
            cameraControl.FollowObject(bat.transform, 0.7f);
            yield return new WaitForSeconds(1f);
            cameraControl.FollowObject(Pinata.transform.GetChild(1).transform, 1f);
        }
        else
        {
            yield return new WaitForSeconds(.4f);
            GetComponent<BatController>().UseBat(Vector3.zero);
            yield return new WaitForSeconds(1.1f);
            cameraControl.StartCameraFocus(Pinata.transform.position);
            yield return new WaitForSeconds(.5f);
        }

        if (!targetHit)
        {
            yield return new WaitForSeconds(1f);
        }

        EndRound();
    }

    /// <summary>
    /// Common end of a round, reached from the swing coroutine or from SkipReplay. Score's setter
    /// fires OnScoreChanged for the score text.
    /// </summary>
    private void EndRound()
    {
        if(targetHit)
            audioManager.PlaySound("win");
        else
            audioManager.PlaySound("lose");

        Score += CalcScore();
        GameState = PinataGameState.NextRound;
        if (runData.IsAdaptivityEnabled)
        {
            posRecord = new AdditionalDataRecord();
        }
    }

    /// <summary>
    /// A miss scores 0 and a plain hit 100. In advanced mode the inner term equals 1 - d/T; it is
    /// scaled by 1.1, capped at 1, and mapped to 50..100. For example, T 0.3 and d 0.15 give 0.55,
    /// so 77. Distances up to T/11 score the full 100.
    /// </summary>
    private int CalcScore()
    {
        int pinataAmount = 50; // amount of moons that the pinata drops
        if (advancedScore && targetHit)
        {
            return (int)((Mathf.Min(Mathf.Clamp01(1 - Mathf.Abs(selectedValue - targetValue) / (Tolerance / 2) / 2) * 1.1f, 1.0f) * pinataAmount) + pinataAmount);
        }
        else if (!targetHit)
        {
            return 0;
        }
        else
        {
            return 100;
        }
    }

    /// <summary>
    /// Reads both high scores before SendResult reports this run, then picks a campaign or
    /// high-score message. gameNotCompleted is true only for a campaign run that fell short of its
    /// target.
    /// </summary>
    private void GameOver()
    {
        done = true;

        float currentHS = PersistenceManager.Instance.GetHighScoreForCurrentProfile(runData);
        float totalHS  = PersistenceManager.Instance.GetHighScore(runData);

        if (runData.IsAdaptivityEnabled)
        {
            VallelioAdaptivityManager.Instance.FinishSession(activeAbilityType);
            PersistenceManager.Instance.CheckAchievementsForGame(AchievementType.Pinata, Score);
        }
        runData.SetValues(hits, maxRounds, score);
        PersistenceManager.Instance.SendResult(runData);

        string message = "";
        bool gameNotCompleted = false;
        if (runData.IsCampaignLevel)
        {
            if (score >= runData.ScoreToReach)
            {
                runData.OnCampaignLevelCompleted.Invoke();
                message = LanguageHelper.GetText("game_CampaignCompleted");
            }
            else
            {
                gameNotCompleted = true;
                message = LanguageHelper.GetText("game_CampaignNotCompleted");
            }
        }
        else if (score > currentHS)
        {
            // The profile best has already been beaten here; also beating the overall best shows
            // the stronger message.
            if(score > totalHS)
               message = LanguageHelper.GetText("game_HighScoreNew");
            else
                message = LanguageHelper.GetText("game_PersonalHighScoreNew");
        }
        else
        {
            message = LanguageHelper.GetText("game_HighScoreValue", new string[] { currentHS.ToString() });
        }
        IngameMenuManager.Instance.DeclareGameOver(LanguageHelper.GetText("game_GameOver"), LanguageHelper.GetText("game_Score", new string[] { score.ToString(), message }), gameNotCompleted);
    }
}
