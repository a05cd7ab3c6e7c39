// Stand-in for the Unity player loop: object registry, Awake/OnEnable/Start/Update/LateUpdate/OnGUI,
// OnDisable/OnDestroy, deferred Destroy, messages found by name, and Time. EngineLoop.Frame/Run/Reset
// are the host's hooks (Unity has no such names). Own code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<Action> resetters = new List<Action>();
        static readonly List<Action> nextFrame = new List<Action>();
        static float fixedAccumulator;

        /// <summary>Runs one frame of deltaTime seconds. // host hook</summary>
        public static void Frame(float deltaTime) // host hook
        {
            Time.Advance(deltaTime);
            FlushDestroy();
            foreach (Action action in nextFrame.ToArray())
            {
                nextFrame.Remove(action);
                action();
            }
            Input.BeginFrame();
            RunStarts();
            fixedAccumulator += deltaTime * Time.timeScale;
            float frameDelta = Time.deltaTime;
            // The catch-up loop runs as many fixed steps as the accumulated time holds, with no
            // cap. Unity limits a frame's fixed steps through Time.maximumDeltaTime. Here a
            // Frame(1f) runs about 50 FixedUpdate and physics steps at the 0.02 s default.
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.SetDelta(Time.fixedDeltaTime);
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                RunStarts();
            }
            Time.SetDelta(frameDelta);
            Broadcast("Update");
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.coroutines.Count > 0)
                {
                    foreach (Coroutine c in mb.coroutines.ToArray())
                    {
                        c.Step();
                    }
                    mb.coroutines.RemoveAll(c => c.done);
                }
            }
            Broadcast("LateUpdate");
            // OnGUI is sent once per frame, with no event. Unity calls it several times a frame,
            // once for each GUI event such as layout and repaint.
            Broadcast("OnGUI");
            FlushDestroy();
            SceneManagement.SceneManager.FlushLoad();
            Input.EndFrame();
        }

        /// <summary>Runs frames of 1/60 s until the given time has passed. // host hook</summary>
        public static void Run(float seconds) // host hook
        {
            const float step = 1f / 60f;
            for (float t = 0f; t < seconds - 1e-5f; t += step)
            {
                Frame(step);
            }
        }

        /// <summary>Destroys every object and clears the stand-in's state between runs. // host hook</summary>
        public static void Reset() // host hook
        {
            foreach (Transform root in roots.ToArray())
            {
                DestroyNow(root.gameObject);
            }
            objects.Clear();
            roots.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            nextFrame.Clear();
            fixedAccumulator = 0f;
            Time.Reset();
            Facebook.Unity.FB.Reset();
            IronSourceAgent.Reset();
            DeadMosquito.AndroidGoodies.AGPermissions.Reset();
            CrossPromo.CrossPromo.Reset();
            Analytics.Analytics.Reset();
            Purchasing.FakeBilling.Reset();
            foreach (Action reset in resetters)
            {
                reset();
            }
        }

        /// <summary>Runs an answer of an outside service at the start of the next frame.</summary>
        internal static void NextFrame(Action action)
        {
            nextFrame.Add(action);
        }

        /// <summary>Lets a part of the stand-in clear its own state on Reset.</summary>
        internal static void OnReset(Action reset)
        {
            resetters.Add(reset);
        }

        /// <summary>Sends OnApplicationPause to every live behaviour, as the device does. // host hook</summary>
        public static void Pause(bool paused) // host hook
        {
            Broadcast("OnApplicationPause", paused);
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            roots.Add(go.transform);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(o => !o.destroyed && !o.transform.root.gameObject.assetRoot).ToArray();
        }

        internal static void Broadcast(string message, object arg = null)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.enabledState && (mb.started || message.StartsWith("OnApplication")))
                {
                    Messages.Send(mb, message, arg);
                }
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started && !mb.destroyed && mb.enabledState)
                {
                    mb.started = true;
                    Messages.Send(mb, "Start", null);
                }
            }
        }

        /// <summary>Brings every behaviour under go in line with its active and enabled state.</summary>
        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Sync(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void Sync(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.owner == null)
            {
                return;
            }
            bool live = mb.owner.IsLive;
            if (live && !mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake", null);
                live = mb.owner.IsLive;
            }
            bool shouldBeEnabled = live && mb.enabled && !mb.destroyed;
            if (shouldBeEnabled && !mb.enabledState)
            {
                mb.enabledState = true;
                Messages.Send(mb, "OnEnable", null);
            }
            else if (!shouldBeEnabled && mb.enabledState)
            {
                mb.enabledState = false;
                Messages.Send(mb, "OnDisable", null);
                if (!live)
                {
                    mb.StopAllCoroutines();
                }
            }
            if (!live && mb.coroutines.Count > 0)
            {
                mb.StopAllCoroutines();
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void FlushDestroy()
        {
            while (true)
            {
                var due = pendingDestroy.Where(p => p.Value <= Time.time + 1e-6f).ToList();
                if (due.Count == 0)
                {
                    return;
                }
                pendingDestroy.RemoveAll(due.Contains);
                foreach (var p in due)
                {
                    DestroyNow(p.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is Transform))
                    {
                        DestroyNow(c);
                    }
                }
                Transform t = go.transform;
                (t.parentTransform != null ? t.parentTransform.children : roots).Remove(t);
                t.parentTransform = null;
                t.destroyed = true;
                go.destroyed = true;
                objects.Remove(go);
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
                return;
            }
            if (obj is MonoBehaviour mb)
            {
                if (mb.enabledState)
                {
                    mb.enabledState = false;
                    Messages.Send(mb, "OnDisable", null);
                }
                mb.StopAllCoroutines();
                if (mb.awoken)
                {
                    Messages.Send(mb, "OnDestroy", null);
                }
                behaviours.Remove(mb);
            }
            if (obj is Component comp)
            {
                comp.OnRemoved();
                comp.owner?.components.Remove(comp);
            }
            obj.destroyed = true;
        }
    }

    /// <summary>Finds Unity messages by name on a behaviour's class or its bases, private ones included.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
                if (found != null)
                {
                    break;
                }
            }
            cache[(type, name)] = found;
            return found;
        }

        internal static bool SendTo(Object target, string name)
        {
            MethodInfo method = Find(target.GetType(), name);
            if (method == null)
            {
                return false;
            }
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : new object[] { null });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        /// <summary>Calls the message if the behaviour has it; exceptions are logged, as Unity does.</summary>
        internal static bool Send(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo method = Find(mb.GetType(), name);
            if (method == null)
            {
                return false;
            }
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = parameters.Length == 0 ? null : new[] { arg };
            try
            {
                object result = method.Invoke(mb, args);
                if (result is System.Collections.IEnumerator routine && mb.owner.IsLive)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }
    }

    public static class Time
    {
        static float delta;
        static float scaledTime;
        static float realTime;

        public static float deltaTime
        {
            get { return delta; }
        }

        internal static float unscaledDeltaTime { get; private set; }

        internal static float time
        {
            get { return scaledTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return realTime; }
        }

        internal static float timeScale { get; set; } = 1f;

        internal static float fixedDeltaTime { get; set; } = 0.02f;

        internal static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            // deltaTime is the host's step times timeScale, with no upper bound, whereas Unity
            // clamps it to Time.maximumDeltaTime.
            delta = dt * timeScale;
            scaledTime += delta;
            // realtimeSinceStartup follows the host's frame steps, not the wall clock Unity
            // reports, so it stands still between Frame calls.
            realTime += dt;
            frameCount++;
        }

        internal static void SetDelta(float dt)
        {
            delta = dt;
        }

        internal static void Reset()
        {
            delta = 0f;
            scaledTime = 0f;
            realTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
