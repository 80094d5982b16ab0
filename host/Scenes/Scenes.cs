using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Host
{
    /// <summary>
    /// Registers every scene and resource with the engine: each class in Host that has a static
    /// Register method adds its own.
    /// </summary>
    public static class Scenes
    {
        public static void Register()
        {
            Assets.Reset();
            foreach (Type type in typeof(Scenes).Assembly.GetTypes().Where(t => t.Namespace == "Host" && t != typeof(Scenes)).OrderBy(t => t.Name))
            {
                type.GetMethod("Register", BindingFlags.Static | BindingFlags.Public, null, Type.EmptyTypes, null)?.Invoke(null, null);
            }
        }
    }

    /// <summary>Assets shared by the scenes of one run (the settings asset, the mixer, prefabs), made once per start.</summary>
    public static class Assets
    {
        private static readonly Dictionary<string, object> cache = new Dictionary<string, object>();

        public static void Reset() => cache.Clear();

        public static T Get<T>(string key, Func<T> create)
        {
            if (!cache.TryGetValue(key, out object value))
            {
                value = UnityEngine.StandIn.Engine.Asset(create);
                cache[key] = value;
            }
            return (T)value;
        }
    }
}
