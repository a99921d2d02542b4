// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with persistent (scene-wired) and runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>An event without arguments. Invoke calls the persistent listeners, then the runtime ones.</summary>
    [Serializable]
    public class UnityEvent
    {
        private List<UnityAction> persistentCalls = new List<UnityAction>();
        [NonSerialized] private List<UnityAction> runtimeCalls = new List<UnityAction>();

        public void AddListener(UnityAction call) { Runtime.Add(call); }
        public void RemoveListener(UnityAction call) { Runtime.RemoveAll(c => c.Equals(call)); }

        /// <summary>Host side: wires a listener the way a scene would persist it.</summary>
        public void AddPersistentListener(UnityAction call) { Persistent.Add(call); }
        public int GetPersistentEventCount() { return Persistent.Count; }

        public void Invoke()
        {
            foreach (var call in Persistent.ToArray()) call();
            foreach (var call in Runtime.ToArray()) call();
        }

        private List<UnityAction> Persistent => persistentCalls ??= new List<UnityAction>();
        private List<UnityAction> Runtime => runtimeCalls ??= new List<UnityAction>();
    }

    /// <summary>An event with one argument. Invoke calls the persistent listeners, then the runtime ones.</summary>
    [Serializable]
    public class UnityEvent<T0>
    {
        private List<UnityAction<T0>> persistentCalls = new List<UnityAction<T0>>();
        [NonSerialized] private List<UnityAction<T0>> runtimeCalls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { Runtime.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Runtime.RemoveAll(c => c.Equals(call)); }

        /// <summary>Host side: wires a listener the way a scene would persist it.</summary>
        public void AddPersistentListener(UnityAction<T0> call) { Persistent.Add(call); }
        /// <summary>Host side: a persistent listener that ignores the argument.</summary>
        public void AddPersistentListener(UnityAction call) { Persistent.Add(_ => call()); }
        public int GetPersistentEventCount() { return Persistent.Count; }

        public void Invoke(T0 arg0)
        {
            foreach (var call in Persistent.ToArray()) call(arg0);
            foreach (var call in Runtime.ToArray()) call(arg0);
        }

        private List<UnityAction<T0>> Persistent => persistentCalls ??= new List<UnityAction<T0>>();
        private List<UnityAction<T0>> Runtime => runtimeCalls ??= new List<UnityAction<T0>>();
    }
}
