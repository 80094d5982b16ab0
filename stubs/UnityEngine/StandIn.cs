// Stand-in for the Unity engine's player: what the host (the start program and the tests) uses to
// register scenes and resources, run frames, feed input and read the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        /// <summary>Destroys everything and starts over with a data folder, a seed and the build type.</summary>
        public static void Reset(string dataPath, int seed, bool development)
        {
            Runtime.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Input.Reset();
            EventSystem.Reset();
            SceneManager.Reset();
            AudioSettings.Reset();
            PhysicsWorld.Reset();
            NavMesh.Reset();
            hInput.Reset();
            Cursor.visible = true;
            Debug.unityLogger.logEnabled = true;
            Debug.developmentBuild = development;
            Application.persistentDataPath = dataPath;
            Screen.Reset();
            QualitySettings.Reset();
            Random.InitState(seed);
        }

        public static Action<string> Log { set => Runtime.log = value; }
        public static Action<string> OpenUrl { set => Application.openUrl = value; }
        public static event Action<string> SceneLoaded { add => Runtime.SceneLoaded += value; remove => Runtime.SceneLoaded -= value; }

        public static void RegisterScene(string name, Action build) => Runtime.sceneBuilders[name] = build;

        /// <summary>The project's input settings: the actions and their default bindings, in the format of KeyBindings.xml.</summary>
        public static string InputSettings { set => hInput.settings = value; }

        /// <summary>The factory runs at the first load; what it creates is an asset, never placed in a scene.</summary>
        public static void RegisterResource(string path, Func<Object> create) => Resources.Register(path, create);

        /// <summary>Objects made inside are prefabs and assets: no scene, no messages.</summary>
        public static T Asset<T>(Func<T> create)
        {
            bool wasCreatingAssets = Runtime.CreatingAssets;
            Runtime.CreatingAssets = true;
            try
            {
                return create();
            }
            finally
            {
                Runtime.CreatingAssets = wasCreatingAssets;
            }
        }

        public static void LoadScene(string name) => Runtime.RequestScene(name, null);
        public static void Step() => Runtime.Step();
        public static bool HasQuit => Runtime.hasQuit;
        public static string ActiveScene => Runtime.activeScene.name;
        public static IReadOnlyList<string> Errors => Runtime.errors;

        /// <summary>Root objects of the loaded scene, then those kept across loads.</summary>
        public static IEnumerable<GameObject> Roots => Runtime.AllRoots();

        public static IEnumerable<GameObject> Children(GameObject go) => go.transform.children.Select(t => t.gameObject).ToList();

        /// <summary>The window gains or loses focus: OnApplicationFocus goes to every active script.</summary>
        public static void SetFocus(bool hasFocus)
        {
            foreach (GameObject root in Runtime.AllRoots()) Runtime.SendMessageToAll(root, "OnApplicationFocus", hasFocus);
        }

        public static void Press(KeyCode key) => Input.Press(key);
        public static void Release(KeyCode key) => Input.Release(key);
        public static void MoveMouse(Vector2 position) => Input.MoveMouse(position);

        /// <summary>
        /// A pointer click: it selects the button, as UGUI does, then presses it. Input reaches the UI
        /// in a frame's Update, after the Starts of objects made since the last frame.
        /// </summary>
        public static void Click(Button button)
        {
            Runtime.RunStarts();
            if (button.IsInteractable() && button.navigation.mode != Navigation.Mode.None) button.Select();
            button.Press();
        }

        /// <summary>What the next frame does first: Start for the objects made or enabled since the last one.</summary>
        public static void RunStarts() => Runtime.RunStarts();

        public static void Toggle(Toggle toggle) { Runtime.RunStarts(); toggle.Submit(); }
        public static void Type(TMP_InputField field, string text) { Runtime.RunStarts(); field.Type(text); }

        /// <summary>An inspector-set listener; with dynamic true the event's own argument is passed on.</summary>
        public static void Listen(UnityEventBase unityEvent, Object target, string method, object argument = null, bool dynamic = false) =>
            unityEvent.AddPersistentCall(target, method, argument, argument != null, dynamic);

        public static bool RecordAudio { set => AudioSettings.recording = value; }

        /// <summary>The filter output recorded since the last take, interleaved stereo at the output rate.</summary>
        public static float[] TakeAudio()
        {
            float[] samples = AudioSettings.output.ToArray();
            AudioSettings.output.Clear();
            return samples;
        }
    }
}
