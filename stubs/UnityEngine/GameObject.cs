// Stand-in for UnityEngine.GameObject, Component, Behaviour, MonoBehaviour and ScriptableObject:
// components, the active state, lookups in hierarchy order and by name, and the life-cycle bookkeeping. Own code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool keptOnLoad;
        [NonSerialized] internal bool assetRoot;
        [NonSerialized] internal Transform transformComponent;
        [NonSerialized] internal bool active = true;

        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transformComponent = new Transform();
            transformComponent.owner = this;
            components.Add(transformComponent);
            EngineLoop.Register(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transformComponent.parent == null || transformComponent.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>Live: in a scene (not a registered asset) and active in its hierarchy.</summary>
        internal bool IsLive
        {
            get { return !destroyed && activeInHierarchy && !transformComponent.root.gameObject.assetRoot; }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            active = value;
            EngineLoop.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform))
            {
                return transformComponent;
            }
            if (type == typeof(RectTransform))
            {
                return transformComponent.MakeRect();
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            EngineLoop.Refresh(this);
            return c;
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            if (c.WantsRectTransform)
            {
                transformComponent.MakeRect();
            }
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                EngineLoop.behaviours.Add(mb);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return components.Find(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            Collect(found, false, true);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            Collect(found, false, true);
            foreach (Transform child in transformComponent.children.ToArray())
            {
                child.gameObject.CollectInChildren(found, includeInactive);
            }
        }

        void Collect<T>(List<T> found, bool firstOnly, bool all)
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    found.Add(t);
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transformComponent; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        /// <summary>The first live, active object with this name, or null.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                // Names are matched whole here, so a name with a "/" finds only an object
                // literally called that. Unity instead reads such a name as a path down the
                // hierarchy.
                if (go.activeInHierarchy && go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.destroyed)
                    {
                        received |= Messages.Send(mb, methodName, value);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        internal virtual bool WantsRectTransform
        {
            get { return false; }
        }

        /// <summary>Called when the component is destroyed, so engine parts can drop it.</summary>
        internal virtual void OnRemoved()
        {
        }

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transformComponent; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return owner.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            owner.SendMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (this is MonoBehaviour mb && owner != null)
                {
                    EngineLoop.Sync(mb);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return isEnabled && owner != null && owner.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool enabledState;
        [NonSerialized] internal bool started;
        [NonSerialized] internal List<Coroutine> coroutines = new List<Coroutine>();

        public MonoBehaviour()
        {
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(this, routine);
            // When the object is not live, this stub logs the same error Unity does but still
            // returns a Coroutine, already marked done. Unity returns null instead, so code that
            // checks the result for null behaves differently here.
            if (!owner.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                c.done = true;
                return c;
            }
            coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
                coroutines.Remove(routine);
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines)
            {
                c.done = true;
            }
            coroutines.Clear();
        }
    }

    public class ScriptableObject : Object
    {
    }
}
