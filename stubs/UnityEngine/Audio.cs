// Stand-in for the Unity engine's audio (UnityEngine, UnityEngine.Audio). Clips are silent; what is
// real is the filter chain: while the host records the sound, once a frame every enabled
// AudioSource's OnAudioFilterRead filters get a buffer covering that frame's time, and the mix is
// kept for the host to write to a WAV file.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public class AudioClip : Object
    {
        public int samples = 48000;
        public int frequency = 48000;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
    }

    [Serializable]
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] private double playingUntil = -1;

        public bool isPlaying => playingUntil >= 0 && (loop || Time.unscaledTime < playingUntil) && gameObject.activeInHierarchy;

        public void Play()
        {
            if (clip == null) return;
            playingUntil = Time.unscaledTime + clip.length / Math.Max(0.01f, Math.Abs(pitch));
        }

        public void Stop() => playingUntil = -1;

        private void OnEnable()
        {
            if (playOnAwake) Play();
        }
    }

    public static class AudioSettings
    {
        public static int outputSampleRate => 48000;
        public static double dspTime { get; internal set; }

        /// <summary>The mixed filter output of every frame since the last take, interleaved stereo.</summary>
        internal static readonly List<float> output = new List<float>();
        internal static bool recording;
        private static double sampleClock;

        internal static void Reset()
        {
            dspTime = 0;
            sampleClock = 0;
            output.Clear();
        }

        /// <summary>Runs the filters once for the frame that just passed.</summary>
        internal static void Step(float deltaTime)
        {
            sampleClock += deltaTime * outputSampleRate;
            int frames = (int)Math.Floor(sampleClock);
            sampleClock -= frames;
            if (frames <= 0) return;
            double chunkStart = dspTime;
            dspTime += (double)frames / outputSampleRate;
            // Nothing is played here: the filters run while the sound is recorded.
            if (!recording) return;
            dspTime = chunkStart;
            const int channels = 2;
            var mix = new float[frames * channels];
            foreach (AudioSource source in Runtime.Live<AudioSource>().ToList())
            {
                var filters = source.gameObject.components.OfType<MonoBehaviour>()
                    .Where(m => m.enabledCalled && Runtime.HasMessage(m, "OnAudioFilterRead")).ToList();
                if (filters.Count == 0) continue;
                var data = new float[frames * channels];
                foreach (MonoBehaviour filter in filters)
                {
                    Runtime.SendMessage(filter, "OnAudioFilterRead", data, channels);
                }
                float gain = source.mute ? 0f : 1f;
                for (int i = 0; i < data.Length; i++) mix[i] += data[i] * gain;
            }
            dspTime = chunkStart + (double)frames / outputSampleRate;
            output.AddRange(mix);
        }
    }
}

namespace UnityEngine.Audio
{
    [Serializable]
    public class AudioMixerGroup : Object { }

    /// <summary>Keeps its exposed parameters; nothing is mixed.</summary>
    [Serializable]
    public class AudioMixer : Object
    {
        [NonSerialized] internal readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}
