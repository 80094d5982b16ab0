using System;
using System.Collections.Generic;
using AdaptivityCore;
using AdaptivityCore.AdaptivityCore.Persistence;
using UnityEngine;


/// <summary>
/// Class representing a manager for the AdaptivityFramework
/// </summary>
public class VallelioAdaptivityManager : IAdaptivityManager {
	/// <summary>
	/// Created lazily on first access to Instance. The private constructor leaves that property as
	/// the only way to obtain it.
	/// </summary>
	private static VallelioAdaptivityManager instance;
	
	/// <summary>
	/// The size of an item window
	/// </summary>
	public static int SizeOfItemWindow { get; } = 5;
	
	/// <summary>
	/// The object which visualizes the adaptivity process
	/// </summary>
	private GameObject graphObject;
	
	/// <summary>
	/// Dictionary for the current estimation sessions
	/// </summary>
	private Dictionary<AbilityType, EstimationSession> estimationSessions = new Dictionary<AbilityType, EstimationSession>();

	/// <summary>
	/// the default discrimination power for all item pool elements
	/// </summary>
	private float defaultDiscriminationPower = 1.0f * 12;

	private VallelioAdaptivityManager() {
		
	}

	/// <summary>
	/// The AdaptivityManager instance
	/// </summary>
	public static VallelioAdaptivityManager Instance { 
		get {
			if (instance == null) {
				instance = new VallelioAdaptivityManager();
			}
			return instance;
		}
	}

	/// <summary>
	/// Gets or sets the graph object which visualizes the adaptivity process
	/// </summary>
	public GameObject GraphObject {
		get { return graphObject; }
		set { graphObject = value; } 
	}

	/// <summary>
	/// Gets the default discrimination power.
	/// </summary>
	public float DefaultDiscriminationPower {
		get { return this.defaultDiscriminationPower; }
	}

	/// <summary>
	/// Denies the item.
	/// </summary>
	/// <param name="abilityType">The AbilityType.</param>
	/// <param name="item">The item.</param>
	/// <param name="stage">The stage.</param>
	/// <returns>the next item</returns>
	public AdaptivityItem DenyItem(AbilityType abilityType, AdaptivityItem item, IAdaptivityStage stage = null) {
		// Denying comes before selection so the denied item is excluded from the pick.
		estimationSessions[abilityType].DenyItem(item);
		return estimationSessions[abilityType].GetNextItem(stage);
	}

	/// <summary>
	/// Resets the denied items.
	/// </summary>
	/// <param name="abilityType">The AbilityType.</param>
	public void ResetDeniedItems(AbilityType abilityType) {
		estimationSessions[abilityType].ResetDeniedItems();
	}

	/// <summary>
	/// Records all difficulties
	/// </summary>
	/// <param name="abilityType">The AbilityType.</param>
	public void RecordAllDifficulties(AbilityType abilityType) {
		// Only the Default ability records difficulties. For any other ability this does nothing.
		if (abilityType == AbilityType.Default) {
			estimationSessions[abilityType].RecordAllDifficulties();
		}
	}
	
	/// <summary>
	/// Loads the item window records.
	/// </summary>
	/// <param name="abilityType">The AbilityType</param>
	public void LoadRecords(AbilityType abilityType) {

		// The cast to int makes the order of AbilityType pick the persisted item window, so
		// reordering or inserting enum members reads another ability's records.
		ItemWindow itemWindow = PersistenceAdaptivityManager.Instance.ItemWindows[(int) abilityType];
		
		// A window saved without records gets SizeOfItemWindow empty slots, here 5. The array is
		// stored back on the persisted window, so later saves see the same array.
		if (itemWindow.ChangeItemRecords == null) {
			itemWindow.ChangeItemRecords = new ChangeItemRecord[SizeOfItemWindow];
		}
		
		estimationSessions[abilityType].LoadItemWindow(itemWindow.ChangeItemRecords);
	}

