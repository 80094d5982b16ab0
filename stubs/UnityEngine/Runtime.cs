// Stand-in for the Unity engine's player loop (UnityEngine): scenes, the message order, coroutines,
// deferred Destroy and fixed-step time. The host drives it through UnityEngine.StandIn.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Each Step simulates one fixed 1/60 s frame in Unity's order: pending scene load, Start,
    /// fixed steps with physics, Update, coroutines, animators and agents, LateUpdate, audio,
    /// end-of-frame coroutines, queued destroys and quit. Scenes are built by host-registered
    /// functions while Reconcile is suspended, so Awake and OnEnable run only once the whole scene
    /// exists. Reconcile then keeps each component's Awake, OnEnable and OnDisable state in line
    /// with its object's activity. Coroutines are stacks of enumerators resumed by the kind of wait
    /// they yielded.
    /// </summary>
    internal sealed class SceneData
    {
        public readonly string name;
        public readonly List<GameObject> roots = new List<GameObject>();
        public SceneData(string name) { this.name = name; }
    }

    internal static class Runtime
    {
        /// <summary>
        /// Every frame advances by exactly this, regardless of wall-clock time or
        /// Application.targetFrameRate, unlike Unity's measured frame time.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        internal static bool CreatingAssets;
        internal static int suspendDepth;
        internal static SceneData activeScene = new SceneData("");
        internal static readonly SceneData dontDestroyScene = new SceneData("DontDestroyOnLoad");
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Component> liveComponents = new List<Component>();
        private static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        internal static string pendingScene;
        internal static AsyncOperation pendingOperation;
        internal static bool inFixedUpdate;
        internal static float fixedAccumulator;
        internal static bool quitRequested;
        internal static bool hasQuit;
        internal static readonly List<string> errors = new List<string>();

        internal static Action<string> log = Console.Error.WriteLine;

        internal static SceneData SceneForNewObjects => activeScene;

        internal static void Reset()
        {
            foreach (GameObject root in AllRoots().ToList()) DestroyNow(root);
            behaviours.Clear();
            liveComponents.Clear();
            startQueue.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            sceneBuilders.Clear();
            dontDestroyScene.roots.Clear();
            activeScene = new SceneData("");
            pendingScene = null;
            pendingOperation = null;
            quitRequested = false;
            hasQuit = false;
            fixedAccumulator = 0;
            errors.Clear();
            Time.Reset();
        }

        internal static IEnumerable<GameObject> AllRoots() => activeScene.roots.Concat(dontDestroyScene.roots).ToList();

        /// <summary>Every active object, depth first, the loaded scene before the kept objects.</summary>
        internal static IEnumerable<GameObject> AllActiveGameObjects()
        {
            foreach (GameObject root in AllRoots())
            {
                if (!root.activeSelf) continue;
                foreach (GameObject go in GameObject.Descendants(root, false)) yield return go;
            }
        }

        internal static void MoveToScene(GameObject go, SceneData scene)
        {
            if (go.scene == scene) return;
            foreach (GameObject child in GameObject.Descendants(go, true)) child.scene = scene;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go == null || go.isAsset) return;
            GameObject root = go.transform.root.gameObject;
            root.scene?.roots.Remove(root);
            MoveToScene(root, dontDestroyScene);
            dontDestroyScene.roots.Add(root);
        }

        // ------------------------------------------------------------------ life cycle

        internal static void Register(Component component)
        {
            if (component.isAsset) return;
            liveComponents.Add(component);
            if (component is MonoBehaviour mb) behaviours.Add(mb);
        }

        /// <summary>The components of type T on active objects; behaviours only while enabled.</summary>
        internal static IEnumerable<T> Live<T>() where T : Component
        {
            foreach (Component c in liveComponents.ToArray())
            {
                if (c is T t && !c.isDestroyed && (!(c is Behaviour b) || b.enabled) && c.go.activeInHierarchy) yield return t;
            }
        }

        /// <summary>Brings every component below go in line with its active and enabled state.</summary>
        internal static void Reconcile(GameObject go)
        {
            if (suspendDepth > 0 || go.isAsset || go.isDestroyed) return;
            foreach (Component c in go.components.ToList()) ReconcileComponent(c);
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.go.transform.parentTransform == go.transform) Reconcile(child.go);
            }
        }

        internal static void ReconcileComponent(Component c)
        {
            if (suspendDepth > 0 || c.isAsset || c.isDestroyed || c.go == null) return;
            var behaviour = c as Behaviour;
            if (!c.go.activeInHierarchy)
            {
                if (behaviour != null && behaviour.enabledCalled)
                {
                    behaviour.enabledCalled = false;
                    SendMessage(c, "OnDisable");
                }
                if (c is MonoBehaviour mb) StopAllCoroutines(mb);
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                SendMessage(c, "Awake");
                if (c.isDestroyed || !c.go.activeInHierarchy) return;
            }
            if (behaviour == null) return;
            if (behaviour.enabled && !behaviour.enabledCalled)
            {
                behaviour.enabledCalled = true;
                if (behaviour is MonoBehaviour mb && !mb.started && !mb.startQueued)
                {
                    mb.startQueued = true;
                    startQueue.Add(mb);
                }
                SendMessage(c, "OnEnable");
            }
            else if (!behaviour.enabled && behaviour.enabledCalled)
            {
                behaviour.enabledCalled = false;
                SendMessage(c, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null) || obj.isDestroyed) return;
            if (obj.isAsset)
            {
                log("Destroying assets is not permitted to avoid data loss: " + obj.name);
                return;
            }
            destroyQueue.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.isDestroyed) return;
            if (obj is GameObject go)
            {
                var all = GameObject.Descendants(go, true).ToList();
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToList())
                    {
                        if (c is Behaviour b && b.enabledCalled)
                        {
                            b.enabledCalled = false;
                            SendMessage(c, "OnDisable");
                        }
                    }
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToList()) DestroyComponent(c);
                    g.isDestroyed = true;
                }
                Transform parent = go.transform.parentTransform;
                if (parent != null) parent.children.Remove(go.transform);
                else go.scene?.roots.Remove(go);
            }
            else if (obj is Transform)
            {
                log("Destroying the transform component is not allowed.");
            }
            else if (obj is Component component)
            {
                if (component is Behaviour b && b.enabledCalled)
                {
                    b.enabledCalled = false;
                    SendMessage(component, "OnDisable");
                }
                DestroyComponent(component);
                component.go.components.Remove(component);
            }
            else
            {
                obj.isDestroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.isDestroyed) return;
            if (c.awoken) SendMessage(c, "OnDestroy");
            c.isDestroyed = true;
            liveComponents.Remove(c);
            if (c is MonoBehaviour mb)
            {
                StopAllCoroutines(mb);
                behaviours.Remove(mb);
            }
        }

        // ------------------------------------------------------------------ messages

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && !m.IsGenericMethod);
                if (found != null) break;
            }
            messageCache[(type, name)] = found;
            return found;
        }

        internal static bool HasMessage(Object target, string name) => FindMessage(target.GetType(), name) != null;

        /// <summary>Calls the named method if the class has one; an exception is logged and the frame goes on.</summary>
        internal static object SendMessage(Object target, string name, params object[] args)
        {
            MethodInfo method = FindMessage(target.GetType(), name);
            if (method == null) return null;
            object[] parameters = method.GetParameters().Length == 0 ? null : args;
            try
            {
                return method.Invoke(target, parameters);
            }
            catch (TargetInvocationException e)
            {
                ReportException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void ReportException(Exception e)
        {
            string text = e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace;
            errors.Add(text);
            log(text);
        }

        // ------------------------------------------------------------------ coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine, IEnumerator enumerator)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.owner == owner && (co == routine || (enumerator != null && co.root == enumerator))) Finish(co);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (ReferenceEquals(co.owner, owner)) Finish(co);
            }
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        private static void Advance(Coroutine co)
        {
            co.waitKind = WaitKind.None;
            co.waitingFor = null;
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    Finish(co);
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    ReportException(e);
                    Finish(co);
                    return;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                switch (yielded)
                {
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other.done) continue;
                        co.waitKind = WaitKind.Coroutine;
                        co.waitingFor = other;
                        return;
                    case AsyncOperation operation:
                        if (operation.isDone) continue;
                        co.waitKind = WaitKind.Operation;
                        co.waitingFor = operation;
                        return;
                    case WaitForSeconds seconds:
                        co.waitKind = WaitKind.Seconds;
                        co.resumeTime = Time.time + seconds.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.waitKind = WaitKind.EndOfFrame;
                        return;
                    case WaitForFixedUpdate _:
                        co.waitKind = WaitKind.FixedUpdate;
                        return;
                    default:
                        co.waitKind = WaitKind.NextFrame;
                        co.resumeFrame = Time.frameCount + 1;
                        return;
                }
            }
        }

        private static void ResumeCoroutines(WaitKind phase)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                bool ready;
                switch (co.waitKind)
                {
                    case WaitKind.NextFrame: ready = phase == WaitKind.NextFrame && Time.frameCount >= co.resumeFrame; break;
                    case WaitKind.Seconds: ready = phase == WaitKind.NextFrame && Time.time >= co.resumeTime; break;
                    case WaitKind.Coroutine: ready = phase == WaitKind.NextFrame && ((Coroutine)co.waitingFor).done; break;
                    case WaitKind.Operation: ready = phase == WaitKind.NextFrame && ((AsyncOperation)co.waitingFor).isDone; break;
                    default: ready = co.waitKind == phase; break;
                }
                if (ready) Advance(co);
            }
        }

        // ------------------------------------------------------------------ scenes

        internal static void RequestScene(string name, AsyncOperation operation)
        {
            if (!sceneBuilders.ContainsKey(name))
            {
                log("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingScene = name;
            pendingOperation = operation;
        }

        internal static event Action<string> SceneLoaded = _ => { };

        internal static void LoadSceneNow(string name)
        {
            SceneData old = activeScene;
            foreach (GameObject root in old.roots.ToList()) DestroyNow(root);
            var scene = new SceneData(name);
            activeScene = scene;
            SceneLoaded(name);
            suspendDepth++;
            try
            {
                sceneBuilders[name]();
            }
            catch (Exception e)
            {
                ReportException(e);
            }
            finally
            {
                suspendDepth--;
            }
            foreach (GameObject root in scene.roots.ToList()) Reconcile(root);
            Time.timeSinceLevelLoad = 0;
            SceneManager.RaiseActiveSceneChanged(new Scene(old), new Scene(scene));
        }

        // ------------------------------------------------------------------ the frame

        internal static void Step()
        {
            if (pendingScene != null)
            {
                AsyncOperation operation = pendingOperation;
                // An asynchronous load finishes within a single frame once activation is allowed;
                // while held back, its progress sits at 0.9 as in Unity.
                if (operation == null || operation.allowSceneActivation)
                {
                    string name = pendingScene;
                    pendingScene = null;
                    pendingOperation = null;
                    LoadSceneNow(name);
                    operation?.Complete();
                }
                else
                {
                    operation.progressValue = 0.9f;
                }
            }

            Time.BeginFrame(FrameTime);
            RunStarts();

            fixedAccumulator += Time.deltaTime;
            // There is no cap on catch-up steps like Unity's maximumDeltaTime; with the fixed 1/60
            // s frame and the default 0.02 s step this runs zero or one FixedUpdate per frame
            // (0.0167 gives none, then 0.0333 gives one and leaves 0.0133).
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                inFixedUpdate = true;
                try
                {
                    Broadcast("FixedUpdate");
                    PhysicsWorld.Step();
                    ResumeCoroutines(WaitKind.FixedUpdate);
                }
                finally
                {
                    inFixedUpdate = false;
                }
            }

            PhysicsWorld.MouseStep();
            Broadcast("Update");
            ResumeCoroutines(WaitKind.NextFrame);
            foreach (Animator animator in Live<Animator>().ToList()) animator.Advance(Time.deltaTime);
            foreach (AI.NavMeshAgent agent in Live<AI.NavMeshAgent>().ToList()) agent.Move(Time.deltaTime);
            Broadcast("LateUpdate");
            AudioSettings.Step(Time.unscaledDeltaTime);
            ResumeCoroutines(WaitKind.EndOfFrame);
            ProcessDestroyQueue();
            Input.EndFrame();
            if (quitRequested && !hasQuit) PerformQuit();
        }

        internal static void RunStarts()
        {
            while (true)
            {
                var ready = startQueue.Where(mb => mb.isDestroyed || mb.enabledCalled).ToList();
                if (ready.Count == 0) return;
                foreach (MonoBehaviour mb in ready)
                {
                    startQueue.Remove(mb);
                    if (mb.isDestroyed || mb.started) continue;
                    mb.started = true;
                    SendMessage(mb, "Start");
                }
            }
        }

        internal static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.enabledCalled && mb.started && !mb.isDestroyed && HasMessage(mb, message)) SendMessage(mb, message, args);
            }
        }

        internal static void ProcessDestroyQueue()
        {
            var due = destroyQueue.Where(d => d.time <= Time.time).ToList();
            foreach (var entry in due)
            {
                destroyQueue.Remove(entry);
                DestroyNow(entry.obj);
            }
        }

        internal static void PerformQuit()
        {
            hasQuit = true;
            foreach (GameObject root in AllRoots()) SendMessageToAll(root, "OnApplicationQuit");
            foreach (GameObject root in AllRoots()) DestroyNow(root);
        }

        /// <summary>To the awoken scripts of this one object, as physics and mouse messages go.</summary>
        internal static void SendMessageToObject(GameObject go, string message, params object[] args)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToList())
            {
                if (c is MonoBehaviour && c.awoken && !c.isDestroyed) SendMessage(c, message, args);
            }
        }

        internal static void SendMessageToAll(GameObject root, string message, params object[] args)
        {
            if (!root.activeInHierarchy) return;
            foreach (GameObject go in GameObject.Descendants(root, false).ToList())
            {
                foreach (Component c in go.components.ToList())
                {
                    if (c is MonoBehaviour && c.awoken && !c.isDestroyed) SendMessage(c, message, args);
                }
            }
        }
    }

    internal enum WaitKind { None, NextFrame, Seconds, Coroutine, Operation, EndOfFrame, FixedUpdate }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal WaitKind waitKind;
        internal object waitingFor;
        internal float resumeTime;
        internal int resumeFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            this.owner = owner;
            this.root = root;
            stack.Push(root);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal float progressValue;
        internal bool doneValue;
        public bool allowSceneActivation { get; set; } = true;
        public bool isDone => doneValue;
        public float progress => progressValue;

        internal void Complete()
        {
            progressValue = 1f;
            doneValue = true;
        }
    }

    public static class Time
    {
        private static float deltaTimeValue;
        public static int frameCount { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Simulated time, not the wall clock: it advances only by the fixed frame step, so
        /// WaitForSecondsRealtime also counts stepped frames, unlike Unity, where both follow real
        /// time.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad { get; internal set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime => Runtime.inFixedUpdate ? fixedDeltaTime : deltaTimeValue;

        internal static void Reset()
        {
            frameCount = 0;
            time = unscaledTime = timeSinceLevelLoad = 0;
            deltaTimeValue = unscaledDeltaTime = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTimeValue = dt * timeScale;
            unscaledTime += dt;
            time += deltaTimeValue;
            timeSinceLevelLoad += deltaTimeValue;
        }
    }
}
