// Stand-in for the Unity engine's UnityEvent / UnityAction types.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();
        public void RemoveAllListeners() => listeners.Clear();
        public int GetListenerCount() => listeners.Count;
        /// <summary>
        /// Unlike Unity, where an exception thrown by a listener leaves Invoke and the later
        /// listeners are skipped, this stub logs each exception and still calls the remaining
        /// listeners.
        /// </summary>
        protected void Fire(params object[] args)
        {
            foreach (var l in listeners.ToArray())
            {
                try
                {
                    if (l is UnityAction a) a();
                    else l.DynamicInvoke(args);
                }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() => Fire();
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0)
        {
            foreach (var l in listeners.ToArray())
            {
                try { ((UnityAction<T0>)l)(arg0); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
