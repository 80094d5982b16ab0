/*
 * Runs 2D dart rounds on a board split into pieces and rings: each round picks a target sector and
 * counts down a timer. A round ends when the player clicks or submits inside the board, or when
 * time runs out. After a 3-second replay, FinishReplay sets RoundOver. The next Update then either
 * prepares a new round or ends the game, once lives reach zero or a campaign score is met. Targets
 * come from the adaptivity manager or from random angles and rings, whose counts grow on rounds
 * listed in the run data queues. Results go to persistence at game over.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;

using AdaptivityCore;

using UnityEngine;
using UnityEngine.UI;

public class Mode2Manager : MonoBehaviour
{

    protected AudioManager AudioManager { get; set; }

    protected bool AcceptSelectionInput { get; set; } = true;
    public static Mode2Manager Instance { get; private set; }

    public AxisType AxisType 
    {
        get
        {
            return this.RunData.AxisType;
        }
    }

    public bool IsReplayRunning
    {
        get
        {
            // True while the post-shot replay countdown is still above zero; the movement and cube
            // scripts check it to freeze input.
            return this.ReplayTimeRemaining > 0f;
        }
    }

    public bool IsSelectionButtonClicked { get; set; }

    private static IngameMenuManager menu;

    /// <summary>
    /// Player GameObject - the transform position should be used for moving the player sprite
    /// </summary>
    private GameObject player;
    protected Vector3 GoalPosition { get; set; }
    private float radius = 5;
    private int pieces = 3;
    private int rings = 1;
    private int minPieces;
    private int minRings;
    private Queue<int> increasePieces;
    private Queue<int> increaseRings;
    protected Queue<int> ReduceTime { get; set; }

    // --- adaptivity: concrete datastructure for dartboard hell that provides comperable parameters
    [SerializeField]
    private Vector3 referenceSize;
    private float tolerance;
    private Dartboard2D currentStage;


    // --- state
    protected float ReplayTimeRemaining
    {
        get
        {
            return this.replayTimeRemaining;
        }
        set
        {
            this.replayTimeRemaining = value;
        }
    }
    private float replayTimeRemaining;

    protected Vector3 ReferenceSize
    {
        get
        {
            return this.referenceSize;
        }
    }

    private int hits;

    protected int Round
    {
        get
        {
            return this.round;
        }
        set
        {
           this.round = value;
        }
    }
    private int round;

    protected float TimeRemaining {
        get {
            return this.timeRemaining;
        }
        set
        {
            this.timeRemaining = value;

            // Every assignment also redraws the timer: the fill is the remaining share of MaxTime
            // (2.5 of 5 seconds gives 0.5), and the label shows one decimal.
            this.timer.GetComponent<Image>().fillAmount = CalculateTime();
            this.timer.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("{0:0.0}", this.TimeRemaining);
        }
    }
    private float timeRemaining;

    protected int Lives
    {
        get
        {
            // Lives are stored in the display component, so setting them updates the shown count
            // directly.
            return this.livesDisplay.CurrentLives;
        }
        set
        {
            this.livesDisplay.CurrentLives = value;
        }
    }
    protected int MaxLives
    {
        get
        {
            return this.livesDisplay.DefaultLives;
        }

        set
        {
            this.livesDisplay.DefaultLives = value;
        }
    }
    private int livesLost;

    protected bool RoundOver { get; set; }
    protected float MaxTime { get; set; }
    protected float TimeReduction { get; set; }

    [SerializeField]
    private DartController dart;
    [SerializeField]
    private LivesDisplay livesDisplay;
    [SerializeField]
    private GameObject replayText;
    [SerializeField]
    private GameObject timer;
    [SerializeField]
    private TextMeshProUGUI roundsText;
    private DrawMeshes meshDrawer;

    protected GM2RunData RunData { get; set; }

    private bool done;

    private Vector3 lastPlayerPosition;
    private Vector3 lastMousePosition;
    private bool playingWithMouse;

    Vector3 shotPosition;
    AdaptivityCore.AdaptivityCore.Persistence.AdditionalDataRecord posRecord;

    public virtual void SelectionButtonClicked()
    {
        // Only records the click, and ignores it while selection input is off or the menu reports
        // the game is not playing.
        if (this.AcceptSelectionInput)
        {
            if (IngameMenuManager.Instance.IsGamePlaying())
            {
                this.IsSelectionButtonClicked = true;
            }
        }
    }

    public virtual void FinishReplay()
    {
        // Ending the replay sets RoundOver, so the next Update either prepares a new round or ends
        // the game.
        ReplayTimeRemaining = 0;
        RoundOver = true;
    }

    /// <summary>
    /// A fixedAlpha below zero picks a random angle. With adaptivity on, the stage comes from
    /// VallelioAdaptivityManager and fixedAlpha is not used.
    /// </summary>
    protected virtual void PrepareNextRound(float fixedAlpha)
    {
        if (this.RunData.IsAdaptivityEnabled)
        {
            // The previous stage, or the placeholder from Awake, is compared so the same goal
            // position never comes up twice in a row in adaptive mode.
            Vector3 lastStageGoalPosition = this.currentStage.GoalPosition;
            var item = VallelioAdaptivityManager.Instance.NextItem(AbilityType.DISTANCE);

            while(lastStageGoalPosition.Equals(((Dartboard2D) item.Stage).GoalPosition))
            {
                VallelioAdaptivityManager.Instance.DenyItem(AbilityType.DISTANCE, item);
                item = VallelioAdaptivityManager.Instance.NextItem(AbilityType.DISTANCE);
            }

            this.currentStage = (Dartboard2D) item.Stage;
            // A fresh record each round collects the shot and goal positions that EndPlayState
            // logs.
            this.posRecord = new AdaptivityCore.AdaptivityCore.Persistence.AdditionalDataRecord();
        }
        else
        {
            // check for higher difficulty
            CheckIncreasedDifficulty();

            // next goals
            tolerance = 360f / pieces / 2;
            // The tolerance is half a piece's width: 3 pieces give 60 degrees either side of the
            // goal angle. A negative fixedAlpha draws an angle from 0 to 359.
            float alpha = (fixedAlpha < 0) ? Random.Range(0f, 359f) : fixedAlpha;
            // The integer Random.Range excludes its upper bound, so the ring is 1 to rings.
            int currentRing = Random.Range(1, rings + 1);
            // The goal sits on the outer edge of the chosen ring: radius 5 with 2 rings and ring 1
            // gives a distance of 2.5.
            float distance = (radius / rings) * currentRing;
            GoalPosition = AngleCalculator.AngleToPosition2D(Vector3.zero, distance, alpha);
            this.currentStage = new Dartboard2D(alpha, rings, pieces, radius, currentRing);
            this.currentStage.GoalPosition = this.GoalPosition;
            this.currentStage.Tolerance = this.tolerance;
        }

        // set goals
        player.transform.position = new Vector3(0, 0, -0.1f);

        // Uses the stage's goal rather than GoalPosition, since the adaptive branch replaces only
        // the stage.
        this.AudioManager.UpdatePosition(Address.Target, this.currentStage.GoalPosition, this.ReferenceSize, AxisType.XYZ);

        // Old lines, circles and goal markers are cleared before the new board is drawn, so
        // earlier boards don't remain.
        meshDrawer.DestroyLines();
        meshDrawer.DestroyCircles();
        meshDrawer.DestroyGoals();
        meshDrawer.DrawLinesAndRings(this.currentStage.Radius, this.currentStage.Pieces, this.currentStage.Rings, this.currentStage.Degree);

        // XYZ mode uses no dart, so the dart is reset only in the other axis modes.
        if(this.AxisType != AxisType.XYZ)
        { 
            this.dart.ResetDart();
        }

        // Round is incremented after the difficulty check, so a queue entry N applies while
        // preparing round N+1. Round starts at 0, so an entry of 0 applies before the first round.
        this.TimeRemaining = this.MaxTime;
        Round++;
    }

    protected virtual void Awake()
    {
        // The first instance becomes the singleton and loads run data; any later one removes only
        // this component, not its GameObject.
        if (Instance == null)
        {
            Instance = this;
            this.SetupRunData();

            // A placeholder stage whose goal is the zero vector, so the first adaptive draw only
            // has to differ from the origin.
            this.currentStage = new Dartboard2D(-1, 1, 3, 5f, -1);
            this.currentStage.GoalPosition = default(Vector3);
        }
        else if (Instance != this)
        {

            Destroy(this);
        }
    }

    /// <summary>
    ///     Checks if the player / mouse position is within the radius of the dartboard (inside)
    /// </summary>
    /// <param name="mode">0 = mouse, 1 = player</param>
    /// <returns></returns>
    protected virtual bool PositionValid(int mode)
    {
        if (mode == 0)
        {
            // The point must be strictly inside the board radius; a point exactly on the rim
            // counts as outside.
            return radius > this.GetMousePostition().magnitude;
        }
        else if (mode == 1)
        {
            return radius > this.player.transform.position.magnitude;
        }
        else
        {
            throw new System.Exception("Invalid input mode. Setup an input mode for this int.");
        }
    }

    /// <summary>
    ///     Checks if the player's / mouse's position is within the angle and distance of the goal AND within a small radius (tolerance)
    /// </summary>
    /// <returns></returns>
    protected virtual bool DetermineRoundResult()
    {
        // Angle and distance come from the mouse or the player, whichever input is currently
        // active.
        float angleFromPlayer = 0, distance = 0;               
        if (playingWithMouse)
        {
            Vector3 mousePosition = GetMousePostition();
            angleFromPlayer = AngleCalculator.PositionToAngle2D(mousePosition);
            distance = mousePosition.magnitude;                             
        }
        else
        {
            angleFromPlayer = AngleCalculator.PositionToAngle2D(player.transform.position);
            distance = player.transform.position.magnitude;
        }        
        // A hit needs the angle within tolerance of the stage degree and the distance strictly
        // between the chosen ring's inner and outer edges. For example, radius 5 with 2 rings and
        // ring 2 accepts distances between 2.5 and 5.
        return AngleCalculator.AreDegreesInToleranceRange(angleFromPlayer, currentStage.Degree, currentStage.Tolerance) &&            
            distance < (currentStage.Radius / currentStage.Rings) * currentStage.CurrentRing &&
            distance > (currentStage.Radius / currentStage.Rings) * (currentStage.CurrentRing - 1);
    }

    /// <summary>
    /// Check if there is a set difficulty increase for later rounds
    /// </summary>
    /// <returns>Did the difficulty increase</returns>
    protected virtual bool CheckIncreasedDifficulty()
    {
        // Only the head of each queue is compared, so entries apply in queue order and only when
        // Round equals them exactly. Several kinds of increase can happen in the same round.
        bool isIncreased = false;

        // check increased difficulty rings
        if (this.increaseRings.Count > 0
               && this.increaseRings.Peek() == this.Round)
        {
            this.rings++;
            this.increaseRings.Dequeue();
            Debug.Log($"increase rings: {rings}");
            isIncreased = true;
        }

        // check increased difficulty pieces
        if (this.increasePieces.Count > 0
            && this.increasePieces.Peek() == this.Round)
        {
            this.pieces++;
            this.increasePieces.Dequeue();
            Debug.Log($"increase pieces: {pieces}");
            isIncreased = true;
        }

        // check difficulty time
        if (this.ReduceTime.Count > 0
            && this.ReduceTime.Peek() == this.Round)
        {
            // MaxTime shrinks by TimeReduction for each matching entry; the new value takes effect
            // at the next timer refill.
            this.MaxTime -= this.TimeReduction;
            this.ReduceTime.Dequeue();
            Debug.Log($"reduce time: {MaxTime}");
            isIncreased = true;
        }

        return isIncreased;
    }

    protected virtual void LoadDifficulty()
    {
        // Run data is fetched again here, so whatever GameManager offers at Start is what gets
        // used.
        this.SetupRunData();

        if (RunData.IsAdaptivityEnabled)
        {
            var startDifficulty = PersistenceAdaptivityManager.Instance.CurrentAbility(AbilityType.DISTANCE);
            // With no stored ability, the session starts from 0. The stage generator and the
            // minimum list both use the run's minimum pieces and rings.
            VallelioAdaptivityManager.Instance.InitializeSession(AbilityType.DISTANCE, startDifficulty ?? 0.0f, new StageGenerator2D(this.RunData.MinPieces, this.RunData.MinRings), new List<int>() { this.RunData.MinPieces, this.RunData.MinRings }, null, null);
        }

        TimeReduction = RunData.TimeReduction;
        MaxLives = RunData.MaxLives;
        MaxTime = RunData.MaxTime;
        minPieces = RunData.MinPieces;
        minRings = RunData.MinRings;

        // The queues are copies, so dequeuing during play leaves the run data lists unchanged.
        increasePieces = new Queue<int>(RunData.IncreasePieces);
        increaseRings = new Queue<int>(RunData.IncreaseRings);
        ReduceTime = new Queue<int>(RunData.ReduceTime);
    }

    protected virtual void Start()
    {
        this.AudioManager = AudioManager.Instance;
        menu = IngameMenuManager.Instance;
        meshDrawer = GetComponent<DrawMeshes>();
        player = GameObject.FindGameObjectWithTag("Player");
        // LoadDifficulty must run before pieces and rings are set, because it fills minPieces and
        // minRings.
        LoadDifficulty();
        pieces = minPieces;
        rings = minRings;
        ReplayTimeRemaining = this.replayTimeRemaining;
        Lives = MaxLives;
        TimeRemaining = MaxTime;
        this.AudioManager.GameModeMutedSonification = false;
        // RoundOver starts true so the first Update during play prepares round 1.
        RoundOver = true;
        IsSelectionButtonClicked = false;
        // The player's sound source starts at the board centre.
        this.AudioManager.UpdatePosition(Address.Player, Vector3.zero, this.ReferenceSize, AxisType.XYZ);
    }

    protected virtual void Update()
    {
        this.roundsText.text = LanguageHelper.GetText("game_Round", Round.ToString());

        if(PersistenceManager.Instance.ShouldShowMouse)
            Cursor.visible = !IngameMenuManager.Instance.IsGamePlaying() || playingWithMouse;

        if (this.RunData.IsAdaptivityEnabled)
        {
            VallelioAdaptivityManager.Instance.ToggleGraphActivation();
        }
            
        // The replay text and the timer swap visibility each frame, and both hide once the game is
        // done.
        replayText.SetActive(this.IsReplayRunning && !done);
        timer.SetActive(!this.IsReplayRunning && !done);
        
        // Everything below pauses while the menu is not in play or after game over.
        if (done || !menu.IsGamePlaying())
            return;

        // During the replay only Submit (to skip) and the countdown run; the round logic waits
        // until FinishReplay.
        if (ReplayTimeRemaining > 0)
        {
            if (hInput.GetButtonDown("Submit"))
            {
                this.FinishReplay();
                return;
            }

            ReplayTimeRemaining -= Time.deltaTime;
            if (ReplayTimeRemaining <= 0)
                this.FinishReplay();

            return;
        }
        if(this.AxisType != AxisType.XYZ)
        {
            // The dart follows whichever input moved last. The player's position is converted to a
            // screen point, so both paths pass screen coordinates to MoveDart.
            SwitchMouseAndPlayer();
            if (playingWithMouse)
            {
                dart.MoveDart(Input.mousePosition);
            }
            else
            {
                dart.MoveDart(Camera.main.WorldToScreenPoint(player.transform.position));
            }
        }

        if (RoundOver)
        {
            // The game ends when lives reach zero, or in a campaign when hits reach the target
            // score. This is checked only between rounds, so the last round's replay plays first.
            if ((RunData.IsCampaignLevel && hits >= RunData.ScoreToReach) || (Lives <= 0))
            {
                done = true;
                replayText.SetActive(false);
                timer.SetActive(false);
                GameOver();
            }
            else
            {
                PrepareNextRound(-1);

                RoundOver = false;
            }
        }
        else
        {
            if (TimeRemaining > 0)
            {
                // A click inside the board ends the round at once; a click outside is ignored and
                // the timer keeps running.
                if (this.ProcessSelectionInput())
                {
                    EndPlayState(DetermineRoundResult());
                    return;
                }
                TimeRemaining -= Time.deltaTime;
                // If the timer drops below zero it is clamped to 0, and the round ends as a miss
                // on the next frame through the else branch.
                if(TimeRemaining < 0.0f)
                { 
                    TimeRemaining = 0f;
                    return;
                }
            }
            else           
                EndPlayState(false);
        }
    }

    // Treffer/Kein Treffer
    protected bool ProcessSelectionInput()
    {
        // The mouse button or Submit counts only while input is accepted and the game is playing.
        // The position is checked against the active input source.
        if (this.AcceptSelectionInput && IngameMenuManager.Instance.IsGamePlaying())
        {
            if (Input.GetKeyDown(KeyCode.Mouse0) || hInput.GetButtonDown("Submit"))
            {
                if (!playingWithMouse)
                    return this.PositionValid(1);
                else
                    return this.PositionValid(0);
            }
        }
            return false;
    }

    #region Methods

    private float CalculateTime()
    {
        return TimeRemaining / MaxTime;
    }

    private Vector3 GetMousePostition()
    {
        Vector3 mouse = Input.mousePosition;
        mouse.z = 11; // bug: if different from 11, the mouse position is translated
        mouse = Camera.main.ScreenToWorldPoint(mouse);

        return mouse;
    }

    private void EndPlayState(bool won)
    {
        // The dart is shot only outside XYZ mode, and the shot position is kept for the adaptivity
        // log.
        if (this.AxisType != AxisType.XYZ)
        { 
            Vector3 endPosition;
            if (!playingWithMouse)
                endPosition = player.transform.position;
            else
            {
                endPosition = GetMousePostition();
            }

            dart.ShootDart(endPosition);
            shotPosition = endPosition;
        }
        // The timer is refilled at once, so it shows full time for the next round.
        TimeRemaining = MaxTime;

        if (won)
        {
            hits++;
            this.AudioManager.PlaySound("win");
        }
        else
        {
            // A miss costs one life and adds to livesLost, which GameOver reports.
            Lives--;
            livesLost++;
            this.AudioManager.PlaySound("lose");
        }

        if ( this.RunData.IsAdaptivityEnabled)
        {
            // Each round's result goes to the adaptivity session. The position record is logged
            // only when PrepareNextRound created one in adaptive mode.
            AdaptivityItem.AnswerState outcome = won ? AdaptivityItem.AnswerState.OK : AdaptivityItem.AnswerState.NOK;
            VallelioAdaptivityManager.Instance.SetItemOutcome(AbilityType.DISTANCE, outcome);

            if (this.posRecord != null) {
                this.posRecord.SpecialDataDescriptor = "dartShot";
                VallelioAdaptivityManager.Instance.LogRecord(AbilityType.DISTANCE, this.posRecord
                    .LogPositions(this.shotPosition, this.currentStage.GoalPosition, true));
            }
        }


        // Starts the 3-second replay; FinishReplay then sets RoundOver so Update moves on.
        ReplayTimeRemaining = 3f;

        if(this.AxisType != AxisType.XYZ)
        { 
            this.meshDrawer.DrawLineGoal(this.currentStage.Radius, this.currentStage.Pieces, this.currentStage.Rings, this.currentStage.Degree, this.currentStage.CurrentRing, playingWithMouse ? GetMousePostition() : player.transform.position);
        }
    }

    private void SwitchMouseAndPlayer()
    {
        // Whichever source moved since the last frame becomes active. The mouse is checked second,
        // so it wins when both moved and the cursor setting allows it.
        if(lastPlayerPosition != player.transform.position)
        {
            playingWithMouse = false;
            player.SetActive(true); // player can get deactivated when playing with the mouse -> activate again
        }
        if (lastMousePosition != GetMousePostition() && PersistenceManager.Instance.ShouldShowMouse)
            playingWithMouse = true;

        // The player object is hidden while the mouse drives the dart.
        if(playingWithMouse)
            player.SetActive(false);

        lastPlayerPosition = player.transform.position;
        lastMousePosition = GetMousePostition();
    }

    private void GameOver()
    {
        // High scores are read before SendResult, so the comparisons below use the values from
        // before this run.
        float personalHighscore = PersistenceManager.Instance.GetHighScoreForCurrentProfile(RunData);
        float highscore = PersistenceManager.Instance.GetHighScore(RunData);

        if (RunData.IsAdaptivityEnabled)
        {
            VallelioAdaptivityManager.Instance.FinishSession(AbilityType.DISTANCE);
            PersistenceManager.Instance.CheckAchievementsForGame(AchievementType.Dart, this.hits);
        }
            
        RunData.SetValues(hits, Round, livesLost);
        PersistenceManager.Instance.SendResult(RunData);

        string endText = "";
        bool showRetry = false;

        if (RunData.IsCampaignLevel)
        {
            if (hits >= RunData.ScoreToReach)
            {
                RunData.OnCampaignLevelCompleted.Invoke();
                endText = LanguageHelper.GetText("game_CampaignCompleted");
            }
            else
            {
                showRetry = true;
                endText = LanguageHelper.GetText("game_CampaignNotCompleted");
            }
        }
        else
        {
            // Beating the personal best shows the new-high-score text if it also beats the overall
            // best, and the new-personal-best text otherwise. Not beating it shows the personal
            // best.
            if (hits > personalHighscore)
            {
                if (hits > highscore)
                    endText = LanguageHelper.GetText("game_HighScoreNew");
                else
                    endText = LanguageHelper.GetText("game_PersonalHighScoreNew");
            }
            else
                endText = LanguageHelper.GetText("game_HighScoreValue", personalHighscore.ToString());
        }

        IngameMenuManager.Instance.DeclareGameOver(LanguageHelper.GetText("game_GameOver"), LanguageHelper.GetText("game_Hits", hits.ToString(), endText), showRetry);
    }

    private void SetupRunData()
    {
        // The as-cast gives null for missing run data or another type, and a default GM2RunData is
        // used instead.
        RunData = GameManager.Instance.RunDataToLoad as GM2RunData;
        if (RunData == null)
            RunData = new GM2RunData();
        RunData.IsCanceledGame = false;
    }

    #endregion
}
