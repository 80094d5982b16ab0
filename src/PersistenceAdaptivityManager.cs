/*
 * Keeps one item window per ability type for the current profile and stores each on disk as a JSON
 * string written by a BinaryFormatter, under persistentDataPath/ItemWindows/<profile>/<ability>.
 * SaveWindowAndSendSession merges a finished session's answered items into its window, writes the
 * window, and, when DB saving is allowed, also writes the session to the shared DataNotSent folder
 * and adds it to the dataToSend queue. Start sets the save path and formatter and loads windows
 * and unsent sessions. It then reloads windows on every profile change and starts the
 * SendSessionsToDb coroutine. That coroutine drains the queue and deletes each file after a
 * successful send.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using AdaptivityCore;
using AdaptivityCore.AdaptivityCore.Persistence;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Manages the ItemWindow and saving EstimationSessions locally and on the DB.
/// </summary>
public class PersistenceAdaptivityManager : MonoBehaviour
{
    private const string JsonWindowExtension = "wjson";
    private const string JsonSessionExtension = "sjson";
    public static string ItemWindowFileName => "itemWindow";
    public static string WindowFolderName { get { return "ItemWindows"; } }
    public static string SessionFolderName { get { return "DataNotSent"; } }
    public static PersistenceAdaptivityManager Instance { get; private set; }
    public ItemWindow[] ItemWindows { get; set; }
    
    [SerializeField] private GameSettings gameSettings;
    /// <summary>
    /// Queue of unsent sessions as (session JSON, ability type, path of its file on disk), filled
    /// by saving and by LoadSessions and emptied from the front by SendSessionsToDb.
    /// </summary>
    private List<(string, AbilityType, string)> dataToSend = new List<(string, AbilityType, string)>();
    /// <summary>
    /// Created in Start, together with itemWindowSaveLocation, so saving or loading before Start
    /// has run has neither.
    /// </summary>
    private BinaryFormatter binaryFormatter;
    private string itemWindowSaveLocation;

    /// <summary>
    /// Saved data only ever holds plain strings, so no other type may be resolved while reading it.
    /// </summary>
    private sealed class StringOnlyBinder : SerializationBinder
    {
        /// <summary>
        /// Throws on every type lookup, so reading fails at the first object in a stream that needs
        /// one.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            throw new SerializationException("Unexpected type in saved data: " + typeName);
        }
    }

    /// <summary>
    /// Turns a GUID into a folder name, for example "1a-2b" becomes "1a_2b"; saving, loading and
    /// deleting all use it so their paths match.
    /// </summary>
    public static string SanitizePathGuid(string guid)
    {
        return guid.Replace("-", "_");
    }

    public void SaveWindowAndSendSession(EstimationSession estimationSession)
    {
        if (estimationSession is null)
        {
            return;
        }
        ItemWindow itemWindow = ItemWindows[(int)estimationSession.AbilityType];
        
        List<ChangeItemRecord> finishedItems = new List<ChangeItemRecord>();
        
        // Walks the records from newest to oldest and keeps at most SizeOfItemWindow records whose
        // outcome is Correct or Incorrect, so finishedItems is ordered newest first.
        for (int i = estimationSession.ChangeItemRecords.Count - 1; i >= 0 && finishedItems.Count < estimationSession.SizeOfItemWindow; i--)
        {
            var record = estimationSession.ChangeItemRecords[i];
            if (record.Outcome == AdaptivityItem.AnswerState.Correct || record.Outcome == AdaptivityItem.AnswerState.Incorrect)
                finishedItems.Add(record);
        }
        

        if (itemWindow.ChangeItemRecords == null)
        {
            itemWindow.ChangeItemRecords = new ChangeItemRecord[VallelioAdaptivityManager.SizeOfItemWindow];
        }
            
        
        // Shifts existing entries right by finishedItems.Count, dropping those that fall off the
        // end; going from the high end down copies each entry before it is overwritten. With
        // [a,b,c,d,e] and two new items this gives [a,b,a,b,c].
        for (int i = itemWindow.ChangeItemRecords.Length - 1; i >= 0; i--)
        {
            
            if (i + finishedItems.Count < itemWindow.ChangeItemRecords.Length)
            {
                itemWindow.ChangeItemRecords[i+finishedItems.Count] = itemWindow.ChangeItemRecords[i];
            }
        }

        // Puts the new items at the front, so the example becomes [x,y,a,b,c] with the newest
        // answer at index 0.
        for (var n = 0; n < finishedItems.Count; n++)
        {
            itemWindow.ChangeItemRecords[n] = finishedItems[n];
        }
        
        
        itemWindow.AbilityType = estimationSession.AbilityType;
        itemWindow.CurrentAbility = estimationSession.CurrentAbility;
        // Writes the window back into the array slot it was read from; the slot already holds
        // it.
        ItemWindows[(int)estimationSession.AbilityType] = itemWindow;

        // The profile folder from GetDirectory plus a subfolder named after the ability type, the
        // same name LoadItemWindows looks for.
        string directory = Path.Combine(GetDirectory(), itemWindow.AbilityType.ToString());
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }
        
        //binary saving
        string fileName = Path.Combine(directory,ItemWindowFileName+"."+JsonWindowExtension);
        // The old file is removed first; the directory was just ensured, so the delete has a valid
        // path.
        File.Delete(fileName);
        string jsonWindow = JsonUtility.ToJson(itemWindow);

        FileStream fileStream = File.Create(fileName);
        binaryFormatter.Serialize(fileStream, jsonWindow);
        fileStream.Close();

        // saving sessions for sending later
        if (gameSettings.IsDbSavingAllowed)
        {
            string sessionSaveLocation = Path.Combine(itemWindowSaveLocation, SessionFolderName);
            if (!Directory.Exists(sessionSaveLocation))
            {
                Directory.CreateDirectory(sessionSaveLocation);
            }
            
            // Stores the ability type as a number after the extension, for example
            // "<guid>.sjson2", which LoadSessions parses back. This folder is not per profile.
            string sessionFileName = Path.Combine(sessionSaveLocation, $"{estimationSession.Guid}.{JsonSessionExtension}{(int)estimationSession.AbilityType}");
            string jsonEstimationSession = JsonUtility.ToJson(estimationSession);
            FileStream estimationFileStream = File.Create(sessionFileName);
            binaryFormatter.Serialize(estimationFileStream, jsonEstimationSession);
            estimationFileStream.Close();
            // The file stays on disk until the send succeeds, so unsent sessions survive a restart
            // through LoadSessions.
            dataToSend.Add((jsonEstimationSession, estimationSession.AbilityType, sessionFileName));
        }
    }

    /// <summary>
    /// Get current ability for given ability type
    /// </summary>
    /// <param name="ability">ability type (knowledge type)</param>
    /// <returns>current ability estimation</returns>
    public float? CurrentAbility(AbilityType ability)
    {
        // Returns null when the slot is null; after LoadItemWindows every slot holds a window.
        return ItemWindows[(int)ability]?.CurrentAbility;
    }

    public void DeleteItemWindowsForProfile(Profile profile)
    {
        // Removes the same folder GetDirectory builds for that profile, with all ability
        // subfolders.
        string directory = Path.Combine(itemWindowSaveLocation, SanitizePathGuid(profile.ProfileId.ToString()));
        if (Directory.Exists(directory))
        {
            Directory.Delete(directory, true);
        }
    }

    private void Start()
    {
        itemWindowSaveLocation = Path.Combine(Application.persistentDataPath, WindowFolderName);
        if (!Directory.Exists(itemWindowSaveLocation))
        {
            Directory.CreateDirectory(itemWindowSaveLocation);
        }

        binaryFormatter = new BinaryFormatter { Binder = new StringOnlyBinder() };

        // Ability values index ItemWindows directly, so a negative value would make an invalid
        // index.
        foreach (var ability in Enum.GetValues(typeof(AbilityType)))
        {
            if ((int) ability < 0)
            {
                throw new Exception("Ability types are used as indices for a list so they can't be negative");
            }
        }


        LoadItemWindows();
        LoadSessions();

        // Windows are rebuilt for each new profile; queued sessions are not reloaded.
        PersistenceManager.Instance.OnCurrentProfileChanged += LoadItemWindows;
        StartCoroutine(SendSessionsToDb());
    }

    private IEnumerator SendSessionsToDb()
    {
        //checks if there are any estimation sessions waiting to be saved to the db
        while (true)
        {
            // Without permission to save on the current connection it polls every 30 seconds once
            // permissions have been asked, otherwise every second.
            if (!NetworkManager.Instance.IsSavingAllowedWithCurrentConnection())
            {

                if(gameSettings.HasAskedForPermissions)
                    yield return new WaitForSecondsRealtime(30);
                else
                    yield return new WaitForSecondsRealtime(1);

                continue;
            }

            if (!dataToSend.Any())
            {
                yield return new WaitForSecondsRealtime(2);
                continue;
            }

            // Always takes the oldest entry, so later sessions wait until it is sent.
            var sessionToSend = dataToSend.First();

            // Starts a fresh API check when the last one is older than the argument 10, then waits
            // up to two minutes of real time for ApiConnectionChecked.
            if (NetworkManager.Instance.HasExceededLastAvailabilityCheck(10))
            {
                StartCoroutine(NetworkManager.Instance.CheckApiConnection());
            }
            
            DateTime timeoutTime = DateTime.UtcNow.AddMinutes(2);
            while (!NetworkManager.Instance.ApiConnectionChecked && DateTime.UtcNow < timeoutTime)
            {
                yield return null;
            }

            if (NetworkManager.Instance.IsSavingPossible())
            {
                Debug.Log("Saving EstimationSession to DB");
                CoroutineWithData saveEstimationSessionCoroutine = new CoroutineWithData(this,
                    DataHandler.Instance.SaveEstimationSession(sessionToSend.Item1,sessionToSend.Item2));
                yield return saveEstimationSessionCoroutine.Coroutine;

                // Only a result of 200 removes the entry and its file; any other result leaves it
                // at the front to be retried after the 2 second wait.
                if ((long) saveEstimationSessionCoroutine.GetResult() == 200)
                {
                    dataToSend.Remove(sessionToSend);

                    if (File.Exists(sessionToSend.Item3))
                    {
                        File.Delete(sessionToSend.Item3);
                    }
                }
            }
            
            yield return new WaitForSecondsRealtime(2);
        }
    }

    private string GetIdOfCurrentProfile()
    {
        
        var profile = PersistenceManager.Instance.CurrentProfile;
        
        // Returns null when the profile tests false, so callers get no ID.
        if (!profile)
        {
            return null;
        }
        return profile.ProfileId.ToString();
    }

    private string GetDirectory()
    {
        return Path.Combine(itemWindowSaveLocation, SanitizePathGuid(GetIdOfCurrentProfile()));
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            // A second instance removes only this component and leaves the first as Instance.
            Destroy(this);
        }
    }

    private void LoadSessions()
    {
        DirectoryInfo dataNotSentDirectory =
            new DirectoryInfo(Path.Combine(itemWindowSaveLocation, SessionFolderName));

        if (!dataNotSentDirectory.Exists)
        {
            return;
        }
        
        // The wildcard also matches names where "sjson" is not the start of the extension, so the
        // loop checks the extension again.
        var filesInformation = dataNotSentDirectory.GetFiles("*."+JsonSessionExtension+"*");

        if (filesInformation == null || filesInformation.Length == 0)
        {
            return;  
        }
 
        
        foreach (FileInfo fileInfo in filesInformation)
        {
            // Accepts only extensions like ".sjson2": Substring skips the dot and the five letters
            // of "sjson", and the rest must parse to a defined ability value. Other files are
            // skipped and left on disk.
            if (fileInfo.Extension.StartsWith("."+JsonSessionExtension) && int.TryParse(fileInfo.Extension.Substring(JsonSessionExtension.Length + 1),out int abilityTypeAsNumber) && Enum.IsDefined(typeof(AbilityType), abilityTypeAsNumber))
            {

                AbilityType abilityType = (AbilityType) abilityTypeAsNumber;
                
                using FileStream fileStream = fileInfo.Open(FileMode.Open);
                var estimationSessionJson = (string) binaryFormatter.Deserialize(fileStream);
                fileStream.Close();
                
                dataToSend.Add((estimationSessionJson, abilityType, fileInfo.FullName));
            }
        }
    }

    private void LoadItemWindows()
    {
        // With no profile the previous ItemWindows array is kept unchanged.
        if (PersistenceManager.Instance.CurrentProfile == null)
        {
            return;
        }

        
        // One window per value from 0 to the largest enum value.
        int numberOfAbilityTypes = (int) Enum.GetValues(typeof(AbilityType)).Cast<AbilityType>().Max() + 1;
        
        ItemWindows = new ItemWindow[numberOfAbilityTypes];

        for (var i = 0; i < numberOfAbilityTypes; i++)
        {
            // Every slot starts with an empty window, so abilities without a saved file still have
            // a window to merge into.
            ItemWindows[i] = new ItemWindow();
        }

        var profileDirectory =
            new DirectoryInfo(itemWindowSaveLocation).GetDirectories(SanitizePathGuid(GetIdOfCurrentProfile()))
                .FirstOrDefault();

        if (profileDirectory is null)
        {
            return;
        }

        var abilityDirectories = profileDirectory.GetDirectories();

        if (abilityDirectories.Length == 0)
        {
            return;
        }


        foreach (var abilityType in Enum.GetValues(typeof(AbilityType)).Cast<AbilityType>())
        {
            // Matches the folder by the enum name, the same string SaveWindowAndSendSession used
            // when creating it.
            var abilityDirectory = abilityDirectories.FirstOrDefault(d => d.Name == abilityType.ToString());

            if (abilityDirectory is null)
            {
                continue;
            }

            var fileInfo = abilityDirectory.GetFiles(ItemWindowFileName+"."+JsonWindowExtension).FirstOrDefault();

            if (fileInfo is null)
            {
                continue;
            }

            var itemWindow = new ItemWindow();
                
            using FileStream fileStream = fileInfo.Open(FileMode.Open);

            // The file holds a JSON string written by the formatter; FromJsonOverwrite fills the
            // new window in place.
            JsonUtility.FromJsonOverwrite((string)binaryFormatter.Deserialize(fileStream), itemWindow);
            fileStream.Close();

            ItemWindows[(int) abilityType] = itemWindow;
        }
    }
}
