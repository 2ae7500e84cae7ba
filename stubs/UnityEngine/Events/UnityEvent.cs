// Stand-in for Unity UI events: UnityAction delegates and UnityEvent with persistent (inspector) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Persistent listeners (a target and a method name, set in a scene or prefab; Instantiate copies them and
    /// re-points targets inside the copy) run first, then listeners added at run time, which a copy does not carry.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable]
        class PersistentCall { public Object target; public string methodName; }

        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> m_calls;

        internal void addPersistentListener(Object target, string methodName)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        // A method taking the event's arguments, else one taking none; a destroyed target is skipped.
        protected void invokePersistent(params object[] args)
        {
            foreach (PersistentCall p in m_PersistentCalls.ToArray())
            {
                if (!p.target) continue;
                MethodInfo m = StandIn.findMethod(p.target.GetType(), p.methodName, args.Length);
                if (m == null && args.Length > 0) { m = StandIn.findMethod(p.target.GetType(), p.methodName, 0); args = new object[0]; }
                if (m == null) { Debug.LogError("UnityEvent: no method " + p.methodName + " on " + p.target.GetType().Name); continue; }
                try { m.Invoke(p.target, args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
            }
        }

        protected List<Delegate> calls { get { return m_calls ?? (m_calls = new List<Delegate>()); } }

        protected void add(Delegate d) { if (d != null) calls.Add(d); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { add(call); }
        public void Invoke()
        {
            invokePersistent();
            foreach (UnityAction a in calls.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { add(call); }
        public void Invoke(T0 arg0)
        {
            invokePersistent(arg0);
            foreach (UnityAction<T0> a in calls.ToArray()) a(arg0);
        }
    }
}
