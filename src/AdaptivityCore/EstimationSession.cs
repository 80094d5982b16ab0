using System;
using System.Collections.Generic;
using System.Globalization;
using AdaptivityCore.AdaptivityCore.Persistence;
using UnityEngine;

namespace AdaptivityCore
{
    /// <summary>
    /// Estimates one ability from an item pool: it serves the most informative item at the current
    /// estimate, takes the answers and re-estimates. Only the fields marked [SerializeField] travel
    /// in the session's JSON; the pool, the criteria, the estimator and the earlier sessions' window
    /// stay out of it.
    /// </summary>
    [Serializable]
    public class EstimationSession
    {
        [SerializeField] private string guid;
        [SerializeField] private string profileId;
        [SerializeField] private AbilityType abilityType;
        [SerializeField] private float initialAbility;
        [SerializeField] private float currentAbility;
        [SerializeField] private float lowerBound;
        [SerializeField] private float upperBound;
        [SerializeField] private bool normalizationActive;
        /// <summary>
        /// The raw difficulty range of the pool, mapped onto LowerBound..UpperBound.
        /// </summary>
        [SerializeField] private float minDifficulty;
        [SerializeField] private float maxDifficulty;
        [SerializeField] private int sizeOfItemWindow;
        [SerializeField] private int stageGenerationDataOne;
        [SerializeField] private int stageGenerationDataTwo;
        [SerializeField] private string createdAt;
        [SerializeField] private string applicationVersion;
        [SerializeField] private RuntimePlatform operatingSystem;
        [SerializeField] private string operatingSystemVersion;
        /// <summary>
        /// Oldest first: PersistenceAdaptivityManager walks it backwards for the newest answers.
        /// </summary>
        [SerializeField] private List<ChangeItemRecord> changeItemRecords = new List<ChangeItemRecord>();
        [SerializeField] private List<AdditionalDataRecord> additionalDataRecords = new List<AdditionalDataRecord>();
        /// <summary>
        /// Each RecordAllDifficulties call appends the raw difficulty of every pool item in pool order.
        /// </summary>
        [SerializeField] private List<float> recordedDifficulties = new List<float>();

        [NonSerialized] private IInformationCriteria criteria;
        [NonSerialized] private IAbilityEstimator estimator;
        [NonSerialized] private List<IAdaptivityStage> stages = new List<IAdaptivityStage>();
        [NonSerialized] private List<AdaptivityItem> itemPool = new List<AdaptivityItem>();
        [NonSerialized] private HashSet<AdaptivityItem> poolItems = new HashSet<AdaptivityItem>();
        [NonSerialized] private HashSet<AdaptivityItem> deniedItems = new HashSet<AdaptivityItem>();
        [NonSerialized] private HashSet<AdaptivityItem> answeredItems = new HashSet<AdaptivityItem>();
        /// <summary>
        /// The answered records of earlier sessions; they count for the estimate only.
        /// </summary>
        [NonSerialized] private List<ChangeItemRecord> windowRecords = new List<ChangeItemRecord>();
        [NonSerialized] private AdaptivityItem currentItem;
        /// <summary>
        /// The stage the current item was selected for; the selection holds until an answer or a
        /// denial.
        /// </summary>
        [NonSerialized] private IAdaptivityStage selectedFor;
        [NonSerialized] private bool selectionValid;

        /// <param name="itemWindow">records of earlier sessions to load, or null</param>
        public EstimationSession(AbilityType abilityType, IInformationCriteria criteria, IAbilityEstimator estimator, float initialAbility, int sizeOfItemWindow, ChangeItemRecord[] itemWindow)
        {
            this.abilityType = abilityType;
            this.criteria = criteria;
            this.estimator = estimator;
            this.initialAbility = initialAbility;
            currentAbility = initialAbility;
            this.sizeOfItemWindow = sizeOfItemWindow;
            if (itemWindow != null)
            {
                LoadItemWindow(itemWindow);
            }
        }

        public string Guid { get => guid; set => guid = value; }
        public string ProfileId { get => profileId; set => profileId = value; }
        public AbilityType AbilityType => abilityType;
        public float CurrentAbility => currentAbility;
        public int SizeOfItemWindow => sizeOfItemWindow;
        public AdaptivityItem CurrentItem => currentItem;
        public List<AdaptivityItem> ItemPool => itemPool;
        public List<ChangeItemRecord> ChangeItemRecords => changeItemRecords;

