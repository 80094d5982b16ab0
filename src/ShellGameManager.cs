/*
 * Runs one shell-game session as a state machine stepped each frame in Update. Intro waits out a
 * start delay and spawns shells, Spawn waits for the spawner and starts the shuffler, Shuffle
 * waits for it to stop, Select moves a highlight and scores the pick, and Reveal and NextRound
 * count down before rebuilding the table or ending the game. Round sizes come either from an
 * adaptivity stage or from random counts for the run's axis type. Mouse hover events and an
 * Android confirm button feed the shared selectedShell and hasConfirmedValidShell fields, which
 * Select reads. Start must load runData before anything reads AxisType or the adaptivity flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AdaptivityCore;
using AdaptivityCore.AdaptivityCore.Persistence;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

/// <summary>
/// This script manages the overall game flow of the shell game minigame.
/// </summary>
public class ShellGameManager : MonoBehaviour
{

    /// <summary>
    /// Phases run Intro, Spawn, Shuffle, Select, Reveal, then NextRound back to Spawn for each
    /// further round. Reveal switches to GameOver instead when a campaign score target is met or no
    /// lives remain.
    /// </summary>
    public enum ShellGameState
    {
        Intro,
        Spawn,
        Shuffle,
        Select,
        Reveal,
        NextRound,
        GameOver
    }

    /// <summary>
    /// The amount of seconds to wait after all shells have been revealed before the next round starts.
    /// </summary>
    [Header("Delays")]
    [SerializeField]
    [Range(0, 3)]
    [Tooltip(
        "After all shells have been revealed the next round will start after delayNextRound seconds.")]
    private float delayNextRound = 1.5f;

    /// <summary>
    /// The amount of seconds to wait once the player has chosen a shell before all shells are revealed.
    /// </summary>
    [FormerlySerializedAs("delayRevalAll")]
    [SerializeField]
    [Range(0, 3)]
    [Tooltip("When choosing a shell all other shells are revealed after delayRevalAll seconds.")]
    private float delayRevealAll = 1.5f;

    /// <summary>
    /// Only Intro consumes this timer, and NextRound returns to Spawn rather than Intro, so the
    /// delay applies only before the first round.
    /// </summary>
    [SerializeField]
    [Range(0, 3)]
    [Tooltip("Delay before a round is supposed to start.")]
    private float delayRoundStart = 0.9f;

    /// <summary>
    /// Delay between wasd movements in the shell selection phase.
    /// </summary>
    private readonly float maxSelectionDelay = 0.275f;

    /// <summary>
    /// Awake subscribes its SetNumber to OnScoreChanged, so every write through Score updates it.
    /// </summary>
    [Header("UI")]
    [SerializeField]
    [Tooltip("Text that will be used to display the player's score.")]
    private IntDeltaText scoreText;

    /// <summary>
    /// SetupRunData fills it from the run's MaxLives, each wrong pick removes one, and Reveal ends
    /// the game when it reaches zero.
    /// </summary>
    [SerializeField] [Tooltip("Displays the user's remaining lives.")]
    private LivesDisplay livesDisplay;

    /// <summary>
    /// UpdateAxesUI sets its text to the localized name of the axes that hold more than one shell.
    /// </summary>
    [SerializeField] private TextMeshProUGUI axisUIName;

    /// <summary>
    /// When true, pressing Submit during Shuffle calls SkipShuffle on the shuffler.
    /// </summary>
    [Header("Debug")]
    [SerializeField]
    [Tooltip("Whether the shuffling animation can be skipped.")]
    private bool skipShufflingEnabled;

    /// <summary>
    /// Reveal and GameOver read this field directly, but writes go through Score so listeners are
    /// notified.
    /// </summary>
    private int score = 0;
    /// <summary>
    /// Set by mouse hover, by keyboard moves, or by the automatic pick of Shells[0, 0, 0]; null
    /// while nothing is selected.
    /// </summary>
    private ShellBehaviour selectedShell;

    /// <summary>
    /// <see cref="UnityEngine.MonoBehaviour.Awake()"/>
    /// </summary>
    public static ShellGameManager Instance { get; private set; }

    /// <summary>
    /// Reads runData, so it is only usable after SetupRunData has run in Start.
    /// </summary>
    public AxisType AxisType
    {
        get => RunData.AxisType;
    }

    /// <summary>
    /// <see cref="UnityEngine.MonoBehaviour.Awake()"/>
    /// </summary>
    public UnityIntEvent OnScoreChanged { get; private set; }

    /// <summary>
    /// The setter invokes OnScoreChanged on every write, even when the value is unchanged.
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


    /// <summary>
    /// Has no initializer, so it starts at Intro, the enum's first value.
    /// </summary>
    public ShellGameState GameState { get; private set; }

    public ShellGameRunData RunData => runData;

    /// <summary>
    /// Compared each Select frame with the current mouse position to detect mouse movement.
    /// </summary>
    private Vector3 lastMousePosition;
    /// <summary>
    /// True while the mouse drives selection; any keyboard move clears it.
    /// </summary>
    private bool playingWithMouse;
    /// <summary>
    /// Set only by ConfirmAndroidShellSelection and cleared when Select acts on it.
    /// </summary>
    private bool hasConfirmedValidShell;

    /// <summary>
    /// The three timers count down to exactly zero and are refilled together by ResetAllTimers.
    /// </summary>
    private float timerNextRound = 0f;
    private float timerRevealAll = 0f;
    private float timerRoundStart = 0f;

    /// <summary>
    /// Cooldown in seconds before the next keyboard move is read.
    /// </summary>
    private float selectionDelay = 0;

    /// <summary>
    /// Only assigned on the adaptivity path; it stays null otherwise, which sends scoring to the
    /// shell-count branch.
    /// </summary>
    private ShellGameStage currentStage;

    private ShellGameRunData runData;

    private AbilityType activeAbilityType;
    /// <summary>
    /// Created lazily in Select when adaptivity is on, and cleared after each pick so the next
    /// round starts a new record.
    /// </summary>
    private AdditionalDataRecord posRecord;
    /// <summary>
    /// Only sets the flag when a shell is selected and the game is playing; the flag then stays set
    /// until the Select state consumes it.
    /// </summary>
    public void ConfirmAndroidShellSelection()
    {
        if(selectedShell != null && IngameMenuManager.Instance.IsGamePlaying())
            hasConfirmedValidShell = true;
    }


    #region Shell Mouse Inputs

    /// <summary>
    /// A reveal of a shell other than the selected one is logged as a warning but still carried
    /// out.
    /// </summary>
    internal void ShellReveal(ShellBehaviour shellBehaviour)
    {
        if (shellBehaviour != selectedShell)
        {
            Debug.LogWarning("Shell was attempted to be revealed without being selected.");
        }

        shellBehaviour.Reveal();
    }

    /// <summary>
    /// The new shell is always stored, but only highlighted during Select; a shell hovered during
    /// Shuffle gets highlighted once Shuffle ends.
    /// </summary>
    internal void ShellSelect(ShellBehaviour shellBehaviour)
    {
        if (selectedShell != null && selectedShell != shellBehaviour)
        {
            selectedShell.UnSelect();
        }

        selectedShell = shellBehaviour;
        if (GameState == ShellGameState.Select)
        {
            selectedShell.Select();
        }
    }

    /// <summary>
    /// Acts only in mouse mode, so a mouse leaving a shell never clears a keyboard selection.
    /// </summary>
    internal void ShellUnSelect(ShellBehaviour shellBehaviour)
    {
        if (playingWithMouse)
        {
            if (shellBehaviour != null && selectedShell == shellBehaviour)
            {
                selectedShell.UnSelect();
                selectedShell = null;
            }
        }
    }

    #endregion

    /// <summary>
    /// Keeps the first instance in Instance; a later one destroys only this component, not its
    /// GameObject.
    /// </summary>
    private void Awake()
    {
        // Singleton Instance Handling
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(this);
        }

        // The event is created once, with the score text as its listener.
        if (OnScoreChanged == null)
        {
            OnScoreChanged = new UnityIntEvent();
            OnScoreChanged.AddListener(scoreText.SetNumber);
        }
    }


    /// <summary>
    /// Called on entering Reveal, NextRound and Spawn, so each phase starts with its full delay.
    /// </summary>
    private void ResetAllTimers()
    {
        timerRoundStart = delayRoundStart;
        timerRevealAll = delayRevealAll;
        timerNextRound = delayNextRound;
    }

    /// <summary>
    /// SetupRunData runs first because AxisType and IsAdaptivityEnabled read runData. Shell counts
    /// are set before the table and camera coroutine starts, and sonification stays muted until
    /// shuffling ends.
    /// </summary>
    private void Start()
    {
        SetupRunData();

        ResetAllTimers();
        lastMousePosition = Input.mousePosition;
        AudioManager.Instance.GameModeMutedSonification = true;
        // Unsubscribed again in OnDestroy.
        PersistenceManager.Instance.OnLanguageChanged += UpdateAxesUI;


        if (runData.IsAdaptivityEnabled)
        {
            LoadAdaptivity();
            SetSpawnerParamsFromAdaptivity();
        }
        else
        {
            SetSpawnerParamWithoutAdaptivity();
        }


        // Started after the shell counts are set, so the table is sized for the first round.
        StartCoroutine(ShellSpawner.Instance.UpdateTableAndCamera());

        float spawnerScale = ShellSpawner.Instance.SpawnScale;
        // Places the player's audio at the origin, scaled on all three axes by the spawner's
        // scale.
        AudioManager.Instance.UpdatePosition(Address.Player, Vector3.zero, new Vector3(spawnerScale, spawnerScale, spawnerScale), AxisType.XYZ);
    }

    /// <summary>
    /// Maps the run's axis type to its ability type; the combined three-axis type maps to the plain
    /// GameShell ability.
    /// </summary>
    private void LoadAdaptivity()
    {
        switch (AxisType)
        {
            case AxisType.X:
                activeAbilityType = AbilityType.GameShellX;
                break;
            case AxisType.Y:
                activeAbilityType = AbilityType.GameShellY;
                break;
            case AxisType.Z:
                activeAbilityType = AbilityType.GameShellZ;
                break;
            case AxisType.XY:
                activeAbilityType = AbilityType.GameShellXY;
                break;
            case AxisType.XZ:
                activeAbilityType = AbilityType.GameShellXZ;
                break;
            case AxisType.ZY:
                activeAbilityType = AbilityType.GameShellZY;
                break;
            case AxisType.XYZ:
                activeAbilityType = AbilityType.GameShell;
                break;
        }

        
        // Falls back to a difficulty of 0 when no stored ability exists for this type.
        float startingDifficulty = PersistenceAdaptivityManager.Instance.CurrentAbility(activeAbilityType) ?? 0f;
        
        // The session's stages come from a ShellStageGenerator built for the same axis type.
        VallelioAdaptivityManager.Instance.InitializeSession(activeAbilityType, startingDifficulty,
            new ShellStageGenerator(runData.AxisType), null, null, null);
    }

    private void OnDestroy()
    {
        // Undoes the language subscription made in Start.
        AudioManager.Instance.GameModeMutedSonification = true;
        PersistenceManager.Instance.OnLanguageChanged -= UpdateAxesUI;
    }

    /// <summary>
    /// Core Game Loop with each state describing a phase of the game. Consists of state-switching and state management.
    /// </summary>
    private void Update()
    {
        // While paused nothing advances, and timers are frozen because no deltaTime is subtracted.
        if (!IngameMenuManager.Instance.IsGamePlaying())
            return;

        if (runData.IsAdaptivityEnabled)
            VallelioAdaptivityManager.Instance.ToggleGraphActivation();

        switch (GameState)
        {
            case ShellGameState.Intro:

                // Clamping at zero makes the exact equality test reliable; for example, a 0.9 s
                // delay at 60 fps reaches zero after about 54 frames.
                timerRoundStart = Mathf.Max(0f, timerRoundStart - Time.deltaTime);
                if (timerRoundStart == 0f)
                {
                    AudioManager.Instance.PlaySound("drumFill2");
                    ShellSpawner.Instance.SpawnShellsStart();
                    GameState = ShellGameState.Spawn;
                }

                break;

            case ShellGameState.Spawn:
                // Waits for the spawner's spawn sequence before shuffling.
                if (ShellSpawner.Instance.IsSpawnFinished)
                {
                    // Read from the table each round, since NextRound may rebuild the table.
                    ShellShuffler.Instance.SwapLiftDirection = ShellSpawner.Instance.Table.transform.up;
                    ShellShuffler.Instance.ShuffleStart();
                    GameState = ShellGameState.Shuffle;
                }

                break;


            case ShellGameState.Shuffle:
                if (ShellShuffler.Instance.IsShuffling)
                {
                    if (hInput.GetButtonDown("Submit") && skipShufflingEnabled)
                    {
                        ShellShuffler.Instance.SkipShuffle();
                    }
                }
                else
                {
                    // Once the shells are still, sonification is unmuted and the nut's sound is
                    // refreshed.
                    AudioManager.Instance.GameModeMutedSonification = false;
                    FindObjectOfType<NutBehaviour>().UpdateSonification();

                    GameState = ShellGameState.Select;

                    // Highlights a shell that was hovered while the shells were shuffling.
                    if (selectedShell != null)
                    {
                        selectedShell.Select();
                    }
                }

                break;

            case ShellGameState.Select:
                if (runData.IsAdaptivityEnabled && posRecord == null)
                    posRecord = new AdditionalDataRecord();
                
                // Can move or replace selectedShell before the confirm check below.
                UpdateSelectionInput();

                // Three inputs confirm a pick: Submit, a left click on the hovered selected shell,
                // or the Android confirm flag.
                if (selectedShell != null &&
                    (hInput.GetButtonDown("Submit") || (Input.GetMouseButtonDown(0) && selectedShell.IsHovering) || hasConfirmedValidShell))
                {
                    hasConfirmedValidShell = false;
                    ShellReveal(selectedShell);

                    if (selectedShell.Nut != null)
                    {
                        AudioManager.Instance.PlaySound("win");
                        // Without a stage, or with a stage of several items, a win adds the total
                        // shell count; a 3×1×2 grid gives 6. Otherwise the first item's difficulty
                        // times ten, truncated, is added, so 0.47 gives 4.
                        if (currentStage?.Items == null ||
                            (currentStage != null && currentStage.Items?.Count > 1))
                        {
                            Score += ShellSpawner.Instance.Shells.Length;
                        }
                        else
                        {
                            Score += (int) (currentStage.Items[0].Difficulty * 10);
                        }

                        if(RunData.IsAdaptivityEnabled)
                            SetAdaptivityItemOutcome(true);
                    }
                    else
                    {
                        // A miss costs one point, so the score can drop below zero, and one life.
                        AudioManager.Instance.PlaySound("lose");
                        Score -= 1;
                        livesDisplay.CurrentLives -= 1;
                        if(RunData.IsAdaptivityEnabled)
                            SetAdaptivityItemOutcome(false);
                    }

                    // Timers are refilled so Reveal waits its full delayRevealAll.
                    GameState = ShellGameState.Reveal;
                    ResetAllTimers();

                    if (runData.IsAdaptivityEnabled)
                    {
                        posRecord = null;
                    }
                }

                break;

            case ShellGameState.Reveal:
                // After the delay, every shell is opened before the round's outcome is decided.
                timerRevealAll = Mathf.Max(0f, timerRevealAll - Time.deltaTime);
                if (timerRevealAll == 0f)
                {
                    ShellSpawner.Instance.RevealAll();
                    // if score is sufficient or last life lost
                    if ((runData.IsCampaignLevel && score >= runData.ScoreToReach) || livesDisplay.CurrentLives == 0)
                    {
                        // Mutes sonification for the end screen; the GameOver state then does
                        // nothing while the coroutine waits.
                        AudioManager.Instance.GameModeMutedSonification = true;
                        GameState = ShellGameState.GameOver;
                        StartCoroutine(WaitForGameOver());
                    }
                    else
                    {
                        // The next round's sizes and shuffle options are chosen now, during the
                        // NextRound wait.
                        GameState = ShellGameState.NextRound;
                        ResetAllTimers();
                        if (RunData.IsAdaptivityEnabled)
                            SetSpawnerParamsFromAdaptivity();
                        else
                        {
                            SetSpawnerParamWithoutAdaptivity();
                        }
                    }
                }

                break;

            case ShellGameState.NextRound:
                // After the wait, old shells are removed, the table is resized, and new shells are
                // spawned, returning to Spawn with sonification muted until the next shuffle ends.
                timerNextRound = Mathf.Max(0f, timerNextRound - Time.deltaTime);
                if (timerNextRound == 0f)
                {
                    AudioManager.Instance.GameModeMutedSonification = true;
                    ShellSpawner.Instance.Cleanup();
                    StartCoroutine(ShellSpawner.Instance.UpdateTableAndCamera());

                    ShellSpawner.Instance.SpawnShellsStart();
                    ResetAllTimers();
                    GameState = ShellGameState.Spawn;
                    AudioManager.Instance.PlaySound("drumFill2");
                }

                break;
            case ShellGameState.GameOver:
                break;
        }
    }

    /// <summary>
    /// Reuses delayNextRound as the pause before the end screen.
    /// </summary>
    IEnumerator WaitForGameOver()
    {
        yield return new WaitForSeconds(delayNextRound);
        GameOver();
    }
    /// <summary>
    /// Reports the pick for the active ability, Right on a nut and Wrong otherwise. When a position
    /// record exists, it also logs the chosen shell's and the nut's positions under the
    /// clickedOnShell descriptor.
    /// </summary>
    private void SetAdaptivityItemOutcome(bool wasSuccess)
    {
        AdaptivityItem.AnswerState state =
            wasSuccess ? AdaptivityItem.AnswerState.Right : AdaptivityItem.AnswerState.Wrong;
        VallelioAdaptivityManager.Instance.NextItem(activeAbilityType);
        VallelioAdaptivityManager.Instance.SetItemOutcome(activeAbilityType, state);
        if (posRecord != null)
        {
            posRecord.SpecialDataDescriptor = "clickedOnShell";
            VallelioAdaptivityManager.Instance.LogRecord(activeAbilityType,
                posRecord.LogPositions(selectedShell.transform.position, FindObjectOfType<NutBehaviour>().transform.position, true ));
        }
    }


    //Adaptivity
    #region Adaptivity
    private void SetSpawnerParamsFromAdaptivity()
    {
        // The stage sets the grid size and shuffle options and is kept for scoring.
        currentStage = VallelioAdaptivityManager.Instance.NextStage(activeAbilityType) as ShellGameStage;
        ShellSpawner.Instance.NumShellsX = currentStage.X;
        ShellSpawner.Instance.NumShellsY = currentStage.Y;
        ShellSpawner.Instance.NumShellsZ = currentStage.Z;
        SetShuffleOptions(currentStage);

        UpdateAxesUI();
    }
    #endregion
    
    /// <summary>
    /// Every axis starts at one shell, and the run's axes get random counts. Random.Range with
    /// integers excludes the upper bound, so X and Z get 2 to 4 shells, while Y draws 2, 3 or 5
    /// from the table. The three-axis type has no random setup and throws.
    /// </summary>
    private void SetSpawnerParamWithoutAdaptivity()
    {
        ShellSpawner.Instance.NumShellsX = 1;
        ShellSpawner.Instance.NumShellsY = 1;
        ShellSpawner.Instance.NumShellsZ = 1;
        int[] YNumOptionPossibilites = new[] {2, 3, 5};
        
        switch (AxisType)
        {
            case AxisType.X:
                ShellSpawner.Instance.NumShellsX = UnityEngine.Random.Range(2, 5);
                break;
            case AxisType.Y:
                ShellSpawner.Instance.NumShellsY =
                    YNumOptionPossibilites[UnityEngine.Random.Range(0, YNumOptionPossibilites.Length)];
                break;
            case AxisType.Z:
                ShellSpawner.Instance.NumShellsZ = UnityEngine.Random.Range(2, 5);
                break;
            case AxisType.XY:
                ShellSpawner.Instance.NumShellsX = UnityEngine.Random.Range(2, 5);
                ShellSpawner.Instance.NumShellsY =
                    YNumOptionPossibilites[UnityEngine.Random.Range(0, YNumOptionPossibilites.Length)];
                break;
            case AxisType.XZ:
                ShellSpawner.Instance.NumShellsX = UnityEngine.Random.Range(2, 5);
                ShellSpawner.Instance.NumShellsZ = UnityEngine.Random.Range(2, 5);
                break;
            case AxisType.ZY:
                ShellSpawner.Instance.NumShellsY =
                    YNumOptionPossibilites[UnityEngine.Random.Range(0, YNumOptionPossibilites.Length)];
                ShellSpawner.Instance.NumShellsZ = UnityEngine.Random.Range(2, 5);
                break;
            case AxisType.XYZ:
                throw new Exception($"Invalid Axes Type: {AxisType}!");
        }
       

        ShellShuffler.Instance.SwapAmount = 10 + Mathf.FloorToInt(ShellSpawner.Instance.NumShellsX *
                                                                   ShellSpawner.Instance.NumShellsY *
                                                                   ShellSpawner.Instance.NumShellsZ * 2f);
        // Uses the default shuffle options; for a 3×1×4 grid that is 3+1+4+1 = 9 swaps.
        SetShuffleOptions();

        UpdateAxesUI();
    }

  
    /// <summary>
    /// Also runs on language changes, so the label is re-localized with the current grid.
    /// </summary>
    private void UpdateAxesUI()
    {
        String firstAxis;
        String secondAxis;
        String thirdAxis;

        // Only axes holding more than one shell contribute a letter. A null string adds nothing
        // when concatenated, so X=3, Y=1, Z=4 gives "XZ".
        if (ShellSpawner.Instance.NumShellsX <= 1)
            firstAxis = null;
        else
            firstAxis = "X";

        if (ShellSpawner.Instance.NumShellsY  <= 1)
            secondAxis = null;
        else
            secondAxis = "Y";

        if (ShellSpawner.Instance.NumShellsZ  <= 1)
            thirdAxis = null;
        else
            thirdAxis = "Z";

        String combinedAxis = firstAxis + secondAxis + thirdAxis;
        
        // The game expects the ZY axis type instead of YZ.
        if (combinedAxis == "YZ")
            combinedAxis = "ZY";
        
        axisUIName.text = LanguageHelper.GetText((combinedAxis));

    }

    /// <summary>
    /// Uses the stage's shuffle options, or default options if currentStage is null.
    /// </summary>
    /// <param name="currentStage"></param>
    private void SetShuffleOptions(ShellGameStage currentStage = null)
    {
        // The sum of the three counts, used for the default swap count.
        int swapAmount = ShellSpawner.Instance.NumShellsX +
                         ShellSpawner.Instance.NumShellsY +
                         ShellSpawner.Instance.NumShellsZ;
        if (currentStage != null)
        {
            // A stage supplies all three shuffle settings itself.
            ShellShuffler.Instance.SwapAmount = currentStage.SwapAmount;
            ShellShuffler.Instance.ShuffleStartTime = currentStage.ShuffleStartTime;
            ShellShuffler.Instance.SwapDelay = currentStage.SwapDelay;
        }
        else
        {
            // Default: one swap more than the total count along the axes, 0.6 s between swaps. The
            // start time seeds the shuffler's elapsed time, at which its speed curve is evaluated.
            ShellShuffler.Instance.SwapAmount = swapAmount + 1;
            ShellShuffler.Instance.ShuffleStartTime = -99999.0f;
            ShellShuffler.Instance.SwapDelay = 0.6f;
        }
    }

    /// <summary>
    /// Controls switches between mouse and keyboard as well as keyboard selection handling.
    /// </summary>
    private void UpdateSelectionInput()
    {
        // Moving the mouse, where the mouse is allowed, switches to mouse mode and drops the
        // keyboard selection.
        if (!playingWithMouse && lastMousePosition != Input.mousePosition && PersistenceManager.Instance.ShouldShowMouse)
        {
            playingWithMouse = true;
            ShellUnSelect(selectedShell);
        }

        lastMousePosition = Input.mousePosition;

        // The cursor shows only in mouse mode or while the game is not playing.
        if (PersistenceManager.Instance.ShouldShowMouse)
            Cursor.visible = !IngameMenuManager.Instance.IsGamePlaying() || playingWithMouse;

        if (selectionDelay > 0)
        {
            selectionDelay -= Time.deltaTime;
        }
        else
        {
            // In keyboard mode with nothing selected, the first grid cell is picked automatically.
            if (!playingWithMouse && !selectedShell)
            {
                selectedShell = ShellSpawner.Instance.Shells[0, 0, 0];
                selectedShell.Select();
            }
            else
            {
                // Axis input beyond ±0.3 becomes a step of 1 or −1, and anything smaller becomes
                // 0.
                var indexX = hInput.GetAxisRaw("Horizontal") > 0.3f
                    ? 1
                    : (hInput.GetAxisRaw("Horizontal") < -0.3f ? -1 : 0);
                var indexZ =
                    hInput.GetAxisRaw("Depth") > 0.3f ? 1 : (hInput.GetAxisRaw("Depth") < -0.3f ? -1 : 0);

                if (indexX != 0 || indexZ != 0)
                {
                    // Each move starts the 0.275 s cooldown, so holding a key steps about four
                    // times a second.
                    selectionDelay = maxSelectionDelay;

                    // The first key press after mouse play only leaves mouse mode. If nothing is
                    // selected it moves nothing, and the automatic pick follows once the cooldown
                    // ends.
                    if (playingWithMouse)
                    {
                        playingWithMouse = false;
                        if (!selectedShell)
                        {
                            return;
                        }
                    }

                    // If only the Y axis is present (beep) the Y isn't played with hAxis but with the vAxis
                    var indexY = ShellSpawner.Instance.Shells.GetLength(1) == 1 ? indexZ : -indexX;

                    // Horizontal steps array dimension 0 and Depth steps dimension 1. Dimension 2
                    // follows Depth when dimension 1 holds a single shell, and follows inverted
                    // Horizontal otherwise. Each index is clamped to its bounds, so pressing right
                    // at index 2 of a 3-wide row keeps the same shell.
                    selectedShell.UnSelect();
                    var currentIndex = ShellSpawner.Instance.GetShellIndex(selectedShell);
                    selectedShell = ShellSpawner.Instance.Shells[
                        Math.Max(0,
                            Math.Min(ShellSpawner.Instance.Shells.GetLength(0) - 1, currentIndex.Item1 + indexX)),
                        Math.Max(0,
                            Math.Min(ShellSpawner.Instance.Shells.GetLength(1) - 1, currentIndex.Item2 + indexZ)),
                        Math.Max(0,
                            Math.Min(ShellSpawner.Instance.Shells.GetLength(2) - 1, currentIndex.Item3 + indexY))
                    ];
                    selectedShell.Select();
                }
            }
        }
    }

   
    /// <summary>
    /// Is called when player has lost the game. Can also be called by reaching a specified level in campaign mode.
    /// </summary>
    private void GameOver()
    {
        // Both high scores are fetched before this run's result is sent, and the end text compares
        // against them.
        var highScore = PersistenceManager.Instance.GetHighScoreForCurrentProfile(runData);
        float globalHighScore = PersistenceManager.Instance.GetHighScore(runData);

        // Achievements are only checked on adaptivity runs, after the session is finished.
        if (runData.IsAdaptivityEnabled)
        {
            VallelioAdaptivityManager.Instance.FinishSession(activeAbilityType); 
            PersistenceManager.Instance.CheckAchievementsForGame(AchievementType.Shell, score);
        }
            

        // Stores the final score in the run data before sending it.
        runData.SetValues(score);
        PersistenceManager.Instance.SendResult(runData);

        var myScoreText = "";
        var wasCampaignLost = false;
        // Campaign runs report completion or failure against ScoreToReach, and only a failure sets
        // the lost flag passed to the menu. Other runs announce a new global or personal best, or
        // else show the previous personal high score.
        if (runData.IsCampaignLevel)
            if (score >= runData.ScoreToReach)
            {
                runData.OnCampaignLevelCompleted.Invoke();
                myScoreText = LanguageHelper.GetText("game_CampaignCompleted");
            }
            else
            {
                wasCampaignLost = true;
                myScoreText = LanguageHelper.GetText("game_CampaignNotCompleted");
            }
        else if (score > highScore)
        {
            if (score > globalHighScore)
                myScoreText = LanguageHelper.GetText("game_HighScoreNew");
            else
                myScoreText = LanguageHelper.GetText("game_PersonalHighScoreNew");
        }
        else
        {
            myScoreText = LanguageHelper.GetText("game_HighScoreValue", highScore.ToString());
        }


        // Hands the title, the score line and the campaign-lost flag to the in-game menu.
        IngameMenuManager.Instance.DeclareGameOver(LanguageHelper.GetText("game_GameOver"),
            LanguageHelper.GetText("game_Score", score.ToString(), myScoreText), wasCampaignLost);
    }

    /// <summary>
    /// Fetches current run data from GameManager (set in start router scene).
    /// If no run data to load is available, an empty object will be created.
    /// Once run data is loaded, the lives display is initialized from it.
    /// </summary>
    private void SetupRunData()
    {
        // Falls back to new default run data when none is queued or it is of another type.
        runData = GameManager.Instance.RunDataToLoad as ShellGameRunData;
        if (runData == null)
        {
            runData = new ShellGameRunData();
        }

        runData.IsCanceledGame = false;

        // Both the default and the current lives start at the run's MaxLives.
        livesDisplay.DefaultLives = runData.MaxLives;
        livesDisplay.CurrentLives = runData.MaxLives;
    }
}
