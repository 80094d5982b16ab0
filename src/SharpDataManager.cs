using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The AudioSource is needed for Unity to call OnAudioFilterRead on this component.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SharpDataManager : PDManager
{
    //This is the singleton instance of this DataManager. Within it is stored the position of the player and the target
    // as well as all data relevant for the sonification, so there should only be 1 instance of it
    private static SharpDataManager instance;

    [SerializeField] private bool frameSkipper;
    [SerializeField] private bool useDeltasInsteadOfPositions;

    /// <summary>
    /// A value of 1 recomputes the sweep on every sample; 2 recomputes on every other sample and
    /// repeats the previous value.
    /// </summary>
    private int modframeSkip = 1;

    [Header("Volume / Frequency")]
    [Range(0, 1)]
    [SerializeField] private float masterVolume = 0.5f;

    [Header("Sonification Settings")]
    [SerializeField] private int maxPhases = 12;
    [SerializeField] [Range(0f, 80f)] private double roughFreq = 30;


    [Header("Position Values")]
    [SerializeField] [Range(-1f, 1f)] private double deltaX = 1d;
    /// <summary>
    /// Deltas are scaled before they reach the sweep, and Y and Z are also inverted: deltaY 0.4 is
    /// passed on as -0.2.
    /// </summary>
    private double modifierX = 0.1;

    [SerializeField] [Range(-1f, 1f)] private double deltaY;
    private double modifierY = -0.5;

    [SerializeField] [Range(-1f, 1f)] private double deltaZ;
    private double modifierZ = -0.5;

    [SerializeField] private Vector3 playerPosition;
    [SerializeField] private Vector3 targetPosition;

    private double sampleRate = 0f;
    private double dataLength = 0f;
    private double chunkTime = 0f;

    private bool isMuted;

    private double dspTimeStep;
    private double currentDspTime;

    //The sweep generator used for sonification of the positional data in the audio thread
    private VallelioSweep vallelioSweep;
    private bool prevZWasNegative;
    private bool resetStartingPoint = true;

    [SerializeField] AudioSource zSound;

    /// <summary>
    /// Stores the relative position of the player or the target, which is used to calculate the deltas for the sonification
    /// </summary>
    public override void SendPosition(Address address, Vector3 position, Vector3 referenceSize, AxisType axisType)
    {
        // Throws if the position is outside the reference, and stores fractions from 0 to 1, so
        // computed deltas stay between -1 and 1.
        Vector3 sizePercent = PositionCalc.GetPositionFromVector(position, referenceSize, axisType);

        if (address == Address.Player)
        {
            playerPosition = sizePercent;
        }
        else if (address == Address.Target)
        {
            targetPosition = sizePercent;
        }
    }

    /// <summary>
    /// Sends the PD volume setting from the AudioManager to set masterVolume variable
    /// </summary>
    /// <param name="volume">Volume value from 0 to 1</param>
    public override void SendVolume(float volume)
    {
        // The synth uses volume / 20 while the depth cue uses masterVolume * 20. A slider value of
        // 1 gives a sample gain of 0.025 and a cue volume of 1.
        masterVolume = volume / 20f;
    }

    /// <summary>
    /// Second sonification pause
    /// </summary>
    /// <param name="isMuted">Pausing sounds</param>
    public override void MuteSound(bool isMuted)
    {
        this.isMuted = isMuted;
    }

    void Start()
    {

        //Standard singleton implementation:
        //If this is the first time this script is run, if instance has no value yet, assign the reference instance to itself
        if (instance == null)
        {
            instance = this;
        }
        //If a second instance has been created, delete that instance, else instance reference would be lost
        else if (instance != this)
        {
            // This removes only this component, not its GameObject.
            Destroy(this);
        }

        sampleRate = AudioSettings.outputSampleRate;

        // After a scene change the next non-zero deltaZ sets the starting side again without
        // playing the cue.
        SceneManager.activeSceneChanged += ResetStartingPoint;
    }

    void ResetStartingPoint(Scene a, Scene b)
    {
        resetStartingPoint = true;
    }

    void OnDestroy()
    {
        SceneManager.activeSceneChanged -= ResetStartingPoint;
    }

    void LateUpdate()
    {
        modframeSkip = frameSkipper ? 2 : 1;
        zSound.volume = isMuted ? 0 : masterVolume * 20;

        if (vallelioSweep != null) vallelioSweep.RoughFreq = roughFreq;

        // When this is set, the deltas set in the Inspector are used as they are.
        if (!useDeltasInsteadOfPositions)
        {
            deltaX = targetPosition.x - playerPosition.x;
            deltaY = targetPosition.y - playerPosition.y;
            deltaZ = targetPosition.z - playerPosition.z;
        }

        // Side tracking pauses while the cue plays; a flip that still holds when the cue ends is
        // picked up then.
        if (zSound.isPlaying) return;

        if (resetStartingPoint)
        {
            // A deltaZ of exactly zero does not set a side.
            if (deltaZ != 0)
            {
                prevZWasNegative = deltaZ < 0;
                resetStartingPoint = false;
            }
        }
        else
        {
            // Reaching zero is not a flip; deltaZ has to take the opposite sign.
            if (prevZWasNegative && deltaZ > 0 || (!prevZWasNegative && deltaZ < 0))
            {
                zSound.Play();
                prevZWasNegative = !prevZWasNegative;
            }
        }
    }


    void OnAudioFilterRead(float[] data, int channels)
    {
        // Created on the audio thread the first time it runs, so maxPhases is read only once.
        if (vallelioSweep == null)
        {
            vallelioSweep = new VallelioSweep(maxPhases);
        }

        //---------------Function that performs waveform playback-----
        // runs on high priority thread!!! Can't make debug logs here! ---------------
        if (isMuted)
        {
            // When muted, the buffer is returned unchanged.
            return;
        }

        //amount of time since game start in seconds, except it updates almost every sample in the chunk, so very precise
        currentDspTime = AudioSettings.dspTime;

        //amount of samples per channel in this chunk
        dataLength = data.Length / channels;

        //the length of the chunk in seconds (around 0.01-0.04 at 512-2048 samples chunk)
        chunkTime = dataLength / sampleRate;

        //divides seconds in chunk by amount of samples in chunk -> giving time of one sample in seconds
        dspTimeStep = chunkTime / dataLength;

        double currentAudioTimeInSamples;

        double value = 0;

        for (int sampleIndex = 0; sampleIndex < dataLength; sampleIndex++) // for every sample in chunk
        {
            // needed for animation update every sample
            currentAudioTimeInSamples = currentDspTime + sampleIndex * dspTimeStep;

            // Samples that are skipped reuse the value held from the last computed sample.
            if (sampleIndex % modframeSkip == 0)
            {
                value = vallelioSweep.SumSweepers(deltaX * modifierX, deltaY * modifierY, deltaZ * modifierZ, currentAudioTimeInSamples);
            }

            float sample = (masterVolume * 0.5f) * (float)value;

            // The same sample is written to every channel, so the output is mono.
            for (int channel = 0; channel < channels; channel++)
            {
                data[sampleIndex * channels + channel] = sample;
            }
        }
    }
}