        /// <summary>
        /// Setting a bound moves the current ability inside it; a NaN ability becomes the lower bound.
        /// </summary>
        public float LowerBound
        {
            get => lowerBound;
            set
            {
                lowerBound = value;
                if (float.IsNaN(currentAbility) || currentAbility < value) currentAbility = value;
            }
        }

        public float UpperBound
        {
            get => upperBound;
            set
            {
                upperBound = value;
                if (currentAbility > value) currentAbility = value;
            }
        }

        /// <summary>
        /// When set, items are compared on their difficulties mapped into LowerBound..UpperBound;
        /// the items keep their raw difficulties.
        /// </summary>
        public bool NormalizationActive { get => normalizationActive; set => normalizationActive = value; }
        public int StageGenerationDataOne { get => stageGenerationDataOne; set => stageGenerationDataOne = value; }
        public int StageGenerationDataTwo { get => stageGenerationDataTwo; set => stageGenerationDataTwo = value; }
        public DateTime CreatedAt { set => createdAt = value.ToString("o", CultureInfo.InvariantCulture); }
        public string ApplicationVersion { get => applicationVersion; set => applicationVersion = value; }
        public RuntimePlatform OperatingSystem { get => operatingSystem; set => operatingSystem = value; }
        public string OperatingSystemVersion { get => operatingSystemVersion; set => operatingSystemVersion = value; }

        /// <summary>
        /// Builds the pool: gives each stage its index, generates its items once for this ability,
        /// adds those not yet in the pool and takes the raw difficulty range.
        /// </summary>
        public void SetStagePool(List<IAdaptivityStage> stagesToAdd)
        {
            foreach (IAdaptivityStage stage in stagesToAdd)
            {
                stage.PoolIdx = stages.Count;
                stages.Add(stage);
                foreach (AdaptivityItem item in stage.GenItems(abilityType))
                {
                    if (poolItems.Add(item)) itemPool.Add(item);
                }
            }

            minDifficulty = float.PositiveInfinity;
            maxDifficulty = float.NegativeInfinity;
            foreach (AdaptivityItem item in itemPool)
            {
                if (float.IsNaN(item.Difficulty) || float.IsInfinity(item.Difficulty)) continue;
                minDifficulty = Math.Min(minDifficulty, item.Difficulty);
                maxDifficulty = Math.Max(maxDifficulty, item.Difficulty);
            }
            if (minDifficulty > maxDifficulty)
            {
                minDifficulty = maxDifficulty = 0;
            }
        }

        /// <summary>
        /// The item with the most information at the current ability among those not denied and not
        /// answered in this session (of the stage, unless it is null), ties by pool order. When none
        /// is left, the answered ones that are not denied; null when all are denied. Until an answer,
        /// a denial or a reset of the denials it returns the same item again.
        /// </summary>
        public AdaptivityItem GetNextItem(IAdaptivityStage stage)
        {
            if (selectionValid && selectedFor == stage)
            {
                return currentItem;
            }

            AdaptivityItem next = MostInformative(stage, false) ?? MostInformative(stage, true);
            selectedFor = stage;
            selectionValid = next != null;
            if (next != null && next != currentItem)
            {
                currentItem = next;
                ChangeItemRecord record = new ChangeItemRecord();
                record.SetItem(next, Normalized(next.Difficulty));
                changeItemRecords.Add(record);
            }
            return next;
        }

        public void DenyItem(AdaptivityItem item)
        {
            deniedItems.Add(item);
            selectionValid = false;
        }

        public void ResetDeniedItems()
        {
            deniedItems.Clear();
            selectionValid = false;
        }

        /// <summary>
        /// Stores the outcome of the item (the current one when item is null) and re-estimates the
        /// ability from the loaded window and this session's answers. CurrentItem stays as it is.
        /// </summary>
        /// <param name="additionalData">an AdditionalDataRecord to log with the answer, or null</param>
        public void AnswerItem(AdaptivityItem.AnswerState outcome, AdaptivityItem item, object additionalData)
        {
            AdaptivityItem answered = item ?? currentItem;
            answered.Outcome = outcome;
            answeredItems.Add(answered);
            selectionValid = false;

            // The item's open record takes the answer; an item answered again, or never served by
            // this session, gets a new one.
            ChangeItemRecord record = changeItemRecords.FindLast(r => r.Item == answered);
            if (record == null || record.Outcome != AdaptivityItem.AnswerState.Undefined)
            {
                record = new ChangeItemRecord();
                changeItemRecords.Add(record);
            }
            record.SetItem(answered, Normalized(answered.Difficulty));
            record.Outcome = outcome;

            float before = currentAbility;
            List<(float, float, float, float)> responses = new List<(float, float, float, float)>();
            windowRecords.ForEach(r => AddResponse(responses, r));
            changeItemRecords.ForEach(r => AddResponse(responses, r));
            currentAbility = estimator.EstimateAbility(responses, currentAbility, lowerBound, upperBound);
            record.SetAnswer(outcome, before, currentAbility);

            if (additionalData != null)
            {
                LogRecord(additionalData);
            }
        }

