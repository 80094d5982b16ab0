// Stand-in for the Unity engine's Animator (UnityEngine): a plain state machine. The host gives each
// Animator its states (name, length) and the parameter-driven transitions between them, as the
// animator controller asset would; nothing is animated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public class AnimatorState
    {
        public string name;
        public float length = 1f;
    }

    /// <summary>From a state (null: any state) to another when the parameter has the value, or at the end of the state without one.</summary>
    [Serializable]
    public class AnimatorTransition
    {
        public string from;
        public string to;
        public string parameter;
        public bool value = true;
        public bool isTrigger;
    }

    [Serializable]
    public class Animator : Behaviour
    {
        public List<AnimatorState> states = new List<AnimatorState>();
        public List<AnimatorTransition> transitions = new List<AnimatorTransition>();
        public bool applyRootMotion;
        public float speed = 1f;

        [NonSerialized] private string current;
        [NonSerialized] private float timeInState;
        [NonSerialized] private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] private readonly HashSet<string> triggers = new HashSet<string>();
        [NonSerialized] private static readonly Dictionary<int, string> hashes = new Dictionary<int, string>();

        public static int StringToHash(string name)
        {
            int hash = name.Aggregate(17, (h, c) => unchecked(h * 31 + c));
            hashes[hash] = name;
            return hash;
        }

        private static string Name(int id) => hashes.TryGetValue(id, out string n) ? n : id.ToString();

        private string Current => current ?? states.FirstOrDefault()?.name;

        private float Length => Math.Max(1e-4f, states.FirstOrDefault(s => s.name == Current)?.length ?? 1f);

        public void Play(string stateName) => Play(stateName, -1, 0f);

        /// <summary>
        /// The layer is ignored because there is one state machine; Unity plays the state on the
        /// given layer, with -1 meaning the first layer that has a state of that name.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            current = stateName;
            timeInState = normalizedTime * Length;
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
            // Transitions are taken right away, within SetBool and SetTrigger, while Unity only
            // evaluates them when the animator updates, so there the new state shows from the next
            // update.
            Evaluate();
        }

        /// <summary>
        /// An id that StringToHash has not returned here becomes its digits as the parameter name,
        /// unlike Unity, which accepts the hash of any parameter name.
        /// </summary>
        public void SetBool(int id, bool value) => SetBool(Name(id), value);
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            Evaluate();
        }

        public void ResetTrigger(string name) => triggers.Remove(name);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo(Current, timeInState / Length, Length);

        /// <summary>Advanced by the engine once a frame, after Update.</summary>
        internal void Advance(float deltaTime)
        {
            timeInState += deltaTime * speed;
            Evaluate();
        }

        private void Evaluate()
        {
            for (int guard = 0; guard < 8; guard++)
            {
                string state = Current;
                AnimatorTransition next = transitions.FirstOrDefault(t => (t.from == null || t.from == state) && t.to != state && Ready(t));
                if (next == null) return;
                if (next.isTrigger) triggers.Remove(next.parameter);
                current = next.to;
                timeInState = 0f;
            }
        }

        private bool Ready(AnimatorTransition t)
        {
            if (string.IsNullOrEmpty(t.parameter)) return timeInState >= Length;
            if (t.isTrigger) return triggers.Contains(t.parameter);
            return GetBool(t.parameter) == t.value;
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string stateName;

        internal AnimatorStateInfo(string stateName, float normalizedTime, float length)
        {
            this.stateName = stateName;
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        public float normalizedTime { get; }
        public float length { get; }
        public bool IsName(string name) => stateName == name || (stateName != null && name.EndsWith("." + stateName));
    }
}
