using System;
using System.Globalization;
using UnityEngine;

namespace AdaptivityCore
{
    /// <summary>
    /// Records an item a session served, with its parameters and, once answered, the outcome and
    /// the ability before and after the answer. The item's parameters are copied, so the record
    /// can estimate an ability in later sessions without the item.
    /// </summary>
    [Serializable]
    public class ChangeItemRecord
    {
        [SerializeField] private string createdAt;
        [SerializeField] private string taskId;
        [SerializeField] private string stageGuid;
        [SerializeField] private int poolIdx;
        [SerializeField] private float difficulty;
        [SerializeField] private float normalizedDifficulty;
        [SerializeField] private float discriminatingPower;
        [SerializeField] private float guessingProbability;
        [SerializeField] private AdaptivityItem.AnswerState outcome;
        [SerializeField] private float abilityBefore;
        [SerializeField] private float abilityAfter;
        [NonSerialized] private AdaptivityItem item;

        public AdaptivityItem.AnswerState Outcome { get => outcome; set => outcome = value; }

        /// <summary>
        /// The served item; null for records read back from a window.
        /// </summary>
        internal AdaptivityItem Item => item;

        /// <summary>
        /// The difficulty on the session's ability scale when the record was last filled.
        /// </summary>
        internal float NormalizedDifficulty => normalizedDifficulty;
        internal float DiscriminatingPower => discriminatingPower;
        internal float GuessingProbability => guessingProbability;

        /// <summary>
        /// Copies the item and its current parameters into the record.
        /// </summary>
        internal void SetItem(AdaptivityItem servedItem, float normalized)
        {
            createdAt ??= DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            item = servedItem;
            taskId = servedItem.TaskId;
            stageGuid = servedItem.StageGuid;
            poolIdx = servedItem.Stage != null ? servedItem.Stage.PoolIdx : -1;
            difficulty = servedItem.Difficulty;
            normalizedDifficulty = normalized;
            discriminatingPower = servedItem.DiscriminatingPower;
            guessingProbability = servedItem.GuessingProbability;
        }

        /// <summary>
        /// Stores the outcome and the estimates around it.
        /// </summary>
        internal void SetAnswer(AdaptivityItem.AnswerState answer, float before, float after)
        {
            outcome = answer;
            abilityBefore = before;
            abilityAfter = after;
        }
    }
}
