using UnityEngine;

/// <summary>
/// ScriptableObject holding the global settings: language, current profile, resolution, volumes,
/// controller navigation and the data-saving permissions. PersistenceManager saves it with
/// JsonUtility, which reads fields only, so every value lives in a serialized field.
/// </summary>
[CreateAssetMenu(fileName = "GameSettings", menuName = "ScriptableObjects/GameSettings", order = 2)]
public class GameSettings : ScriptableObject
{
    /// <summary>
    /// Name of the selected profile; null when none is selected.
    /// </summary>
    [SerializeField]
    private string currentProfile;
    /// <summary>
    /// Undefined until the first start picks a language from the system language.
    /// </summary>
    [SerializeField]
    private Language language = Language.Undefined;
    /// <summary>
    /// A width or height of 0 means no resolution was saved.
    /// </summary>
    [SerializeField]
    private int resolutionWidth, resolutionHeight;
    /// <summary>
    /// Linear volumes from 0 to 1; 0.9 is also the value of the audio menu's reset.
    /// </summary>
    [SerializeField]
    private float sfxVolume = 0.9f, pdVolume = 0.9f, musicVolume = 0.9f;
    [SerializeField]
    private bool forceKeyboardControllerNavigation;
    [SerializeField]
    private bool keepMouseDuringControllerUse;
    /// <summary>
    /// False until the permissions menu is saved once; until then the first start opens it.
    /// </summary>
    [SerializeField]
    private bool hasAskedForPermissions;
    [SerializeField]
    private bool isDbSavingAllowed;
    [SerializeField]
    private bool isDbSavingAllowedViaWifiOnly;
    [SerializeField]
    private bool isDsgvoAccepted;

    public string CurrentProfile { get => currentProfile; set => currentProfile = value; }
    public Language Language { get => language; set => language = value; }
    public int ResolutionWidth { get => resolutionWidth; set => resolutionWidth = value; }
    public int ResolutionHeight { get => resolutionHeight; set => resolutionHeight = value; }
    public float SFXVolume { get => sfxVolume; set => sfxVolume = value; }
    public float PDVolume { get => pdVolume; set => pdVolume = value; }
    public float MusicVolume { get => musicVolume; set => musicVolume = value; }
    public bool ForceKeyboardControllerNavigation { get => forceKeyboardControllerNavigation; set => forceKeyboardControllerNavigation = value; }
    public bool KeepMouseDuringControllerUse { get => keepMouseDuringControllerUse; set => keepMouseDuringControllerUse = value; }
    public bool HasAskedForPermissions { get => hasAskedForPermissions; set => hasAskedForPermissions = value; }
    public bool IsDbSavingAllowed { get => isDbSavingAllowed; set => isDbSavingAllowed = value; }
    public bool IsDbSavingAllowedViaWifiOnly { get => isDbSavingAllowedViaWifiOnly; set => isDbSavingAllowedViaWifiOnly = value; }
    public bool IsDsgvoAccepted { get => isDsgvoAccepted; set => isDsgvoAccepted = value; }
}
