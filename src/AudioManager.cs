/*
 * Keeps one shared instance that owns an AudioSource for each configured Sound and finds sounds by
 * name to play, stop, or change their pitch or volume. Awake creates the sources, so the
 * name-based methods only reach a Source after it has run. Each frame, Update sends mute state and
 * volume to pdManager and sets the mixer parameters "SFXVolume" and "MusicVolume" from settings.
 * While the application is paused or unfocused, it silences everything instead. UpdatePosition
 * forwards its arguments unchanged to pdManager.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;

public class AudioManager : MonoBehaviour
{
    [SerializeField]
    private GameSettings settings = default;

    [SerializeField]
    private AudioMixer audioMixer = default;

    public static AudioManager Instance { get; private set; }

    PDManager pdManager;

    public bool GameModeMutedSonification { get; set; }
    public bool PlayerMutedSound { get; set; }

    [SerializeField]
    private Sound[] sounds = default;

    private bool hasFocus = true;
    private bool mutePDSound;
    private bool isPaused;

    public void StopSound(string sound)
    {
        // Array.Find returns the first Sound whose Name matches exactly, or null, so a later Sound
        // with a duplicate name is never reached. A missing name or an uncreated source only logs
        // a warning.
        var soundObject = Array.Find(sounds, item => item.Name == sound);
        if (soundObject == null || soundObject.Source == null)
        {
            Debug.LogWarning("Sound: " + sound + " not found!");
            return;
        }
        soundObject.Source.Stop();
    }
    public void ChangePitchOfSound(string sound, float pitch)
    {
        var soundObject = Array.Find(sounds, item => item.Name == sound);
        if (soundObject == null || soundObject.Source == null)
        {
            Debug.LogWarning("Sound: " + sound + " not found!");
            return;
        }
        soundObject.Source.pitch = pitch;
    }
    public void ChangeVolumeOfSound(string sound, float volume)
    {
        var soundObject = Array.Find(sounds, item => item.Name == sound);
        if (soundObject == null || soundObject.Source == null)
        {
            Debug.LogWarning("Sound: " + sound + " not found!");
            return;
        }
        soundObject.Source.volume = volume;
    }
    public void PlaySound(string sound)
    {
        var soundObject = Array.Find(sounds, item => item.Name == sound);
        if (soundObject == null)
        {
            Debug.LogWarning("Sound: " + sound + " not found!");
            return;
        }
        // Playing resets the source to the Sound's configured volume and pitch, so values set
        // earlier through ChangeVolumeOfSound or ChangePitchOfSound do not carry over into a new
        // play.
        soundObject.Source.volume = soundObject.Volume;
        soundObject.Source.pitch = soundObject.Pitch;
        soundObject.Source.Play();
    }

    public void UpdatePosition(Address address, Vector3 position, Vector3 reference, AxisType axisType)
    {
        pdManager.SendPosition(address, position, reference, axisType);
    }

    void Awake()
    {
        // The first AudioManager becomes Instance and builds the sources. A later one removes only
        // its own component with Destroy(this) and keeps its GameObject.
        if (Instance == null)
        {
            Instance = this;
            foreach (var sound in sounds)
            {
                // Each Sound gets its own AudioSource on this GameObject, with clip, loop and
                // mixer group copied from it. Volume and pitch are applied later, in PlaySound.
                sound.Source = gameObject.AddComponent<AudioSource>();
                sound.Source.clip = sound.Clip;
                sound.Source.loop = sound.Loop;
                sound.Source.outputAudioMixerGroup = sound.MixerGroup;
            }

            // Update and UpdatePosition call pdManager without a null check, so a SharpDataManager
            // must exist on this object or one of its children.
            pdManager = GetComponentInChildren<SharpDataManager>();
        }
        else if (Instance != this)
        {
            Destroy(this);
        }
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            foreach (var sound in sounds)
            {
                if (sound.Source != null)
                {
                    sound.Source.Stop();
                }
            }
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        this.hasFocus = hasFocus;
    }

    void OnApplicationPause(bool isPaused)
    {
        this.isPaused = isPaused;
    }

    void Update()
    {
        // While paused or unfocused, both mixer groups go to -80 dB and pdManager is muted. The
        // early return skips the normal volume update below.
        if (isPaused || hasFocus == false)
        {
            pdManager.MuteSound(true);
            audioMixer.SetFloat("SFXVolume", -80);
            audioMixer.SetFloat("MusicVolume", -80);
            return;
        }

        // pdManager is also muted when no IngameMenuManager instance exists or when it reports
        // that the game is not playing.
        mutePDSound = GameModeMutedSonification || PlayerMutedSound || IngameMenuManager.Instance == null || IngameMenuManager.Instance.IsGamePlaying() == false;

        pdManager.MuteSound(mutePDSound);
        pdManager.SendVolume(settings.PDVolume);

        // The settings value is treated as linear gain and converted to decibels as 20·log10(v): 1
        // gives 0 dB and 0.5 gives about -6 dB. Log10 of 0 is negative infinity, so a value of 0,
        // like player mute, maps to -80.
        audioMixer.SetFloat("SFXVolume", settings.SFXVolume == 0 || PlayerMutedSound ? -80 : Mathf.Log10(settings.SFXVolume) * 20);
        audioMixer.SetFloat("MusicVolume", settings.MusicVolume == 0 || PlayerMutedSound ? -80 : Mathf.Log10(settings.MusicVolume) * 20);
    }
}
