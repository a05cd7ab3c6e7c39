// Stand-in for UnityEngine.Events (UnityAction delegates, UnityEvent, UnityEvent<T0>): listener lists
// that Instantiate copies with their targets pointed at the clones, as Unity copies listeners wired
// in the inspector. Own code, no Unity source.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase : IRemapOnClone
    {
        [NonSerialized] internal List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        internal void Add(Delegate call)
        {
            if (call != null)
            {
                listeners.Add(call);
            }
        }

        internal void Remove(Delegate call)
        {
            listeners.RemoveAll(d => d.Equals(call));
        }

        /// <summary>The listeners to call now: later changes take effect on the next Invoke; listeners on destroyed objects are skipped.</summary>
        internal Delegate[] Callable()
        {
            return listeners.FindAll(d => !(d.Target is Object o) || !Object.IsNull(o)).ToArray();
        }

        /// <summary>
        /// Every listener is copied to the clone, including ones added with AddListener, and
        /// targets that are Unity objects get remapped to the clone's counterparts; Unity's
        /// Instantiate copies only the persistent listeners set in the inspector, not listeners
        /// added at runtime.
        /// </summary>
        object IRemapOnClone.CloneRemapped(Func<object, object> remap)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate listener in listeners)
            {
                foreach (Delegate call in listener.GetInvocationList())
                {
                    object target = call.Target;
                    object mapped = target is Object ? remap(target) : target;
                    copy.listeners.Add(ReferenceEquals(mapped, target) ? call : Delegate.CreateDelegate(call.GetType(), mapped, call.Method));
                }
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Remove(call);
        }

        public void Invoke()
        {
            foreach (Delegate call in Callable())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Callable())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