	/// <summary>
	/// Finishes the estimation session.
	/// </summary>
	/// <param name="abilityType">Type of the ability.</param>
	/// <returns>
	/// the finished session
	/// </returns>
	/// <exception cref="System.InvalidOperationException">There is no session for the ability  + abilityType</exception>
	public EstimationSession FinishSession(AbilityType abilityType) {
		EstimationSession session;
		if (!estimationSessions.TryGetValue(abilityType, out session)) {
			throw new InvalidOperationException("There is no session for the ability " + abilityType);
		}

		// The metadata is stamped before saving so the sent session carries it.
		session.CreatedAt = DateTime.UtcNow;
		session.ApplicationVersion = Application.version;
		session.OperatingSystem = Application.platform;
		session.OperatingSystemVersion = SystemInfo.operatingSystem;
		
		Debug.Log("Change Item Records to Save: " + session.ChangeItemRecords.Count);

		PersistenceAdaptivityManager.Instance.SaveWindowAndSendSession(session);

		// After removal, every per-ability call for this ability throws KeyNotFoundException until
		// InitializeSession runs again.
		estimationSessions.Remove(abilityType);
		return session;
	}

	/// <summary>
	/// Finishes all sessions.
	/// </summary>
	/// <returns>the finished sessions</returns>
	public List<EstimationSession> FinishAllSessions() {
		List<EstimationSession> sessions = new List<EstimationSession>();
		// The keys are copied first because FinishSession removes each entry, and changing the
		// dictionary while enumerating its own Keys would throw.
		foreach (AbilityType abilityType in new List<AbilityType>(estimationSessions.Keys)) {
			sessions.Add(FinishSession(abilityType));
		}
		
		return sessions;
	}
	
	/// <summary>
	/// Gets the current ability.
	/// </summary>
	/// <param name="abilityType">Type of the ability.</param>
	/// <returns>the current ability</returns>
	public float GetCurrentAbility(AbilityType abilityType) {
		return estimationSessions[abilityType].CurrentAbility;
	}

	/// <summary>
	/// Initializes the session.
	/// </summary>
	/// <param name="abilityType">The ability type.</param>
	/// <param name="initialAbility">The initial ability.</param>
	/// <param name="generator">The generator.</param>
	/// <param name="stageGenerationInfo">The stage generation information.</param>
	/// <param name="criteria">The criteria.</param>
	/// <param name="estimator">The estimator.</param>
	public void InitializeSession(AbilityType abilityType, float initialAbility = 0, IStageGenerator generator= null, 
		List<int> stageGenerationInfo = null, IInformationCriteria criteria = null, 
		IAbilityEstimator estimator = null) {
		
		Debug.Log("Initial Ability: " + initialAbility);
		Debug.Log("Item Window: " + SizeOfItemWindow);
		
		criteria = criteria ?? new FisherInformation();
		estimator = estimator ?? new MLEHillClimbing {
			ReestimationDivisor = 2
		};
		
		EstimationSession session = new EstimationSession(abilityType, criteria, estimator,  initialAbility, SizeOfItemWindow, null);
		session.Guid = Guid.NewGuid().ToString();
		Profile profile = PersistenceManager.Instance.CurrentProfile;
		// When the profile's bool check fails, the session is saved with a null ProfileId.
		session.ProfileId = profile ? profile.ProfileId : null;

		List<float> difficulties = new List<float>();
		
		// Estimates are kept on a 1 to 10 scale with normalization on.
		session.LowerBound = 1;
		session.UpperBound = 10;
		session.NormalizationActive = true;
		
		// The generator is required despite its null default, since it is dereferenced here. The
		// item pool only exists after this call, so the difficulties are gathered afterwards.
		session.SetStagePool(generator.GenerateStages());

		foreach (AdaptivityItem item in session.ItemPool)
		{
			difficulties.Add(item.Difficulty);
		}
		
		// Add throws if this ability already has a session, so the old one must be finished first.
		estimationSessions.Add(abilityType, session);

		if (Debug.isDebugBuild || Application.isEditor) {
			SetupAdapativityGraph();
			graphObject.GetComponentInChildren<GraphWindow>(true).UpdateGraph(difficulties);
		}
		
		// Stage generation data is taken only from a list of exactly two entries. Any other count
		// leaves both fields unset.
		if (stageGenerationInfo != null && stageGenerationInfo.Count == 2) {
			session.StageGenerationDataOne = stageGenerationInfo[0];
			session.StageGenerationDataTwo = stageGenerationInfo[1];
		}

		// This must follow the Add above, because LoadRecords looks the session up in the
		// dictionary.
		LoadRecords(abilityType);
	}