        /// <summary>
        /// Keeps the answered records of earlier sessions for the estimate; empty slots are skipped.
        /// </summary>
        public void LoadItemWindow(ChangeItemRecord[] records)
        {
            windowRecords.Clear();
            foreach (ChangeItemRecord record in records)
            {
                if (record != null && Score(record.Outcome).HasValue) windowRecords.Add(record);
            }
        }

        /// <summary>
        /// Adds an AdditionalDataRecord to the session's data.
        /// </summary>
        public void LogRecord(object record)
        {
            additionalDataRecords.Add((AdditionalDataRecord)record);
        }

        /// <summary>
        /// Appends the raw difficulty of every pool item, in pool order, to the session's data.
        /// </summary>
        public void RecordAllDifficulties()
        {
            itemPool.ForEach(item => recordedDifficulties.Add(item.Difficulty));
        }

        /// <summary>
        /// Lets every stage recalculate its items' parameters.
        /// </summary>
        public void UpdateItemParameter()
        {
            stages.ForEach(stage => stage.UpdateItemParameter(abilityType));
        }

        private AdaptivityItem MostInformative(IAdaptivityStage stage, bool answered)
        {
            AdaptivityItem best = null;
            float bestInformation = 0;
            foreach (AdaptivityItem item in itemPool)
            {
                if (deniedItems.Contains(item) || answeredItems.Contains(item) != answered || (stage != null && item.Stage != stage))
                {
                    continue;
                }
                float information = criteria.GetInformation(currentAbility, Slope(item.DiscriminatingPower), Normalized(item.Difficulty), Guessing(item.GuessingProbability));
                if (best == null || information > bestInformation)
                {
                    best = item;
                    bestInformation = information;
                }
            }
            return best;
        }

        /// <summary>
        /// The difficulty on the ability scale: mapped from the pool's raw range into
        /// LowerBound..UpperBound when normalization is active (the middle for a pool of one
        /// difficulty), else as it is.
        /// </summary>
        private float Normalized(float difficulty)
        {
            if (!normalizationActive)
            {
                return difficulty;
            }
            if (maxDifficulty <= minDifficulty)
            {
                return (lowerBound + upperBound) / 2;
            }
            float mapped = lowerBound + (difficulty - minDifficulty) / (maxDifficulty - minDifficulty) * (upperBound - lowerBound);
            return Math.Clamp(mapped, lowerBound, upperBound);
        }

        /// <summary>
        /// An item's discrimination is given for the whole ability scale, so the slope per unit is
        /// that divided by the scale's width.
        /// </summary>
        private float Slope(float discrimination)
        {
            return upperBound > lowerBound ? discrimination / (upperBound - lowerBound) : discrimination;
        }

        private static float Guessing(float guessing)
        {
            return float.IsNaN(guessing) ? 0 : Math.Clamp(guessing, 0f, 0.99f);
        }

        /// <summary>
        /// The score of an outcome for the estimate; null for outcomes that are no answer.
        /// </summary>
        private static float? Score(AdaptivityItem.AnswerState outcome)
        {
            switch (outcome)
            {
                case AdaptivityItem.AnswerState.Correct: return 1;
                case AdaptivityItem.AnswerState.Incorrect: return 0;
                case AdaptivityItem.AnswerState.PARTIAL: return 0.5f;
                default: return null;
            }
        }

        private void AddResponse(List<(float, float, float, float)> responses, ChangeItemRecord record)
        {
            float? score = Score(record.Outcome);
            if (score.HasValue)
            {
                responses.Add((Slope(record.DiscriminatingPower), record.NormalizedDifficulty, Guessing(record.GuessingProbability), score.Value));
            }
        }
    }
}
