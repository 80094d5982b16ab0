// Stand-in for the Unity engine's events (UnityEngine.Events). Persistent calls stand for the
// listeners set in the inspector: they name a target object and a method, and Instantiate remaps
// the target like any other reference.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
        public bool useArgument;
        public bool dynamic;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> persistentCalls = new List<PersistentCall>();

        /// <summary>An inspector-set listener: with dynamic true the event's own argument is passed.</summary>
        internal void AddPersistentCall(Object target, string methodName, object argument, bool useArgument, bool dynamic)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, useArgument = useArgument, dynamic = dynamic });
        }

        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (PersistentCall call in persistentCalls.ToList())
            {
                if (!call.target) continue;
                object[] args = call.dynamic ? eventArgs : call.useArgument ? new[] { call.argument } : new object[0];
                MethodInfo method = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .First(m => m.Name == call.methodName && m.GetParameters().Length == args.Length
                        && m.GetParameters().Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(ok => ok));
                Guard(() => method.Invoke(call.target, args));
            }
        }

        protected static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e)
            {
                Runtime.ReportException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Runtime.ReportException(e);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> listeners = new List<UnityAction>();

        /// <summary>
        /// Only AddListener is offered here, while Unity's UnityEvent also has RemoveListener and
        /// RemoveAllListeners.
        /// </summary>
        public void AddListener(UnityAction call) => (listeners ??= new List<UnityAction>()).Add(call);

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction listener in (listeners ?? new List<UnityAction>()).ToList()) Guard(() => listener());
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => (listeners ??= new List<UnityAction<T0>>()).Add(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> listener in (listeners ?? new List<UnityAction<T0>>()).ToList()) Guard(() => listener(arg0));
        }
    }
}
