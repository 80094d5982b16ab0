using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.StandIn;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The first scene: StartMainMenu, which loads MainMenu, and the objects kept for the whole run
    /// on one object with DDOL (the game, persistence, audio, network, adaptivity and data managers).
    /// </summary>
    public static class StartScene
    {
        /// <summary>Where DataHandler sends sessions: the research data server stand-in on this machine.</summary>
        public static string ServerAddress { get; set; } = "http://localhost:5080/";

        public static GameSettings Settings => Assets.Get("GameSettings", () =>
        {
            var settings = ScriptableObject.CreateInstance<GameSettings>();
            settings.name = "GameSettings";
            return settings;
        });

        public static AudioMixer Mixer => Assets.Get("AudioMixer", () => new AudioMixer { name = "MainMixer" });
        public static AudioMixerGroup MusicGroup => Assets.Get("MusicGroup", () => new AudioMixerGroup { name = "Music" });
        public static AudioMixerGroup SfxGroup => Assets.Get("SfxGroup", () => new AudioMixerGroup { name = "SFX" });

        public static void Register()
        {
            Engine.RegisterScene("Start", BuildScene);
            Engine.RegisterResource("Textures/WhiteSlash", () => Sprite("WhiteSlash"));
        }

        private static Sound Sound(string name, bool loop, AudioMixerGroup group, float seconds) =>
            new Sound { Name = name, Clip = Clip(name, seconds), Loop = loop, MixerGroup = group };

        private static void BuildScene()
        {
            Add<StartMainMenu>(Go("StartMainMenu"));

            GameObject managers = Go("Managers");
            Add<DDOL>(managers);
            Add<GameManager>(managers, "gameSettings", Settings);
            Add<PersistenceManager>(managers,
                "generalSettings", new object[] { Settings },
                "settings", Settings,
                "achievementsList", Views.Make("AchievementsList"),
                "achievementsUnlockPopup", Views.Make("AchievementsUnlockPopup"));
            Add<AudioManager>(managers,
                "settings", Settings,
                "audioMixer", Mixer,
                "sounds", new object[]
                {
                    Sound("mainMenuMusic", true, MusicGroup, 60f),
                    Sound("win", false, SfxGroup, 2f),
                    Sound("lose", false, SfxGroup, 2f),
                    Sound("woosh", false, SfxGroup, 0.5f),
                    Sound("drumFill1", false, SfxGroup, 1f),
                    Sound("drumFill2", false, SfxGroup, 1f),
                });
            GameObject sonification = Go("SharpDataManager", managers.transform);
            GameObject cue = Go("zSound", sonification.transform);
            AudioSource zSound = Add<AudioSource>(cue, "clip", Clip("zSound", 0.5f), "playOnAwake", false, "outputAudioMixerGroup", SfxGroup);
            Add<SharpDataManager>(sonification, "zSound", zSound);
            Add<NetworkManager>(managers, "gameSettings", Settings);
            Add<PersistenceAdaptivityManager>(managers, "gameSettings", Settings);
            Add<DataHandler>(managers, "baseAddress", ServerAddress);
            // After PersistenceManager, whose first-start reset deletes an earlier bindings file.
            Add<hManager>(managers);
        }
    }

    /// <summary>
    /// The prefabs of screens and popups, one builder method per prefab in the files of Views;
    /// Make finds a builder by name and gives null while none is written.
    /// </summary>
    public static partial class Views
    {
        public static GameObject Make(string name)
        {
            MethodInfo builder = typeof(Views).GetMethod(name, BindingFlags.Static | BindingFlags.Public, null, Type.EmptyTypes, null);
            return builder == null ? null : Assets.Get("view:" + name, () => (GameObject)builder.Invoke(null, null));
        }
    }
}
