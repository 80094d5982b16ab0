/*
 * Stores one player's profile as a ScriptableObject asset: name, id, completed levels, achievement
 * flags, tutorial flags and run results kept in separate lists for each game mode. AddResult
 * checks a result and sorts it into the list for its mode number. Results merges those lists for
 * reading, and GetFileName derives the save file name from the sanitized profile id.
 * FormerlySerializedAs attributes let assets saved under older field names still load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonModels;
using UnityEngine;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;

[CreateAssetMenu(fileName = "Profile", menuName = "ScriptableObjects/Profile", order = 1)]
public class Profile : ScriptableObject
{
    /// <summary>
    /// Values saved under the old name ProfileName still load into this field.
    /// </summary>
    [SerializeField] [FormerlySerializedAs("ProfileName")]
    private string profileName;
    [SerializeField]
    private string profileId;
    [SerializeField]
    private List<int> completedLevels = new List<int>();
    /// <summary>
    /// The array always has 50 entries, and callers index it directly through UnlockedAchievements,
    /// so indices must stay between 0 and 49.
    /// </summary>
    [SerializeField]
    private bool[] unlockedAchievements = new bool[50];

    #region GameData

    [SerializeField] 
    private List<SubmarineGameRunData> gm1Results = new List<SubmarineGameRunData>();
    [SerializeField]
    private List<GM2RunData> gm2Results = new List<GM2RunData>();
    [SerializeField]
    private List<ShellGameRunData> shellResults = new List<ShellGameRunData>();
    [SerializeField]
    private List<UfoRunData> ufoResults = new List<UfoRunData>();
    [SerializeField]
    private List<PinataRunData> pinataResults = new List<PinataRunData>();

    #endregion
    #region Tutorials

    /// <summary>
    /// Each tutorial flag keeps loading values that were saved under its older hasPlayed name.
    /// </summary>
    [SerializeField] [FormerlySerializedAs("hasPlayedPinata")]
    private bool hasSeenPinataTutorial;
    [SerializeField] [FormerlySerializedAs("hasPlayedShell")]
    private bool hasSeenShellTutorial;
    [SerializeField] [FormerlySerializedAs("hasPlayedUfo")]
    private bool hasSeenUfoTutorial;
    [SerializeField] [FormerlySerializedAs("hasPlayedDart")]
    private bool hasSeenDartTutorial;
    [SerializeField] [FormerlySerializedAs("hasPlayedSubmarine")]
    private bool hasSeenSubmarineTutorial;

    #endregion

    /// <summary>
    /// Builds a fresh list on each get, so adding to it never changes the profile; use AddResult
    /// instead. Order is submarine, dart, pinata, shell, UFO, not chronological.
    /// </summary>
    public List<BaseRunData> Results
    {
        get
        {
            var runResults = new List<BaseRunData>();
            runResults.AddRange(gm1Results.Cast<BaseRunData>()); 
            runResults.AddRange(gm2Results.Cast<BaseRunData>());
            runResults.AddRange(pinataResults.Cast<BaseRunData>());
            runResults.AddRange(shellResults.Cast<BaseRunData>());
            runResults.AddRange(ufoResults.Cast<BaseRunData>());
            return runResults;
        }
    }
    /// <summary>
    /// The stored list itself is returned, not a copy, so changes by callers change the profile.
    /// </summary>
    public List<int> CompletedLevels { get => completedLevels; }
    /// <summary>
    /// Like CompletedLevels, this returns the stored array itself, so writing to an element changes
    /// the profile directly.
    /// </summary>
    public bool[] UnlockedAchievements { get => unlockedAchievements; }
    public bool HasSeenPinataTutorial { get => hasSeenPinataTutorial; set => hasSeenPinataTutorial = value; }
    public bool HasSeenShellTutorial { get => hasSeenShellTutorial; set => hasSeenShellTutorial = value; }
    public bool HasSeenUfoTutorial { get => hasSeenUfoTutorial; set => hasSeenUfoTutorial = value; }
    public bool HasSeenDartTutorial { get => hasSeenDartTutorial; set => hasSeenDartTutorial = value; }
    public bool HasSeenSubmarineTutorial { get => hasSeenSubmarineTutorial; set => hasSeenSubmarineTutorial = value; }
    public string ProfileName { get => profileName; set => profileName = value; }
    public string ProfileId { get => profileId; set => profileId = value; }
    
    public string GetFileName()
    {
        // A sanitized id gives a name such as profile_<id>.psop.
        return "profile_" + PersistenceAdaptivityManager.SanitizePathGuid(profileId) + ".psop";
    }
    
    public void AddResult(BaseRunData runResult)
    {
        // A result with no values is rejected before any list is touched, whether it is null, has
        // a null Values or has an empty one.
        if (runResult == null || runResult.Values == null || !runResult.Values.Any())
        {
            throw new Exception("Result is null or doesnt contain any result data");
        }
        // Only GameModeNumber picks the list, so it must match the result's runtime type.
        // Otherwise the as cast yields null and that null is what gets added.
        switch (runResult.GameModeNumber)
        {
            case (int)GameModes.Submarine:
                gm1Results.Add(runResult as SubmarineGameRunData);
                break;
            case (int)GameModes.SubmarineTimeTrial:
                gm2Results.Add(runResult as GM2RunData);
                break;
            case (int)GameModes.Pinata:
                pinataResults.Add(runResult as PinataRunData);
                break;
            case (int)GameModes.ShellGame:
                shellResults.Add(runResult as ShellGameRunData);
                break;    
            case (int)GameModes.UFO:
                ufoResults.Add(runResult as UfoRunData);
                break;
            // A mode number not listed here throws, and the profile stays unchanged.
            default:
                throw new Exception("Game mode not supported in parsing");
        }
    }
}
