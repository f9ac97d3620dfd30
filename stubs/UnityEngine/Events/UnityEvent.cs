// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Listeners in the order added; a plain list so the engine's Instantiate can copy it.
        [SerializeField] List<Delegate> m_Calls = new List<Delegate>();

        protected void AddCall(Delegate call) => (m_Calls ??= new List<Delegate>()).Add(call);
        protected void RemoveCall(Delegate call) => m_Calls?.RemoveAll(c => Equals(c, call));
        public void RemoveAllListeners() => m_Calls?.Clear();

        // A snapshot, so listeners may add or remove listeners while the event runs; calls whose
        // target object was destroyed are skipped.
        protected IEnumerable<T> Calls<T>() where T : Delegate
        {
            if (m_Calls == null) yield break;
            foreach (Delegate c in m_Calls.ToArray())
                if (c != null && !(c.Target is Object o && o == null)) yield return (T)c;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() { foreach (UnityAction c in Calls<UnityAction>()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in Calls<UnityAction<T0>>()) c(arg0); }
    }
}
