using System;
using UnityEngine;

namespace AdaptivityCore
{
    /// <summary>
    /// One task of an item pool with its item response parameters and the answer given to it.
    /// </summary>
    [Serializable]
    public class AdaptivityItem
    {
        /// <summary>
        /// The games name the same states differently, so the synonyms share one value.
        /// </summary>
        public enum AnswerState
        {
            Undefined = 0,
            UNDEFINED = 0,
            NULL = 0,
            NotSet = 0,
            Correct = 1,
            CORRECT = 1,
            OK = 1,
            Right = 1,
            Success = 1,
            Incorrect = 2,
            NOK = 2,
            Wrong = 2,
            Fail = 2,
            PARTIAL = 3,
            SUPPORTED = 4
        }

        [SerializeField] private float difficulty;
        [SerializeField] private float discriminatingPower;
        [SerializeField] private float guessingProbability;
        [SerializeField] private AnswerState outcome;
        [SerializeField] private string stageGuid;
        [SerializeField] private string taskId;

        /// <summary>
        /// Not serialized: the stage holds its items, so it would be a cycle.
        /// </summary>
        [NonSerialized] private IAdaptivityStage stage;

        /// <summary>
        /// The raw difficulty the stage computed; sessions normalise it only for comparison.
        /// </summary>
        public float Difficulty { get => difficulty; set => difficulty = value; }
        public float DiscriminatingPower { get => discriminatingPower; set => discriminatingPower = value; }
        public float GuessingProbability { get => guessingProbability; set => guessingProbability = value; }
        public AnswerState Outcome { get => outcome; set => outcome = value; }
        public IAdaptivityStage Stage { get => stage; set => stage = value; }
        public string StageGuid { get => stageGuid; set => stageGuid = value; }
        public string TaskId { get => taskId; set => taskId = value; }
    }
}
