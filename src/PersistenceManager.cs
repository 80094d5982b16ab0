/*
 * Singleton that keeps the game's global settings and player profiles in Unity's persistent data
 * folder. Each file holds a JSON string written with a BinaryFormatter whose binder refuses every
 * type lookup. The first instance's Awake may quit if another copy of the program is running. It
 * then wipes saves left by the listed older versions, loads the settings, and only then loads the
 * profiles, because the current profile is found by the name stored in the settings. Profiles are
 * kept in a dictionary keyed by name. Edits to the current profile save its file at once, and
 * OnDestroy rewrites all settings and profiles.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;
using System;
using CommonModels;
using Debug = UnityEngine.Debug;

public class PersistenceManager : MonoBehaviour
{
    /// <summary>
    /// Each asset is stored as "&lt;asset name&gt;.pso", so the assets in this list need distinct
    /// names.
    /// </summary>
    [SerializeField, Header("General Settings SOs")] private List<ScriptableObject> generalSettings;
    [SerializeField] private GameObject achievementsList = default, achievementsUnlockPopup = default;
    [SerializeField] private GameSettings settings = default;

    /// <summary>
    /// Created on the first unlock and then reused, so unlocks that come close together are queued
    /// into one popup.
    /// </summary>
    private GameObject achievementPopup = default;

    private string saveLocation;

    private Profile currentProfile;
    /// <summary>
    /// Created only in the singleton's Awake. A duplicate instance never gets one, which is one
    /// reason the save methods return early for it.
    /// </summary>
    private BinaryFormatter binaryFormatter;

    public Profile CurrentProfile
    {
        get { return currentProfile; }
        set
        {
            // The truth test uses Unity's object check, so a null or destroyed profile stores a
            // null name. The settings are saved before listeners are told about the change.
            currentProfile = value;
            settings.CurrentProfile = value ? value.ProfileName : null;
            SaveGlobalSettings();
            OnCurrentProfileChanged();
        }
    }
    /// <summary>
    /// These callbacks start as empty lambdas, so the setters can call them without a null check.
    /// </summary>
    public Action OnLanguageChanged { get; set; } = () => { };
    public Language CurrentLanguage
    {
        get { return settings.Language; }
        set
        {
            if (settings.Language != value)
            {
                settings.Language = value;
                // The language document is reloaded before the callback runs, so listeners already
                // read texts in the new language.
                LanguageHelper.GetXmlLanguageDocument();
                SaveGlobalSettings();
                OnLanguageChanged();
            }
        }
    }

    public Action OnCompletedLevelsUpdated { get; set; } = () => { };

    public Action OnCurrentProfileChanged { get; set; } = () => { };

    public bool ForceKeyboardControllerNavigation
    {
        get { return settings.ForceKeyboardControllerNavigation; }
        set
        {
            settings.ForceKeyboardControllerNavigation = value;
            SaveGlobalSettings();
        }
    }

    public bool UseKeyboardControllerNavigation
    {
        // True when the player forces it or a controller is connected.
        get { return settings.ForceKeyboardControllerNavigation || hInput.IsControllerConnected(); }
    }

    public bool KeepMouseDuringControllerUse
    {
        get { return settings.KeepMouseDuringControllerUse; }
        set
        {
            settings.KeepMouseDuringControllerUse = value;
            SaveGlobalSettings();
        }
    }

    public bool ShouldShowMouse
    {
        // The mouse is hidden only when a controller is connected and the keep-mouse setting is
        // off.
        get { return settings.KeepMouseDuringControllerUse || !hInput.IsControllerConnected(); }
    }

    /// <summary>
    /// Keyed by ProfileName, so renaming a profile has to move its entry to the new key.
    /// </summary>
    public Dictionary<string, Profile> Profiles { get; } = new Dictionary<string, Profile>();
    public Action OnLoadEstimationSessionFiles { get; set; } = () => { };

    public static PersistenceManager Instance { get; private set; }
    /// <summary>
    /// Round-trips the object through a memory stream using a formatter without the restricting
    /// binder. T must therefore be serializable. SendResult uses it so the stored result is a
    /// separate copy of the run data.
    /// </summary>
    public static T DeepClone<T>(T obj)
    {
        using (var ms = new MemoryStream())
        {
            var formatter = new BinaryFormatter();
            formatter.Serialize(ms, obj);
            ms.Position = 0;

            return (T)formatter.Deserialize(ms);
        }
    }

    #region Save

    /// <summary>
    /// Changes only the in-memory settings. The values reach disk on the next SaveGlobalSettings
    /// call, for example from another setter or from OnDestroy.
    /// </summary>
    public void SaveResolution(int height, int width)
    {
        settings.ResolutionHeight = height;
        settings.ResolutionWidth = width;
    }

    public void SaveCurrentProfile() { SaveProfile(currentProfile); }

    #region Profile

    /// <summary>
    /// A level is unlocked when every prerequisite id is in the completed list, so an empty
    /// prerequisite list always unlocks it. For example, with prerequisites 3 and 5 and only 3
    /// completed, the result is locked; once 3 and 5 are completed it is unlocked, and if the id
    /// itself is completed the result is completed.
    /// </summary>
    public LevelStatus CheckLevelStatus(int id, List<Node> prerequisites)
    {
        bool unlocked = true;
        foreach (var p in prerequisites)
        {
            unlocked &= currentProfile.CompletedLevels.Contains(p.Id);
        }

        bool completed = currentProfile.CompletedLevels.Contains(id);
        if (completed && !unlocked) // Should not happen
        {
            throw new Exception("The level is completed even though it shouldnt even be unlocked");
        }

        if (!completed)
        {
            return unlocked ? LevelStatus.unlocked : LevelStatus.locked;
        }
        else
        {
            return LevelStatus.completed;
        }
    }

    /// <summary>
    /// Negative ids throw. A duplicate id changes nothing, so the callback and the save happen only
    /// on the first completion.
    /// </summary>
    public void AddCompletedLevel(int id)
    {
        if (id < 0)
        {
            throw new Exception("Node Id cant be negative!");
        }

        if (!currentProfile.CompletedLevels.Contains(id))
        {
            currentProfile.CompletedLevels.Add(id);
            OnCompletedLevelsUpdated();
            SaveCurrentProfile();
        }
    }

    /// <summary>
    /// Unlocks every achievement of the given type whose required score is at most the reached
    /// score and that is still locked; a requirement of 100 with a score of 120 unlocks it.
    /// AddUnlockedAchievement does not save, so the profile is saved once here, even when nothing
    /// was unlocked.
    /// </summary>
    public void CheckAchievementsForGame(AchievementType gameType, float score)
    {
        achievementsList.GetComponent<ShowAchievementsMenu>().GetAllAchievements().Where(x => x.Type == gameType && x.HighScore <= score && !IsAchievementUnlocked(x.Id)).ToList().ForEach(x => { AddUnlockedAchievement(x.Id); });

        SaveCurrentProfile();
    }

    /// <summary>
    /// Without a profile argument the current profile is checked. The number must index
    /// UnlockedAchievements, otherwise an exception is thrown.
    /// </summary>
    public bool IsAchievementUnlocked(int achievementNumber, Profile profile = null)
    {
        if (!profile) profile = currentProfile;
        if (achievementNumber < 0 || achievementNumber >= profile.UnlockedAchievements.Length)
        {
            throw new Exception($"Level number not between 0 and {currentProfile.UnlockedAchievements.Length}. Please increase the array length of Profile -> UnlockedAchievements!");
        }

        return profile.UnlockedAchievements[achievementNumber];
    }

    /// <summary>
    /// Returns null when no profile has this name.
    /// </summary>
    public List<BaseRunData> GetProfileData(string profileName)
    {
        Profiles.TryGetValue(profileName, out Profile foundProfile);
        if (!foundProfile)
            return null;
        return foundProfile.Results;
    }

    #endregion

    #region Other

    /// <summary>
    /// Empty, whitespace-only or already used names return false, and names longer than 20
    /// characters throw. SaveNewProfile gives the profile the ProfileId that SaveProfile insists
    /// on, so it must run before the profile becomes current and is saved again.
    /// </summary>
    public bool AddProfile(string name)
    {
        if (!IsValidName(name))
            return false;

        if (name.Length > 20)
        {
            throw new Exception("Name is too long. This should not be possible with the UI!");
        }

        var profile = ScriptableObject.CreateInstance<Profile>();
        profile.ProfileName = name;

        SaveNewProfile(profile);
        Profiles.Add(name, profile);
        CurrentProfile = profile;

        return true;
    }

    /// <summary>
    /// Returns false for an invalid new name or an unknown old name. When the renamed profile is
    /// the current one, the name stored in the settings is updated and saved first, so the next
    /// start can still find it.
    /// </summary>
    public bool EditProfileName(string profileName, string newName)
    {
        if (!IsValidName(newName))
            return false;

        if (newName.Length > 20)
        {
            throw new Exception("Name is too long. This should not be possible with the UI!");
        }

        Profiles.TryGetValue(profileName, out Profile foundProfile);
        if (foundProfile == null)
            return false;

        if (foundProfile == CurrentProfile)
        {
            settings.CurrentProfile = newName;
            SaveGlobalSettings();
        }

        foundProfile.ProfileName = newName;
        Profiles.Remove(profileName);
        Profiles.Add(newName, foundProfile);
        SaveProfile(foundProfile);

        return true;
    }

    /// <summary>
    /// Nothing is stored when there is no current profile, no run data, or the run was canceled.
    /// </summary>
    public void SendResult(BaseRunData runData)
    {
        if (currentProfile != null && runData != null && !runData.IsCanceledGame)
        {
            currentProfile.AddResult(DeepClone(runData));
            SaveCurrentProfile();
        }
    }

    /// <summary>
    /// Sets the matching "seen tutorial" flag for the game mode and saves only when the flag
    /// actually changes. Mode numbers not listed here are ignored.
    /// </summary>
    public void SetPlayedForGame(int gameModeNumber)
    {
        switch (gameModeNumber)
        {
            case (int)GameModes.Submarine:
                if (!CurrentProfile.HasSeenSubmarineTutorial)
                {
                    CurrentProfile.HasSeenSubmarineTutorial = true;
                    SaveCurrentProfile();
                }
                break;
            case (int)GameModes.SubmarineTimeTrial:
                if (!CurrentProfile.HasSeenDartTutorial)
                {
                    CurrentProfile.HasSeenDartTutorial = true;
                    SaveCurrentProfile();
                }
                break;
            case (int)GameModes.Pinata:
                if (!CurrentProfile.HasSeenPinataTutorial)
                {
                    CurrentProfile.HasSeenPinataTutorial = true;
                    SaveCurrentProfile();
                }
                break;
            case (int)GameModes.ShellGame:
                if (!CurrentProfile.HasSeenShellTutorial)
                {
                    CurrentProfile.HasSeenShellTutorial = true;
                    SaveCurrentProfile();
                }
                break;
            case (int)GameModes.UFO:
                if (!CurrentProfile.HasSeenUfoTutorial)
                {
                    CurrentProfile.HasSeenUfoTutorial = true;
                    SaveCurrentProfile();
                }
                break;
        }
    }

    /// <summary>
    /// Unknown names are ignored. Clearing the current profile goes through the CurrentProfile
    /// setter, which also saves the settings with no current profile. Then the profile's adaptive
    /// item windows, its dictionary entry and its file are removed, in that order.
    /// </summary>
    public void DeleteProfile(string profileName)
    {
        Profiles.TryGetValue(profileName, out Profile foundProfile);
        if (foundProfile == null)
            return;

        if (foundProfile == CurrentProfile)
        {
            CurrentProfile = null;
        }

        PersistenceAdaptivityManager.Instance.DeleteItemWindowsForProfile(foundProfile);

        Profiles.Remove(foundProfile.ProfileName);
        File.Delete(Path.Combine(saveLocation, foundProfile.GetFileName()));
    }

    #endregion

    #region High Score

    public float GetHighScoreForCurrentProfile(BaseRunData runData) { return GetHighScoreForProfile(runData, currentProfile); }

    /// <summary>
    /// Best score across all profiles: the minimum when lower is better, otherwise the maximum. A
    /// profile without matching runs adds positive or negative infinity, which never beats a real
    /// score. With no profiles at all the list is empty, and Min or Max throws.
    /// </summary>
    public float GetHighScore(BaseRunData runData)
    {
        List<float> highScoreListForProfiles = new List<float>();
        foreach (var profile in Profiles.Select(x => x.Value).ToList())
        {
            highScoreListForProfiles.Add(GetHighScoreForProfile(runData, profile));
        }

        if (runData.SortAscending)
        {
            return highScoreListForProfiles.Min();
        }
        else
        {
            return highScoreListForProfiles.Max();
        }
    }

    /// <summary>
    /// Matches runs by game mode and axis type, skips canceled runs, and also matches the level
    /// when the run names one. Without a match the result is the worst possible value for the sort
    /// direction.
    /// </summary>
    public float GetHighScoreForProfile(BaseRunData runData, Profile profile)
    {
        var resultsListForProfile = profile.Results.Where(x => x.GameModeNumber == runData.GameModeNumber && x.AxisType == runData.AxisType && !x.IsCanceledGame);
        if (runData.LevelName != null)
        {
            resultsListForProfile = resultsListForProfile.Where(x => x.LevelName == runData.LevelName);
        }
        var sortedList = resultsListForProfile.ToList();
        if (!sortedList.Any())
        {
            return runData.SortAscending ? float.PositiveInfinity : float.NegativeInfinity;
        }

        // The sort direction comes from the first stored run. For example, ascending scores 12.5
        // and 9.8 give 9.8.
        sortedList = (sortedList.First().SortAscending ? sortedList.OrderBy(x => x.ScoreOfRun) : sortedList.OrderByDescending(x => x.ScoreOfRun)).ToList();

        return sortedList.First().ScoreOfRun;
    }
    #endregion

    #endregion

    #region SaveLoad

    public void SaveGlobalSettings()
    {
        // A duplicate instance also runs OnDestroy. This guard keeps it from writing files, and it
        // has no formatter in any case.
        if (Instance != this) return;

        if (!Directory.Exists(saveLocation))
        {
            Directory.CreateDirectory(saveLocation);
        }

        foreach (ScriptableObject data in generalSettings)
        {
            var json = JsonUtility.ToJson(data);
            // File.Create replaces an existing file of the same name.
            var file = File.Create(Path.Combine(saveLocation, data.name + ".pso"));
            binaryFormatter.Serialize(file, json);
            file.Close();
        }
    }

    /// <summary>
    /// Creates the save folder if needed, then draws new GUIDs until the profile's file name
    /// matches none of the existing profile files, and writes the profile's JSON to that file.
    /// </summary>
    public void SaveNewProfile(Profile newProfile)
    {
        if (!Directory.Exists(saveLocation))
        {
            Directory.CreateDirectory(saveLocation);
        }

        Debug.Log("Saving new profile: " + newProfile.ProfileName);

        var taken = new DirectoryInfo(saveLocation).GetFiles("profile_*.psop").Select(x => x.Name);
        do
        {
            newProfile.ProfileId = Guid.NewGuid().ToString();
        }
        while (taken.Contains(newProfile.GetFileName()));

        string json = JsonUtility.ToJson(newProfile);

        var file = File.Create(Path.Combine(saveLocation, newProfile.GetFileName()));
        binaryFormatter.Serialize(file, json);
        file.Close();
    }

    #endregion

    #region Help
    /// <summary>
    /// The name is trimmed only for the emptiness check. The name as given is what gets stored and
    /// compared.
    /// </summary>
    public bool IsValidName(string name)
    {
        return name != null && name.Trim().Any() && !NameAlreadyTaken(name);
    }

    #endregion

    /// <summary>
    /// Throws on a number outside UnlockedAchievements and ignores achievements that are already
    /// unlocked. It does not save; the caller saves afterwards.
    /// </summary>
    private void AddUnlockedAchievement(int achievementNumber)
    {
        if (achievementNumber < 0 || achievementNumber >= currentProfile.UnlockedAchievements.Length)
        {
            throw new Exception($"Level number not between 0 and {currentProfile.UnlockedAchievements.Length}. Please increase the array length of Profile -> UnlockedAchievements!");
        }

        if (IsAchievementUnlocked(achievementNumber)) return;

        currentProfile.UnlockedAchievements[achievementNumber] = true;

        if (!achievementPopup)
        {
            achievementPopup = Instantiate(achievementsUnlockPopup);
        }
        achievementPopup.GetComponent<UnlockAchievementsPopup>().AddUnlockedAchievementInPopup(achievementNumber);
    }

    /// <summary>
    /// Only for profiles that already have a ProfileId from SaveNewProfile. The old file is deleted
    /// and then written again from the profile's JSON.
    /// </summary>
    private void SaveProfile(Profile profile)
    {
        if (profile.ProfileId == null)
        {
            throw new Exception("Dont save new profiles with this, use save new profile instead");
        }
        Debug.Log("Saving profile: " + profile.ProfileName);

        if (!Directory.Exists(saveLocation))
        {
            Directory.CreateDirectory(saveLocation);
        }

        File.Delete(Path.Combine(saveLocation, profile.GetFileName()));

        string json = JsonUtility.ToJson(profile);

        var file = File.Create(Path.Combine(saveLocation, profile.GetFileName()));
        binaryFormatter.Serialize(file, json);
        file.Close();
    }

    /// <summary>
    /// Deletes every profile file and writes one per dictionary entry, so files of profiles that
    /// are no longer in the dictionary are gone afterwards.
    /// </summary>
    private void SaveProfiles()
    {
        if (Instance != this)
            return;

        if (!Directory.Exists(saveLocation))
        {
            Directory.CreateDirectory(saveLocation);
        }

        DeleteFiles(new DirectoryInfo(saveLocation).GetFiles("profile_*.psop"));

        foreach (KeyValuePair<string, Profile> pair in Profiles)
        {
            var profile = pair.Value;
            string json = JsonUtility.ToJson(profile);

            var file = File.Create(Path.Combine(saveLocation, profile.GetFileName()));
            binaryFormatter.Serialize(file, json);
            file.Close();
        }
    }

    /// <summary>
    /// Uses the dictionary's default string comparison, so names that differ only in letter case
    /// count as different.
    /// </summary>
    private bool NameAlreadyTaken(string name)
    {
        Profiles.TryGetValue(name, out Profile foundProfile);
        return foundProfile != null;
    }

    #region Load
    /// <summary>
    /// A folder that had to be created holds no saves. FromJsonOverwrite fills the existing assets
    /// in place, so objects that already reference them see the loaded values. Assets without a
    /// file keep their defaults.
    /// </summary>
    private void Load()
    {
        if (!Directory.Exists(saveLocation))
        {
            Directory.CreateDirectory(saveLocation);
            return;
        }

        foreach (ScriptableObject data in generalSettings)
        {
            var location = Path.Combine(saveLocation, data.name + ".pso");
            if (File.Exists(location))
            {
                using var file = File.Open(location, FileMode.Open);
                JsonUtility.FromJsonOverwrite((string)binaryFormatter.Deserialize(file), data);
                file.Close();
            }
        }
    }

    /// <summary>
    /// Every profile_*.psop file becomes a new Profile keyed by its stored name. Two files with the
    /// same name make Dictionary.Add throw. The current profile is then restored by the name kept
    /// in the settings; an unknown or missing name leaves no current profile, and the setter saves
    /// that.
    /// </summary>
    private void LoadProfiles()
    {
        if (!Directory.Exists(saveLocation))
        {
            Directory.CreateDirectory(saveLocation);
            return;
        }

        var allFiles = new DirectoryInfo(saveLocation).GetFiles("profile_*.psop");
        for (int i = 0; i < allFiles.Length; i++)
        {
            var profile = ScriptableObject.CreateInstance<Profile>();
            using var file = allFiles[i].Open(FileMode.Open);
            JsonUtility.FromJsonOverwrite((string)binaryFormatter.Deserialize(file), profile);
            file.Close();
            Profiles.Add(profile.ProfileName, profile);
        }

        if (settings.CurrentProfile != null)
        {
            Profiles.TryGetValue(settings.CurrentProfile, out Profile foundProfile);
            CurrentProfile = foundProfile;
        }
        else
        {
            CurrentProfile = null;
        }
    }
    #endregion

    #region deleteOnNewerVersion
    private void DeleteFiles(FileInfo[] fileInfos)
    {
        foreach (FileInfo file in fileInfos)
        {
            file.Delete();
        }
    }

    /// <summary>
    /// Clears profiles, settings, key bindings and the adaptive windows folder when no version has
    /// been recorded yet, or when the last played version differs from the current one and starts
    /// with a listed prefix. For example, a previous version of 1.1.4 leads to a reset, and 1.3.0
    /// does not. Deletion errors are only logged. The current version is recorded in either case.
    /// </summary>
    private void DeleteFilesIfNewerVersion()
    {
        // With null as the default, a missing key returns null, which marks a first start on this
        // machine.
        var lastPlayedVersion = PlayerPrefs.GetString("ProjectVersion", null);

        bool shouldReset = lastPlayedVersion == null;

        if (lastPlayedVersion != null)
        {
            // if new version
            if (lastPlayedVersion != Application.version)
            {
                List<string> oldVersionsRequiringReset = new List<string>()
                {
                    "1.0.",
                    "1.1.",
                    "1.2"
                };
                foreach (var oldVersion in oldVersionsRequiringReset)
                {
                    shouldReset |= lastPlayedVersion.StartsWith(oldVersion);
                }
            }
        }

        if (shouldReset)
        {
            Debug.Log("saves reset");
            var dirInfo = new DirectoryInfo(saveLocation);
            var profileFiles = dirInfo.GetFiles("profile_*.psop");
            var settingFiles = dirInfo.GetFiles("*.pso");
            var keybindingFiles = dirInfo.GetFiles("KeyBindings.xml");
            try
            {
                DeleteFiles(profileFiles);
                DeleteFiles(settingFiles);
                DeleteFiles(keybindingFiles);
                var adaptiveWindowsFolder = Path.Combine(saveLocation, PersistenceAdaptivityManager.WindowFolderName);
                if (Directory.Exists(adaptiveWindowsFolder))
                {
                    Directory.Delete(adaptiveWindowsFolder, true);
                }
            }
            catch (Exception e)
            {
                Debug.Log($"Could not delete Files in PersistanceManager: {e}");
            }
        }

        PlayerPrefs.SetString("ProjectVersion", Application.version);
        PlayerPrefs.Save();
    }
    #endregion

    /// <summary>
    /// Called only from the first instance's Awake, before the save folder is read.
    /// </summary>
    private void TryToCloseMultipleApplicationInstances()
    {
        try
        {
            // Counts running processes whose name contains the product name, and quits when more
            // than one is found. Only those are asked whether they have exited. Missing process
            // access is logged and ignored.
            var procs = Process.GetProcesses();
            int counter = 0;
            foreach (var proc in procs)
            {
                if (proc != null)
                {
                    if (proc.ProcessName != null)
                    {
                        if (proc.ProcessName.Contains(Application.productName))
                        {
                            if (!proc.HasExited)
                            {
                                counter++;
                            }
                        }
                    }
                }
            }

            //Will detect itself, so 1 too many
            if (counter > 1)
            {
                Application.Quit();
            }
        }
        catch (Exception)
        {
            UnityEngine.Debug.Log("PersistenceManager had no access to Processes (that's not a big problem)");
        }
    }

    #region MonoBehaviour Functions
    /// <summary>
    /// Only the first instance becomes the singleton. It sets up the formatter before anything is
    /// read, and it runs the version check before Load and LoadProfiles so that old files are never
    /// loaded. Load has to come before LoadProfiles because the current profile is looked up by the
    /// name in the loaded settings. Logging stays on only in debug builds and in the editor.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            TryToCloseMultipleApplicationInstances();
            saveLocation = Application.persistentDataPath;
            UnityEngine.Debug.unityLogger.logEnabled = Debug.isDebugBuild || Application.isEditor;
            binaryFormatter = new BinaryFormatter { Binder = new SaveDataBinder() };
            if (Directory.Exists(saveLocation))
            {
                DeleteFilesIfNewerVersion();
            }
            else
            {
                Directory.CreateDirectory(saveLocation);
            }
            Load();
            LoadProfiles();
        }
        else if (Instance != this)
        {
            // Removes only this component. The GameObject it sits on remains.
            Destroy(this);
        }
    }

    private void OnDestroy()
    {
        // Both save methods return at once on an instance that is not the singleton.
        SaveGlobalSettings();
        SaveProfiles();
    }

    #endregion

    /// <summary>
    /// Used as the Binder of the formatter that reads and writes save files. Any type lookup
    /// throws, so only data that needs no lookup can be read back, such as the JSON strings written
    /// here.
    /// </summary>
    private sealed class SaveDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            throw new SerializationException($"Type {typeName} is not allowed in save files.");
        }
    }
}