	/// <summary>
	/// toggles the graph which shows the calculation of the adaptivity process
	/// </summary>
	public void ToggleGraphActivation() {
		// Meant to be polled every frame. GetKeyDown fires once per press of G while Alt is held,
		// so holding the keys toggles only once. graphObject is only created in debug builds or
		// the editor.
		if (Debug.isDebugBuild || Application.isEditor) {
			if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)) {
				if (Input.GetKeyDown(KeyCode.G)) {
					graphObject.SetActive(!graphObject.activeSelf);
				}
			}
		}
	}

	public enum AdaptivityConfiguration
	{
		POOL_DRIVEN,
		PCG_DRIVEN
	}

	/// <summary>
	/// It is never assigned here, so it keeps its zero value, POOL_DRIVEN.
	/// </summary>
	private AdaptivityConfiguration config;
	
	/// <summary>
	/// Generates the next stage.
	/// </summary>
	/// <returns>the next stage</returns>
	/// <exception cref="System.NotImplementedException"></exception>
	/// <exception cref="System.InvalidOperationException">AdaptivityManager seems to be wrong configured!</exception>
	public IAdaptivityStage NextStage() {
		// Both configurations throw, so callers need the overload taking an ability.
		if (config == AdaptivityConfiguration.POOL_DRIVEN)  {
			throw new NotImplementedException();
		} else if (config == AdaptivityConfiguration.PCG_DRIVEN) {
			throw new NotImplementedException();
		} else {
			throw new InvalidOperationException("AdaptivityManager seems to be wrong configured!");
		}
	}

	/// <summary>
	/// Generates the next stage with a given ability.
	/// </summary>
	/// <param name="ability">The ability.</param>
	/// <returns>the next stage</returns>
	/// <exception cref="System.NotImplementedException"></exception>
	/// <exception cref="System.InvalidOperationException">AdaptivityManager seems to be wrong configured!</exception>
	public IAdaptivityStage NextStage(AbilityType ability) {
		if (config == AdaptivityConfiguration.POOL_DRIVEN) {
			// GetNextItem advances the session's current item, so the log below shows the
			// difficulty of the stage just returned.
			IAdaptivityStage stage = estimationSessions[ability].GetNextItem(null).Stage; 
			
			Debug.Log("Next item difficulty: " + estimationSessions[ability].CurrentItem.Difficulty);
			
			return stage;
		} else if (config == AdaptivityConfiguration.PCG_DRIVEN) {
			throw new NotImplementedException();
		} else {
			throw new InvalidOperationException("AdaptivityManager seems to be wrong configured!");
		}
	}
	

	public bool SerializeSession(AbilityType abilityType) {
		throw new NotImplementedException();
	}

	/// <summary>
	/// Generates the next adaptivity item.
	/// </summary>
	/// <param name="abilityType">Type of the ability.</param>
	/// <returns>the next item</returns>
	/// <exception cref="System.NotImplementedException"></exception>
	/// <exception cref="System.InvalidOperationException">AdaptivityManager seems to be wrong configured!</exception>
	public AdaptivityItem NextItem(AbilityType abilityType) {
		if (config == AdaptivityConfiguration.POOL_DRIVEN) {
			AdaptivityItem generatedItem = estimationSessions[abilityType].GetNextItem(null); 
			
			Debug.Log("Next item difficulty: " + generatedItem.Difficulty);
			
			return generatedItem;
		} else if (config == AdaptivityConfiguration.PCG_DRIVEN) {
			throw new NotImplementedException();
		} else {
			throw new InvalidOperationException("AdaptivityManager seems to be wrong configured!");
		}
	}

	/// <summary>
	/// Generates the next item with a given ability and a target stage.
	/// </summary>
	/// <param name="abilityType">Type of the ability.</param>
	/// <param name="stage">The stage.</param>
	/// <returns>the next item</returns>
	/// <exception cref="System.NotImplementedException"></exception>
	/// <exception cref="System.InvalidOperationException">AdaptivityManager seems to be wrong configured!</exception>
	public AdaptivityItem NextItem(AbilityType abilityType, IAdaptivityStage stage) {
		if (config == AdaptivityConfiguration.POOL_DRIVEN) {
			AdaptivityItem generatedItem = estimationSessions[abilityType].GetNextItem(stage); 
			
			Debug.Log("Next item difficulty: " + generatedItem.Difficulty);
			
			return generatedItem;
		} else if (config == AdaptivityConfiguration.PCG_DRIVEN) {
			throw new NotImplementedException();
		} else {
			throw new InvalidOperationException("AdaptivityManager seems to be wrong configured!");
		}
	}

	/// <summary>
	/// Gets the current item.
	/// </summary>
	/// <param name="abilityType">Type of the ability.</param>
	/// <returns>the current item</returns>
	public AdaptivityItem CurrentItem(AbilityType abilityType) {
		return estimationSessions[abilityType].CurrentItem;
	}

	/// <summary>
	/// Updates the item parameter.
	/// </summary>
	/// <param name="abilityType">Type of the ability.</param>
	public void UpdateItemParameter(AbilityType abilityType) {
		estimationSessions[abilityType].UpdateItemParameter();
	}

	/// <summary>
	/// Sets the item outcome.
	/// </summary>
	/// <param name="abilityType">Type of the ability.</param>
	/// <param name="outcome">The outcome.</param>
	public void SetItemOutcome(AbilityType abilityType, AdaptivityItem.AnswerState outcome) {
		
		EstimationSession session = estimationSessions[abilityType];
		Debug.Log("Answer Item: " + outcome);
		
		//answer current item and update ability 
		session.AnswerItem(outcome, null, null);
		//since we have a new estimation, get rid of denied items, so they can be reselected again
		session.ResetDeniedItems();
			
		//go through remaining estimation sessions and check them for the current item
		//then answer it and update ability
		foreach (EstimationSession estimationSession in estimationSessions.Values) {
			// The answering session is skipped so its own estimate is not updated twice.
			if (estimationSession == session) {
				continue;
			}

			// The answered item is passed explicitly, since other sessions have their own current
			// items. Any session whose pool shares this item has its ability updated from the same
			// outcome.
			if (estimationSession.ItemPool.Contains(session.CurrentItem)) {
				estimationSession.AnswerItem(outcome, session.CurrentItem, null);
			}
		}
		
		Debug.Log("New current Ability: " + estimationSessions[abilityType].CurrentAbility);
	}
	 
	/// <summary>
	/// Logs the record.
	/// </summary>
	/// <param name="abilityType">Type of the ability.</param>
	/// <param name="record">The record.</param>
	/// <exception cref="System.InvalidOperationException">
	/// only record with the Type of additional data can be logged!
	/// </exception>
	public void LogRecord(AbilityType abilityType, object record) {
		// Any other record type is rejected rather than logged.
		if (record is AdditionalDataRecord) {
			estimationSessions[abilityType].LogRecord(record);
		}
		else {
			throw new InvalidOperationException("only record with the Type of additional data can be logged!");
		}
	}
	
	private void SetupAdapativityGraph() {
		// The prefab must live under a Resources folder at this path. If it is missing, the casts
		// and calls below fail.
		UnityEngine.Object graph = Resources.Load("Prefabs/UI/Graph");
		graphObject = UnityEngine.Object.Instantiate(graph) as GameObject;
		
		// set the reference camera for the actual graph window canvas used for visualization in editor
		graphObject.GetComponentInChildren<Canvas>().worldCamera = Camera.main;		
		
		// deactivate the actual graph, because activation happens with a key stroke
		graphObject.SetActive(false);
		
		// set the spawned menu as child of "IngameMenu"
		graphObject.transform.parent = GameObject.Find("IngameMenu").transform;
		graphObject.transform.localPosition = new Vector3(0, 0, 0);
		graphObject.transform.localScale = new Vector3(1, 1, 1);
	}
}
