/*
 * Inspector-editable settings for one named audio clip: looping, volume, pitch and mixer group.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public class Sound
{
    public string Name;
    public AudioClip Clip;

    public bool Loop;
    [Range(0f, 1f)]
    public float Volume = 0.75f;
    [Range(.1f, 3f)]
    public float Pitch = 1f;
    public AudioMixerGroup MixerGroup;
    /// <summary>
    /// This is hidden from the Inspector, so it has to be assigned in code.
    /// </summary>
    [HideInInspector]
    public AudioSource Source;
}
