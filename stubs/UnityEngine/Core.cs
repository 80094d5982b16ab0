// Stand-in for the Unity engine's object model (UnityEngine): Object with its "fake null",
// GameObject, Component, Transform, Behaviour, MonoBehaviour and ScriptableObject. The life cycle
// (Awake, OnEnable, Start, OnDisable, OnDestroy) is driven by Runtime.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId = 1;

        [NonSerialized] internal readonly int instanceId = nextInstanceId++;
        [NonSerialized] internal bool isDestroyed;
        /// <summary>Made by the host as a prefab or asset: never placed in a scene, never sent messages.</summary>
        [NonSerialized] internal bool isAsset = Runtime.CreatingAssets;
        [NonSerialized] private string objectName = "";

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) => objectName = value;

        public int GetInstanceID() => instanceId;

        /// <summary>
        /// The type is written by its short name, as in "Cube (GameObject)", where Unity writes the
        /// full name, as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        internal static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.isDestroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xAlive = IsAlive(x), yAlive = IsAlive(y);
            if (!xAlive || !yAlive) return xAlive == yAlive;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => IsAlive(exists);

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && !IsAlive(this);
        }

        public override int GetHashCode() => instanceId;

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) =>
            Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Cloner.Instantiate(original, null, false, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Instantiate((Object)original, position, rotation);

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) => Runtime.ScheduleDestroy(obj, 0f);

        public static void DontDestroyOnLoad(Object target) => Runtime.DontDestroyOnLoad(target);

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Runtime.AllActiveGameObjects())
            {
                if (go is T asGo) return asGo;
                foreach (Component c in go.components)
                {
                    if (c is T t && !c.isDestroyed) return t;
                }
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal SceneData scene;
        [NonSerialized] internal bool activeSelfValue = true;
        [NonSerialized] internal string tagValue = "Untagged";
        [NonSerialized] internal int layerValue;
        [NonSerialized] private string goName;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            goName = name;
            Transform t = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.go = this;
            this.components.Add(t);
            t.isAsset = isAsset;
            if (!isAsset)
            {
                scene = Runtime.SceneForNewObjects;
                scene.roots.Add(this);
            }
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
            }
        }

        internal override string GetName() => goName;
        internal override void SetName(string value) => goName = value;

        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];

        public string tag
        {
            get => tagValue;
            // Any string is stored here, while Unity throws when the tag is not one defined in the
            // project's tag list.
            set => tagValue = value;
        }

        public int layer
        {
            get => layerValue;
            // Any number is stored here, while Unity accepts only layers 0 to 31 and logs an error
            // for any other.
            set => layerValue = value;
        }

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy
        {
            get
            {
                if (isAsset || isDestroyed) return false;
                for (Transform t = transform; t != null; t = t.parentTransform)
                {
                    if (!t.go.activeSelfValue) return false;
                }
                return true;
            }
        }

        public bool CompareTag(string tag) => tagValue == tag;

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            Runtime.Reconcile(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
            {
                if (componentType == typeof(RectTransform) && !(transform is RectTransform)) ReplaceTransform(new RectTransform());
                return transform;
            }
            // Only RequireComponent is honoured here, so a type marked DisallowMultipleComponent
            // is still added a second time, which Unity refuses with an error.
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { require.m_Type0, require.m_Type1 })
                {
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
                }
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.go = this;
            component.isAsset = isAsset;
            components.Add(component);
            Runtime.Register(component);
            Runtime.ReconcileComponent(component);
            return component;
        }

        private void ReplaceTransform(Transform replacement)
        {
            Transform old = transform;
            replacement.go = this;
            replacement.isAsset = isAsset;
            replacement.parentTransform = old.parentTransform;
            replacement.children.AddRange(old.children);
            foreach (Transform child in old.children) child.parentTransform = replacement;
            if (old.parentTransform != null)
            {
                int index = old.parentTransform.children.IndexOf(old);
                old.parentTransform.children[index] = replacement;
            }
            replacement.localPosition = old.localPosition;
            replacement.localRotation = old.localRotation;
            replacement.localScale = old.localScale;
            components[0] = replacement;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t) return t;
            }
            return default;
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject go in Descendants(this, includeInactive))
            {
                T found = go.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            foreach (GameObject go in Descendants(this, includeInactive))
            {
                foreach (Component c in go.components)
                {
                    if (c is T t) result.Add(t);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Every object up the chain is searched, inactive ones too, while Unity's call without
        /// includeInactive looks only at active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentTransform)
            {
                T found = t.go.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>
        /// Inactive objects up the chain are included here, while Unity's call without
        /// includeInactive leaves them out.
        /// </summary>
        public T[] GetComponentsInParent<T>()
        {
            var result = new List<T>();
            for (Transform t = transform; t != null; t = t.parentTransform)
            {
                foreach (Component c in t.go.components)
                {
                    if (c is T found) result.Add(found);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Depth first, the object itself first and always; inactive children are skipped with their
        /// own children unless asked for.
        /// </summary>
        internal static IEnumerable<GameObject> Descendants(GameObject root, bool includeInactive)
        {
            var stack = new Stack<Transform>();
            stack.Push(root.transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (!includeInactive && t != root.transform && !t.go.activeSelfValue) continue;
                yield return t.go;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Runtime.AllActiveGameObjects())
            {
                // A name containing '/' is compared as one whole name here, while Unity reads it
                // as a path of names down the hierarchy.
                if (go.name == name) return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) =>
            Runtime.AllActiveGameObjects().FirstOrDefault(go => go.tagValue == tag);

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Runtime.AllActiveGameObjects().Where(go => go.tagValue == tag).ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awoken;

        internal override string GetName() => go != null ? go.name : "";
        internal override void SetName(string value) { if (go != null) go.name = value; }

        public GameObject gameObject => go;
        public Transform transform => go.transform;

        public string tag
        {
            get => go.tag;
            set => go.tag = value;
        }

        public bool CompareTag(string tag) => go.CompareTag(tag);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;
        /// <summary>OnEnable was sent and OnDisable not yet.</summary>
        [NonSerialized] internal bool enabledCalled;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Runtime.ReconcileComponent(this);
            }
        }

        public bool isActiveAndEnabled => enabledCalled;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool startQueued;

        public Coroutine StartCoroutine(IEnumerator routine) => Runtime.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => Runtime.StopCoroutine(this, routine, null);

        public void StopCoroutine(IEnumerator routine) => Runtime.StopCoroutine(this, null, routine);

        public void StopAllCoroutines() => Runtime.StopAllCoroutines(this);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.isAsset = false;
            Runtime.SendMessage(instance, "Awake");
            Runtime.SendMessage(instance, "OnEnable");
            return instance;
        }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] private Vector3 localPositionValue;
        [NonSerialized] private Quaternion localRotationValue = Quaternion.identity;
        [NonSerialized] private Vector3 localScaleValue = Vector3.one;

        internal virtual void CopyStateFrom(Transform source)
        {
            localPositionValue = source.localPositionValue;
            localRotationValue = source.localRotationValue;
            localScaleValue = source.localScaleValue;
        }

        public Vector3 localPosition { get => localPositionValue; set => localPositionValue = value; }
        public Quaternion localRotation { get => localRotationValue; set => localRotationValue = value.Normalized(); }
        public Vector3 localScale { get => localScaleValue; set => localScaleValue = value; }

        public Vector3 position
        {
            get => parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue);
            set => localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => parentTransform == null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue);

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public int GetSiblingIndex() => parentTransform == null ? go.scene?.roots.IndexOf(go) ?? 0 : parentTransform.children.IndexOf(this);

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.parentTransform)
            {
                if (t == parent) return true;
            }
            return false;
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else go.scene?.roots.Remove(go);
            parentTransform = parent;
            if (parent != null)
            {
                parent.children.Add(this);
                Runtime.MoveToScene(go, parent.go.scene);
            }
            else if (go.scene != null)
            {
                go.scene.roots.Add(go);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(Div(worldScale.x, parentScale.x), Div(worldScale.y, parentScale.y), Div(worldScale.z, parentScale.z));
            }
            Runtime.Reconcile(go);
        }

        private static float Div(float a, float b) => b == 0f ? a : a / b;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        /// <summary>In the object's own axes, as Unity's default.</summary>
        public void Translate(Vector3 translation) => position += rotation * translation;

        public void Rotate(Vector3 eulers) => localRotation = localRotationValue * Quaternion.Euler(eulers);

        public void Rotate(Vector3 axis, float angle) => localRotation = localRotationValue * Quaternion.AngleAxis(angle, axis);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction != Vector3.zero) rotation = Quaternion.LookRotation(direction);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        [NonSerialized] private Vector2 sizeDeltaValue = new Vector2(100, 100);

        public enum Axis { Horizontal = 0, Vertical = 1 }

        internal override void CopyStateFrom(Transform source)
        {
            base.CopyStateFrom(source);
            if (!(source is RectTransform rect)) return;
            sizeDeltaValue = rect.sizeDeltaValue;
            anchorMin = rect.anchorMin;
            anchorMax = rect.anchorMax;
            pivot = rect.pivot;
        }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            // The local position is used as is, whatever the anchors or the parent's rect, while
            // Unity measures anchoredPosition from the anchor reference point; both agree only
            // when the anchors and the parent's pivot are centred.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta
        {
            get => sizeDeltaValue;
            set => sizeDeltaValue = value;
        }

        /// <summary>
        /// Only sizeDelta and pivot are used here, so stretched anchors never widen the rect by the
        /// parent's size as they do in Unity.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDeltaValue.x, -pivot.y * sizeDeltaValue.y, sizeDeltaValue.x, sizeDeltaValue.y);

        /// <summary>
        /// The size is written straight into sizeDelta, while Unity subtracts the parent's size
        /// times (anchorMax minus anchorMin); the two agree only when anchorMin equals anchorMax on
        /// that axis.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDeltaValue.x = size;
            else sizeDeltaValue.y = size;
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
        }
    }
}
