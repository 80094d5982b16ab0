using System.Collections.Generic;

namespace AdaptivityCore
{
    /// <summary>
    /// Runs one estimation session per ability and serves the games their items.
    /// </summary>
    public interface IAdaptivityManager
    {
        void InitializeSession(AbilityType abilityType, float initialAbility = 0, IStageGenerator generator = null, List<int> stageGenerationInfo = null, IInformationCriteria criteria = null, IAbilityEstimator estimator = null);
        IAdaptivityStage NextStage(AbilityType ability);
        AdaptivityItem NextItem(AbilityType abilityType);
        AdaptivityItem CurrentItem(AbilityType abilityType);
        AdaptivityItem DenyItem(AbilityType a, AdaptivityItem item, IAdaptivityStage stage = null);
        void SetItemOutcome(AbilityType abilityType, AdaptivityItem.AnswerState outcome);
        void RecordAllDifficulties(AbilityType a);
        void LogRecord(AbilityType abilityType, object record);
        void ToggleGraphActivation();
        EstimationSession FinishSession(AbilityType abilityType);
        List<EstimationSession> FinishAllSessions();
    }
}
