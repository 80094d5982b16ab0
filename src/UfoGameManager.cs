/*
 * Runs one round of the UFO game as a scene-wide singleton. Start loads run data and picks a seed.
 * It builds the city and spawns humans from seeded randomness or, with adaptivity on, from a stage
 * supplied by VallelioAdaptivityManager, then chooses the first wanted human. Each frame, Update
 * advances the timer, refreshes the distance readout and sends target and player positions to the
 * audio manager. CatchHuman scores a catch, picks the next wanted human and respawns the caught
 * one. GameOver is reached by timeout, by a campaign score or when no humans are left, and it
 * sends results and declares the outcome.
 */
using AdaptivityCore;
using AdaptivityCore.AdaptivityCore.Persistence;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class UfoGameManager : MonoBehaviour
{
    /// <summary>
    /// Radius LogHumansInRadius uses when CatchHuman logs humans near the player.
    /// </summary>
    private const float DefaultHumanLoggingRadius = 2.5f;

    public static UfoGameManager Instance { get; protected set; }

    [Header("Ufo")]
    [SerializeField]
    private UfoNotification ufoNotificationMaterial;

    [Header("Wanted Poster")]
    [SerializeField]
    private RawImage wantedImage;

    [SerializeField]
    private Transform groundPoint;

    [SerializeField]
    private TextMeshProUGUI distanceValue;

    /// <summary>
    /// Seconds taken off playTime per correct catch; since playTime counts up, this adds to the
    /// time left.
    /// </summary>
    private float timeReward = 10f;

    /// <summary>
    /// A wanted human caught within this many seconds of its pick, with no wrong catch, counts as
    /// correct; a later catch counts as partial.
    /// </summary>
    private float itemTimeTreshold = 30f;

    [Header("Stats Texts")]
    [SerializeField]
    [FormerlySerializedAs("catchedHumanValue")]
    private TextMeshProUGUI caughtHumanValue;

    [SerializeField]
    private FadeOutText fadeOutText;

    [SerializeField]
    private Image timerImage;

    [SerializeField]
    private TextMeshProUGUI timerText;

    [SerializeField]
    private TextMeshProUGUI additionalTimerText;

    [Header("City Builder")]
    [SerializeField]
    private HumanSpawn humanSpawn;

    [SerializeField]
    private CityBuilder cityBuilder;
    private Color timeRewardColor;

    [SerializeField]
    private CarSpawn carSpawn;

    public GameObject WantedHuman { get; set; }

    private int caughtHumans = 0;
    private int wrongHumans = 0;
    private float distance;
    private float playTime;
    private AudioManager audioManager;
    private Transform reference, player;
    private List<GameObject> humanList;
    private IngameMenuManager ingameMenuManager;
    private UfoRunData runData;
    private int seed;
    private AbilityType currentAbilityType = AbilityType.Ufo;
    private UfoStage2D currentStage;
    /// <summary>
    /// Seconds since the current wanted human was picked; PickAdaptivityHuman resets it.
    /// </summary>
    private float itemTimePassed;
    /// <summary>
    /// Set at the first wrong catch for the current item, so its partial outcome is recorded once.
    /// </summary>
    private bool adaptivityHumanFailed;
    private float timeToDisplayTimeReward;
    /// <summary>
    /// Filled in and logged at each catch and pick, then replaced by a fresh record so fields do
    /// not carry over.
    /// </summary>
    private AdditionalDataRecord posRecord;

    /// <summary>
    /// In adaptivity mode every human must carry an AdaptivityHumanRef, which stage spawning adds.
    /// Whatever the outcome, the caught human is replaced by a respawned copy that joins humanList.
    /// </summary>
    public void CatchHuman(GameObject human, bool ignoreFailedHumans = false)
    {
        if (runData.IsAdaptivityEnabled)
        {
            LogHumansInRadius(player.position);
            posRecord.SpecialDataDescriptor = "caughtHuman";
            posRecord.SpecialData = (int)human.GetComponent<AdaptivityHumanRef>().AdaptivityHuman.Color;
            VallelioAdaptivityManager.Instance.LogRecord(currentAbilityType, posRecord.LogPositions(player.position, human.transform.position));
            posRecord = new AdaptivityCore.AdaptivityCore.Persistence.AdditionalDataRecord();
        }

        if (human == WantedHuman)
        {
            StartCoroutine(DisableBeam());
            caughtHumans++;

            if (runData.IsAdaptivityEnabled)
            {
                // A catch 12 seconds after the pick with no miss gives CORRECT, and one at 45
                // seconds gives PARTIAL. After a miss nothing is set here, as PARTIAL was already
                // set at that miss.
                if (!adaptivityHumanFailed && itemTimePassed < itemTimeTreshold)
                {
                    VallelioAdaptivityManager.Instance.SetItemOutcome(currentAbilityType, AdaptivityItem.AnswerState.CORRECT);
                }
                else if (!adaptivityHumanFailed)
                {
                    VallelioAdaptivityManager.Instance.SetItemOutcome(currentAbilityType, AdaptivityItem.AnswerState.PARTIAL);
                }
                // The next wanted human is chosen before the caught one is respawned, so the
                // caught one cannot be chosen again straight away.
                PickAdaptivityHuman();
            }
            else
            {
                PickRandomHuman();
            }

            // With MaxPlayTime 60 and playTime 50, playTime becomes 40, raising the time left from
            // 10 to 20 seconds.
            playTime -= timeReward;
            additionalTimerText.text = "+" + string.Format("{0}", timeReward);
            // CheckTime fades the reward text over these 3 seconds.
            timeToDisplayTimeReward = 3f;
            additionalTimerText.color = timeRewardColor;
            ufoNotificationMaterial.ChangeUfoMaterialToCorrectHumanLight();
        }
        else if (distance > 0.5f && ignoreFailedHumans == false)
        {
            // This branch runs only when the ground point was more than 0.5 from the wanted human
            // at the last CheckHumanDistance and ignoreFailedHumans is false.
            if (runData.IsAdaptivityEnabled && !adaptivityHumanFailed)
            {
                VallelioAdaptivityManager.Instance.SetItemOutcome(currentAbilityType, AdaptivityItem.AnswerState.PARTIAL);
                adaptivityHumanFailed = true;
            }

            wrongHumans++;
            fadeOutText.StartFadeOut();

            ufoNotificationMaterial.ChangeUfoMaterialToWrongHumanLight();
        }

        // The old object stays in humanList after Destroy; under Unity's equality it then compares
        // equal to null, so the pick and logging loops skip it.
        humanList.Add(humanSpawn.DestroyAndRespawnHuman(human));
        caughtHumanValue.text = caughtHumans.ToString();
    }

    private IEnumerator DisableBeam()
    {
        // Raising the light 1000 units for 2 seconds takes the beam out of play; the relative
        // offsets cancel, restoring its height.
        Transform ufoLight = player.GetComponentInChildren<UfoLight>().transform;
        ufoLight.position += new Vector3(0, 1000, 0);
        yield return new WaitForSeconds(2);
        ufoLight.position += new Vector3(0, -1000, 0);
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            // Only this component is destroyed, not its GameObject.
            Destroy(this);
        }
    }

    private void Start()
    {
        ingameMenuManager = IngameMenuManager.Instance;
        audioManager = AudioManager.Instance;
        audioManager.GameModeMutedSonification = false;
        SetupRunData();

        timeRewardColor = new Color32(148, 238, 66, 255);

        // A stored seed of 0 means none, so one from 1 to 99998 is drawn, since Range's integer
        // maximum is exclusive.
        if (runData.Seed == 0)
        {
            seed = UnityEngine.Random.Range(1, 99999);
        }
        else
        {
            seed = runData.Seed;
        }

        if (runData.IsAdaptivityEnabled)
        {
            // Defaults to 0 when no ability has been stored.
            float startingAbility = PersistenceAdaptivityManager.Instance.CurrentAbility(currentAbilityType) ?? 0;
            UnityEngine.Debug.Log("initial Ability: " + startingAbility);
            VallelioAdaptivityManager.Instance.InitializeSession(currentAbilityType, startingAbility, new StageGeneratorUfo2D(seed, runData, runData.HumanGroups), new List<int>() { seed, runData.HumanGroups });
            currentStage = (UfoStage2D)VallelioAdaptivityManager.Instance.NextStage(currentAbilityType);
            // City and humans come from the same stage in adaptivity mode and from the same seed
            // otherwise.
            cityBuilder.BuildCity(currentStage);
            humanSpawn.SpawnHumans(currentStage);
        }
        else
        {
            cityBuilder.BuildCity(seed);
            humanSpawn.SpawnHumans(runData.HumanGroups, seed);
        }

        carSpawn.SpawnCars();

        reference = GameObject.FindGameObjectWithTag("Reference").transform;
        player = GameObject.FindGameObjectWithTag("Player").transform;
        // Must follow spawning, since it gathers every object tagged Human.
        humanList = GameObject.FindGameObjectsWithTag("Human").ToList();
        // Created before the first pick, which writes into it.
        if (posRecord == null)
        {
            posRecord = new AdaptivityCore.AdaptivityCore.Persistence.AdditionalDataRecord();
        }

        if (runData.IsAdaptivityEnabled)
        {
            PickAdaptivityHuman();
        }
        else
        {
            PickRandomHuman();
        }
    }

    private void Update()
    {
        if (runData.IsAdaptivityEnabled)
        {
            VallelioAdaptivityManager.Instance.ToggleGraphActivation();
        }

        // The timer only advances while time is not paused; when it runs out, the rest of the
        // frame is skipped.
        if (Time.timeScale > 0 && CheckTime())
        {
            return;
        }

        // A campaign game over from a catch leaves no wanted human before the menu stops play.
        if (ingameMenuManager.IsGamePlaying() && WantedHuman != null)
        {
            CheckHumanDistance();

            // Target
            float targetX = WantedHuman.transform.position.x;
            float targetZ = WantedHuman.transform.position.z;
            // Both positions are flattened to Y 0 and turned -30 degrees about the vertical axis,
            // then sent with the reference's world scale and the run's axis type.
            audioManager.UpdatePosition(Address.Target, Quaternion.Euler(0f, -30f, 0f) * new Vector3(targetX, 0f, targetZ), reference.lossyScale, runData.AxisType);

            // Player
            float playerX = player.transform.position.x;
            float playerZ = player.transform.position.z;
            audioManager.UpdatePosition(Address.Player, Quaternion.Euler(0f, -30f, 0f) * new Vector3(playerX, 0f, playerZ), reference.lossyScale, runData.AxisType);
        }
    }

    private void PickRandomHuman()
    {
        WantedHuman = null;
        while (WantedHuman == null)
        {
            // && binds tighter than ||, so a campaign ends once its score is reached, and any run
            // ends when no humans are left. With ScoreToReach 10 and 10 catches, GameOver runs and
            // WantedHuman stays null.
            if (runData.IsCampaignLevel && caughtHumans >= runData.ScoreToReach || humanList.Count == 0)
            {
                GameOver();
                return;
            }

            // Each draw is removed from the list; a destroyed entry compares equal to null, so the
            // loop draws again.
            int randomIndex = UnityEngine.Random.Range(0, humanList.Count);
            WantedHuman = humanList[randomIndex];
            humanList.Remove(WantedHuman);
        }

        RuntimePreviewGenerator.BackgroundColor = new Color(0, 0, 0, 0);
        // Renders a 64 by 64 preview of the chosen human on a transparent background for the
        // wanted poster.
        wantedImage.texture = RuntimePreviewGenerator.GenerateModelPreview(WantedHuman.transform, 64, 64, false);
    }

    /// <summary>
    /// Takes the next item from the adaptivity manager, denying items whose object is gone or is
    /// the current wanted human. It then logs the choice and restarts the item timer.
    /// </summary>
    private void PickAdaptivityHuman()
    {
        VallelioAdaptivityManager.Instance.CurrentItem(currentAbilityType).Stage.UpdateItemParameter(currentAbilityType);

        //This syncs the difficulty from Adaptivity Manager to GUI to keep x axis and difficulty aligned on a given timestamp
        VallelioAdaptivityManager.Instance.RecordAllDifficulties(currentAbilityType);
        AdaptivityHuman aHuman = (AdaptivityHuman)VallelioAdaptivityManager.Instance.NextItem(currentAbilityType);
        // Check if Reference still exists due to a bug where humans were deleted by script and not respawning and the indices mismatched
        while (aHuman.Reference == null)
        {
            aHuman = (AdaptivityHuman)VallelioAdaptivityManager.Instance.DenyItem(currentAbilityType, aHuman);
        }

        // Check if current Item is the queried new Item to avoid catching the same human twice in case of a faulty ItemGenerator
        while (aHuman.Reference == null || aHuman.Reference.gameObject == WantedHuman)
        {
            UnityEngine.Debug.Log("Next Human is the same as current one choose another one");
            aHuman = (AdaptivityHuman)VallelioAdaptivityManager.Instance.DenyItem(currentAbilityType, aHuman);
        }

        // A new item starts with no wrong catch.
        adaptivityHumanFailed = false;

        posRecord.SpecialDataDescriptor = "nextHuman";
        posRecord.SpecialData = (int)aHuman.Color;
        VallelioAdaptivityManager.Instance.LogRecord(currentAbilityType, posRecord.LogPositions(player.position, aHuman.Reference.transform.position));
        posRecord = new AdaptivityCore.AdaptivityCore.Persistence.AdditionalDataRecord();

        WantedHuman = aHuman.Reference.gameObject;
        // Removing it keeps the wanted human out of radius logging and out of the humans left to
        // draw.
        humanList.Remove(WantedHuman);

        RuntimePreviewGenerator.BackgroundColor = new Color(0, 0, 0, 0);
        wantedImage.texture = RuntimePreviewGenerator.GenerateModelPreview(WantedHuman.transform, 64, 64, false);

        itemTimePassed = 0;
    }

    /// <summary>
    /// Returns true only when the round has just ended by time; the timer UI updates only while the
    /// menu reports play.
    /// </summary>
    private bool CheckTime()
    {
        playTime += Time.deltaTime;
        itemTimePassed += Time.deltaTime;

        if (timeToDisplayTimeReward > 0)
        {
            timeToDisplayTimeReward -= Time.deltaTime;

            Color tempColor = additionalTimerText.color;
            // Alpha falls by the frame time over the time still left, so the fade speeds up toward
            // the end: at 0.5 seconds left and a 0.016-second frame, it drops about 0.032.
            tempColor.a -= Time.deltaTime / timeToDisplayTimeReward;
            additionalTimerText.color = tempColor;
        }
        else if (additionalTimerText.text.Length > 0)
        {
            // Clears the text and restores the full-alpha colour for the next reward.
            additionalTimerText.text = "";
            additionalTimerText.color = timeRewardColor;
        }

        if (ingameMenuManager.IsGamePlaying())
        {
            // With MaxPlayTime 60 and playTime 45, the bar is a quarter full and the text reads
            // 15.0.
            timerImage.fillAmount = (runData.MaxPlayTime - playTime) / runData.MaxPlayTime;
            timerText.text = string.Format("{0:0.0}", runData.MaxPlayTime - playTime);

            if (playTime > runData.MaxPlayTime)
            {
                timerText.text = string.Empty;
                GameOver();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Measures the horizontal distance from the ground point to the wanted human's collider;
    /// without a collider, distance keeps its last value.
    /// </summary>
    private void CheckHumanDistance()
    {
        // we need to ignore height, therefore set y = 0
        Vector3 pointRef = new Vector3(groundPoint.position.x, 0, groundPoint.position.z);

        Collider collider = WantedHuman.GetComponentInChildren<Collider>();
        if (collider != null)
        {
            Vector3 humanCoord = new Vector3(collider.transform.position.x, 0, collider.transform.position.z);
            distance = Vector3.Distance(pointRef, humanCoord);
        }
        else
        {
            UnityEngine.Debug.LogWarning("Wanted human without distance, can't update distance");
        }

        if (runData.IsAdaptivityEnabled)
        {
            try
            {
                AdaptivityHuman aHuman = (AdaptivityHuman)VallelioAdaptivityManager.Instance.CurrentItem(currentAbilityType);
                // Below the item's threshold the number is hidden. Math.Round rounds halves to
                // even, so 6.5 shows as 6 and 7.5 as 8.
                distanceValue.text = distance < aHuman.HideDistanceTextThreshold ? LanguageHelper.GetText("ufoOverlay_distance_value_hidden") : Math.Round(distance).ToString();
            }
            catch (System.Collections.Generic.KeyNotFoundException e)
            {
                // When the current item cannot be found, the readout is left unchanged and the
                // exception only logged.
                UnityEngine.Debug.Log("EstimationSession is already closed and needs to be re-initialized" + e.Message);
            }
        }
        else
        {
            // Without adaptivity the number is hidden below a fixed 3 units.
            distanceValue.text = distance < 3 ? LanguageHelper.GetText("ufoOverlay_distance_value_hidden") : Math.Round(distance).ToString();
        }
    }

    private void GameOver()
    {
        // Both high scores are read before the result is sent.
        float highScore = PersistenceManager.Instance.GetHighScoreForCurrentProfile(runData);
        float globalHighScore = PersistenceManager.Instance.GetHighScore(runData);

        if (runData.IsAdaptivityEnabled)
        {
            VallelioAdaptivityManager.Instance.FinishSession(currentAbilityType);
            PersistenceManager.Instance.CheckAchievementsForGame(AchievementType.Ufo, caughtHumans);
        }

        runData.SetValues(caughtHumans, wrongHumans, seed);
        PersistenceManager.Instance.SendResult(runData);

        string highScoreText = "";
        bool isReset = false;
        // A campaign run passes if caughtHumans reaches ScoreToReach, which invokes the completion
        // callback; otherwise isReset is set and passed on. Other runs compare against the high
        // scores: with a personal best of 8, a global best of 12 and 10 catches, the personal-best
        // text is shown.
        if (runData.IsCampaignLevel)
        {
            if (caughtHumans >= runData.ScoreToReach)
            {
                runData.OnCampaignLevelCompleted.Invoke();
                highScoreText = LanguageHelper.GetText("game_CampaignCompleted");
            }
            else
            {
                isReset = true;
                highScoreText = LanguageHelper.GetText("game_CampaignNotCompleted");
            }
        }
        else if (caughtHumans > highScore)
        {
            if (caughtHumans > globalHighScore)
            {
                highScoreText = LanguageHelper.GetText("game_HighScoreNew");
            }
            else
            {
                highScoreText = LanguageHelper.GetText("game_PersonalHighScoreNew");
            }
        }
        else
        {
            highScoreText = LanguageHelper.GetText("game_HighScoreValue", new string[] { highScore.ToString() });
        }

        ingameMenuManager.DeclareGameOver(
            LanguageHelper.GetText("game_GameOver"),
            LanguageHelper.GetText("game_CaughtHumans", new string[] { caughtHumans.ToString(), highScoreText }),
            isReset
        );
    }

    /// <summary>
    /// Logs one record per listed human whose horizontal distance to center is under radius, with Y
    /// fixed at 1 on both points. Every listed human must carry an AdaptivityHumanRef.
    /// </summary>
    private void LogHumansInRadius(Vector3 center, float radius = DefaultHumanLoggingRadius)
    {
        foreach (GameObject human in humanList)
        {
            // Destroyed humans still in the list compare equal to null and are skipped.
            if (human == null)
            {
                continue;
            }

            Vector3 humanPos = new Vector3(human.transform.position.x, 1, human.transform.position.z);
            Vector3 centerPosition = new Vector3(center.x, 1, center.z);
            if (Vector3.Distance(humanPos, centerPosition) < radius)
            {
                Vector3 pos = human.transform.position;
                int color = (int)human.GetComponent<AdaptivityHumanRef>().AdaptivityHuman.Color;
                AdditionalDataRecord humanInRadiusRecord = new()
                {
                    SpecialData = color,
                    SpecialDataDescriptor = "humanInRadius",
                    TargetPositionX = pos.x,
                    TargetPositionY = pos.y,
                    TargetPositionZ = pos.z,
                    PlayerPositionX = center.x,
                    PlayerPositionY = center.y,
                    PlayerPositionZ = center.z
                };
                VallelioAdaptivityManager.Instance.LogRecord(currentAbilityType, humanInRadiusRecord);
            }
        }
    }

    private void SetupRunData()
    {
        // The as-cast gives null for missing or non-UFO run data, in which case a new UfoRunData
        // is used.
        runData = GameManager.Instance.RunDataToLoad as UfoRunData;
        if (runData == null)
        {
            runData = new UfoRunData();
        }

        runData.IsCanceledGame = false;
    }
}
