// Stand-in for the Unity engine's Instantiate (UnityEngine): copies a hierarchy with its components
// and serialized field values, remapping references inside the copy and sharing the rest.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>Unity's rules for which fields are serialized (used by Instantiate and JsonUtility).</summary>
    internal static class SerializationRules
    {
        private static readonly Assembly engineAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsEngineType(Type t) => t.Assembly == engineAssembly;

        /// <summary>Instance fields that Unity would serialize, base classes included.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var result = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsLiteral) continue;
                    if (IsEngineType(t))
                    {
                        result.Add(f);
                        continue;
                    }
                    if (f.IsInitOnly) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                    result.Add(f);
                }
            }
            FieldInfo[] fields = result.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(object).Assembly) return false;
            return t.GetCustomAttribute<SerializableAttribute>() != null;
        }

        private static bool IsElement(Type t) =>
            !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(t);
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is GameObject || original is Component)
            {
                GameObject source = original as GameObject ?? ((Component)original).gameObject;
                Runtime.suspendDepth++;
                GameObject clone;
                try
                {
                    clone = CloneHierarchy(source, map);
                    foreach (var pair in map.ToList())
                    {
                        if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
                    }
                    clone.name = source.name + "(Clone)";
                    if (position.HasValue)
                    {
                        clone.transform.SetParent(parent, false);
                        clone.transform.position = position.Value;
                        clone.transform.rotation = rotation.Value;
                    }
                    else if (parent != null)
                    {
                        clone.transform.SetParent(parent, worldPositionStays);
                    }
                }
                finally
                {
                    Runtime.suspendDepth--;
                }
                Runtime.Reconcile(clone);
                return (Object)map[original];
            }
            var copy = (Object)CreateInstance(original.GetType());
            copy.isAsset = false;
            map[original] = copy;
            CopyFields(original, copy, map);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            Type[] transformType = source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0];
            var clone = new GameObject(source.name, transformType);
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.tagValue = source.tagValue;
            clone.layerValue = source.layerValue;
            clone.activeSelfValue = source.activeSelfValue;
            clone.transform.CopyStateFrom(source.transform);
            foreach (Component component in source.components.Skip(1))
            {
                if (component.isDestroyed) continue;
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.go = clone;
                copy.isAsset = clone.isAsset;
                clone.components.Add(copy);
                Runtime.Register(copy);
                map[component] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = CloneHierarchy(child.gameObject, map);
                childClone.transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        private static object CreateInstance(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo field in SerializationRules.SerializedFields(from.GetType()))
            {
                field.SetValue(to, Copy(field.GetValue(from), map));
            }
        }

        private static object Copy(object value, Dictionary<object, object> map)
        {
            // A null value stays null, whereas Unity's serializer fills a null field of a plain
            // serializable class type with a new instance in the copy.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate || value is Type) return value;
            if (map.TryGetValue(value, out object done)) return done;
            if (value is Array array)
            {
                Array result = Array.CreateInstance(t.GetElementType(), array.Length);
                map[value] = result;
                for (int i = 0; i < array.Length; i++) result.SetValue(Copy(array.GetValue(i), map), i);
                return result;
            }
            if (value is IList list && t.IsGenericType)
            {
                var result = (IList)Activator.CreateInstance(t);
                map[value] = result;
                foreach (object item in list) result.Add(Copy(item, map));
                return result;
            }
            if (t.IsValueType)
            {
                if (t.IsPrimitive || SerializationRules.IsEngineType(t) && !HasReferenceFields(t)) return value;
                object boxed = CreateInstance(t);
                CopyFields(value, boxed, map);
                return boxed;
            }
            if (t.GetCustomAttribute<SerializableAttribute>() != null && t.Assembly != typeof(object).Assembly)
            {
                object result = CreateInstance(t);
                // Recording the copy before its fields keeps two fields that share one object
                // sharing one copy, and ends cycles; Unity serializes plain classes inline, so
                // without SerializeReference such fields get separate copies and cycles are cut at
                // a fixed depth.
                map[value] = result;
                CopyFields(value, result, map);
                return result;
            }
            return value;
        }

        private static bool HasReferenceFields(Type t) =>
            t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(f => !f.FieldType.IsValueType);
    }
}
