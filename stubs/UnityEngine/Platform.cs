// Stand-in for the Unity engine's platform services (UnityEngine): Application, Debug, Screen,
// quality and system information, PlayerPrefs, Resources, JsonUtility and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Fixed or locally kept values stand in for the engine's platform queries. Application,
    /// Screen, Display and SystemInfo return set values or read the host. Screen mode and quality
    /// level go through PlayerPrefs into a JSON file. Resources serves objects that the host
    /// registers as factories, and JsonUtility maps Unity's serialization rules onto
    /// Newtonsoft.Json.
    /// </summary>
    public enum RuntimePlatform { LinuxPlayer = 13 }

    public enum SystemLanguage { English = 10, German = 15 }

    public enum NetworkReachability { ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static string companyName => "DefaultCompany";
        public static string productName => "SonifiedMiniGames";
        public static string version => "1.3.0";
        public static bool isEditor => false;
        /// <summary>
        /// Fixed at LinuxPlayer whatever system runs the code, where Unity reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Only stored: the player loop always advances a fixed 1/60 s per frame, so unlike Unity
        /// this setting changes no frame rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath { get; internal set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", companyName, productName);
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// The URL is only written to the console instead of being opened in a browser as Unity
        /// does.
        /// </summary>
        internal static Action<string> openUrl = url => Console.WriteLine("OpenURL: " + url);

        public static void OpenURL(string url) => openUrl(url);

        /// <summary>Ends the player loop after this frame; every object is destroyed, so OnDestroy runs.</summary>
        public static void Quit() => Runtime.quitRequested = true;
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    internal sealed class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        private static readonly Logger logger = new Logger();
        internal static bool developmentBuild;

        public static ILogger unityLogger => logger;
        public static bool isDebugBuild => developmentBuild;

        public static void Log(object message) { if (logger.logEnabled) Runtime.log(message?.ToString()); }
        public static void LogWarning(object message) { if (logger.logEnabled) Runtime.log("Warning: " + message); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        private static FullScreenMode mode;

        /// <summary>Kept in the prefs file between starts, as the player keeps it.</summary>
        public static FullScreenMode fullScreenMode
        {
            get => mode;
            set => PlayerPrefs.Keep("ScreenMode", (int)(mode = value));
        }

        /// <summary>
        /// Always these three sizes at 60 Hz, where Unity lists the modes the monitor supports.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
            mode = (FullScreenMode)PlayerPrefs.Kept("ScreenMode", (int)FullScreenMode.FullScreenWindow);
        }
    }

    public class Display
    {
        public static Display main { get; } = new Display();
        public int systemWidth => 1920;
        public int systemHeight => 1080;
    }

    public static class QualitySettings
    {
        private static int level = 3;
        public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int vSyncCount { get; set; }
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => PlayerPrefs.Keep("QualityLevel", level = Math.Max(0, Math.Min(index, names.Length - 1)));
        internal static void Reset() { level = PlayerPrefs.Kept("QualityLevel", 3); vSyncCount = 0; }
    }

    public static class SystemInfo
    {
        public static string operatingSystem => Environment.OSVersion.ToString();
        /// <summary>The processor's name where the system tells it (/proc/cpuinfo), else its core count.</summary>
        public static string processorType => (File.Exists("/proc/cpuinfo") ? File.ReadLines("/proc/cpuinfo")
            .Where(l => l.StartsWith("model name")).Select(l => l.Substring(l.IndexOf(':') + 1).Trim()).FirstOrDefault() : null)
            ?? Environment.ProcessorCount + " core processor";
        /// <summary>
        /// Memory the .NET garbage collector may use, in MB, which can differ from the installed
        /// RAM that Unity reports.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static string graphicsDeviceName => "Null Device";
    }

    public enum CursorLockMode { None = 0, Locked = 1 }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    /// <summary>Kept in the file "prefs" of the data folder, as Unity does on Linux.</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// All values are held as strings and written as one JSON object, not in the XML form Unity
        /// uses for this file; nothing reaches disk until Save or Keep runs.
        /// </summary>
        private static Dictionary<string, string> values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "prefs");

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value;

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }

        internal static void Reset() => values = null;

        /// <summary>The engine's own settings, written at once as the player writes them.</summary>
        internal static void Keep(string key, int value)
        {
            SetString(key, value.ToString());
            Save();
        }

        internal static int Kept(string key, int defaultValue) => int.Parse(GetString(key, defaultValue.ToString()));
    }

    /// <summary>A registry that the host fills; paths are case-insensitive and take / or \.</summary>
    public static class Resources
    {
        /// <summary>
        /// Filled only through Register, unlike Unity, which loads from Resources folders in the
        /// build; each factory runs once on first load, with CreatingAssets set so its objects
        /// count as assets, and the result is cached until the path is registered again or Reset
        /// runs.
        /// </summary>
        private static readonly Dictionary<string, Func<Object>> factories = new Dictionary<string, Func<Object>>();
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        private static readonly List<string> order = new List<string>();

        internal static string Normalize(string path) => path.Replace('\\', '/').Trim('/').ToLowerInvariant();

        internal static void Register(string path, Func<Object> factory)
        {
            string key = Normalize(path);
            if (!factories.ContainsKey(key)) order.Add(key);
            factories[key] = factory;
            loaded.Remove(key);
        }

        internal static void Reset()
        {
            factories.Clear();
            loaded.Clear();
            order.Clear();
        }

        private static Object Get(string key)
        {
            if (loaded.TryGetValue(key, out Object o)) return o;
            if (!factories.TryGetValue(key, out Func<Object> factory)) return null;
            bool wasCreatingAssets = Runtime.CreatingAssets;
            Runtime.CreatingAssets = true;
            try
            {
                o = factory();
            }
            finally
            {
                Runtime.CreatingAssets = wasCreatingAssets;
            }
            loaded[key] = o;
            return o;
        }

        public static Object Load(string path) => Get(Normalize(path));

        public static T Load<T>(string path) where T : Object => (T)Convert(Load(path), typeof(T));

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string folder = Normalize(path);
            return order.Where(k => folder.Length == 0 || k == folder || k.StartsWith(folder + "/"))
                .Select(k => Convert(Get(k), systemTypeInstance)).Where(o => o != null).ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        private static Object Convert(Object o, Type type)
        {
            if (o == null || type.IsInstanceOfType(o)) return o;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }
    }

    /// <summary>Unity's JsonUtility rules: serialized fields only, enums as numbers, no dictionaries or properties.</summary>
    public static class JsonUtility
    {
        private sealed class UnityContractResolver : DefaultContractResolver
        {
            /// <summary>
            /// UnityEngine.Object fields are left out entirely, whereas Unity writes them as
            /// instance IDs.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                SerializationRules.SerializedFields(objectType).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                if (property.PropertyType == typeof(string)) property.ValueProvider = new EmptyForNull(property.ValueProvider);
                return property;
            }

            /// <summary>Unity writes a null string as "".</summary>
            private sealed class EmptyForNull : IValueProvider
            {
                private readonly IValueProvider inner;
                public EmptyForNull(IValueProvider inner) { this.inner = inner; }
                public object GetValue(object target) => inner.GetValue(target) ?? "";
                public void SetValue(object target, object value) => inner.SetValue(target, value);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null && !objectType.IsAbstract)
                {
                    contract.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                }
                return contract;
            }
        }

        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            FloatFormatHandling = FloatFormatHandling.DefaultValue,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            NullValueHandling = NullValueHandling.Include,
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            object result = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            FromJsonOverwrite(json, result);
            return result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }
    }

    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class PropertyAttribute : Attribute { }

    public sealed class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    public sealed class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SelectionBaseAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    public struct LayerMask
    {
        private static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>
        /// An unknown name is appended and given the next index, where Unity returns -1.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            int index = layers.IndexOf(layerName);
            if (index >= 0) return index;
            layers.Add(layerName);
            return layers.Count - 1;
        }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public string oldName { get; }
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
    }
}
