// Stand-in for the Unity engine's player loop: the registry of live objects, the script messages
// (found by name on each MonoBehaviour's class and its bases, whatever their access), the wake /
// enable / disable rules that follow activation, end-of-frame destruction, and the frame itself.
// The host drives it through StandIn.EngineHost.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // The messages the engine sends by name.
    internal enum Message
    {
        Awake,
        OnEnable,
        Start,
        FixedUpdate,
        Update,
        LateUpdate,
        OnDisable,
        OnDestroy,
        OnApplicationPause,
        OnApplicationFocus,
        OnApplicationQuit,
        OnTriggerEnter,
        OnCollisionEnter,
        OnPostRender,
    }

    // A script class's message methods, indexed by Message (null where the class has none).
    internal sealed class MessageTable
    {
        internal readonly MethodInfo[] methods;

        internal MessageTable(Type type)
        {
            string[] names = Enum.GetNames(typeof(Message));
            methods = new MethodInfo[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                methods[i] = Runtime.FindMethod(type, names[i]);
            }
        }
    }

    internal static class Runtime
    {
        // Bumped by EngineHost.Reset; objects of older generations count as destroyed.
        internal static int Generation = 1;

        // Above 0 inside EngineHost.Prefab: what is made there is an asset.
        internal static int AssetDepth;

        // Above 0 while messages are held (a scene build, an Instantiate copying fields).
        internal static int Suspend;

        // Live objects of the scene and of DontDestroyOnLoad, in creation order (assets are not here).
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();

        internal static readonly List<MonoBehaviour> PendingStart = new List<MonoBehaviour>();

        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<Type, MessageTable> tables = new Dictionary<Type, MessageTable>();
        private static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static void Register(GameObject go)
        {
            if (!go.isAsset)
            {
                Objects.Add(go);
            }
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Type type = mb.GetType();
                if (!tables.TryGetValue(type, out MessageTable table))
                {
                    table = new MessageTable(type);
                    tables[type] = table;
                }
                mb.messages = table;
            }
            if (!c.owner.isAsset)
            {
                Components.Add(c);
            }
        }

        // Drops everything: a fresh engine (EngineHost.Reset).
        internal static void Clear()
        {
            Generation++;
            AssetDepth = 0;
            Suspend = 0;
            Objects.Clear();
            Components.Clear();
            PendingStart.Clear();
            destroyQueue.Clear();
            Coroutines.Clear();
            Physics.Clear();
        }

        // ---- Messages ----

        // The most derived method of that name with at most one parameter, public or not.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            methodCache[(type, name)] = found;
            return found;
        }

        internal static bool Has(MonoBehaviour mb, Message message)
        {
            return mb.messages.methods[(int)message] != null;
        }

        internal static void Send(MonoBehaviour mb, Message message, object argument)
        {
            MethodInfo m = mb.messages.methods[(int)message];
            if (m != null)
            {
                Call(mb, m, argument);
            }
        }

        // Calls a script method; an exception is logged and the frame goes on, as in the engine.
        internal static object Call(MonoBehaviour target, MethodInfo m, object argument)
        {
            object[] args = null;
            ParameterInfo[] parameters = m.GetParameters();
            if (parameters.Length == 1)
            {
                Type pt = parameters[0].ParameterType;
                if (argument == null && pt.IsValueType)
                {
                    argument = Activator.CreateInstance(pt);
                }
                args = new object[] { argument };
            }
            try
            {
                object result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (m.Name == "Start" && result is System.Collections.IEnumerator routine)
                {
                    // An IEnumerator Start runs as a coroutine.
                    target.StartCoroutine(routine);
                }
                return result;
            }
            catch (Exception e)
            {
                LogException(e, target.GetType().Name + "." + m.Name, target);
                return null;
            }
        }

        // Prints the exception's type, message and top stack frame with the script and message;
        // when the top frame is inside the stand-in, also the first frame of the caller's code.
        internal static void LogException(Exception e, string where, Component target)
        {
            string[] frames = (e.StackTrace ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            string text = "Exception in " + where + (target is null ? "" : " on '" + target.owner.name + "'") + ": "
                + e.GetType().FullName + ": " + e.Message;
            if (frames.Length > 0)
            {
                text += "\n  " + frames[0];
                if (IsEngineFrame(frames[0]))
                {
                    string caller = Array.Find(frames, f => !IsEngineFrame(f));
                    if (caller != null)
                    {
                        text += "\n  " + caller;
                    }
                }
            }
            Debug.LogError(text);
        }

        private static bool IsEngineFrame(string frame)
        {
            return frame.StartsWith("at UnityEngine.") || frame.StartsWith("at StandIn.") || frame.StartsWith("at System.");
        }

        // Sends a message to the MonoBehaviours of one object that have woken (physics, post-render).
        internal static void SendToObject(GameObject go, Message message, object argument, bool enabledOnly)
        {
            if (!go.IsAlive || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.IsAlive && mb.awoken && (!enabledOnly || mb.enabledState))
                {
                    Send(mb, message, argument);
                }
            }
        }

        // Every enabled script on an active object (Update, the application events...).
        internal static void Broadcast(Message message, object argument, bool needsStart)
        {
            foreach (Component c in Components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.enabledState && mb.IsAlive && (!needsStart || mb.started) && Has(mb, message))
                {
                    Send(mb, message, argument);
                }
            }
        }

        // ---- Activation ----

        // The object and its descendants, parents before children.
        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            AddSubtree(root, list);
            return list;
        }

        private static void AddSubtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transformComponent.children)
            {
                AddSubtree(child.owner, list);
            }
        }

        // Brings the messages of a subtree in line with its state: Awake for components on
        // objects now active in the hierarchy, OnEnable / OnDisable as they become enabled or not.
        // Safe to call any number of times.
        internal static void Sync(GameObject root)
        {
            if (Suspend > 0 || root.isAsset || !root.IsAlive)
            {
                return;
            }
            foreach (GameObject go in Subtree(root))
            {
                foreach (Component c in go.components.ToArray())
                {
                    SyncComponent(c);
                }
            }
        }

        internal static void SyncComponent(Component c)
        {
            GameObject go = c.owner;
            if (Suspend > 0 || go.isAsset || !c.IsAlive || !go.IsAlive)
            {
                return;
            }
            bool active = go.activeInHierarchy && !go.dying;
            if (active && !c.awoken)
            {
                c.awoken = true;
                c.OnWake();
                if (!c.IsAlive || !go.IsAlive)
                {
                    return;
                }
                active = go.activeInHierarchy && !go.dying;
            }
            bool shouldBeEnabled = active && c.EnabledFlag;
            if (shouldBeEnabled && !c.enabledState)
            {
                c.enabledState = true;
                c.OnEnabled();
            }
            else if (!shouldBeEnabled && c.enabledState)
            {
                c.enabledState = false;
                if (!active && c is MonoBehaviour mb)
                {
                    // Deactivating the object stops its coroutines; disabling the script does not.
                    Coroutines.StopAll(mb);
                }
                c.OnDisabled();
            }
        }

        // Wakes every root of the scene and of DontDestroyOnLoad (after a scene build).
        internal static void WakeAll()
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.IsAlive && go.transformComponent.parentRef is null)
                {
                    Sync(go);
                }
            }
        }

        // ---- Destruction ----

        internal static void QueueDestroy(Object obj)
        {
            if (obj is null)
            {
                return;
            }
            destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || !obj.IsAlive)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    if (!go.dying)
                    {
                        DestroyGameObject(go);
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        // OnDisable on the whole subtree, then OnDestroy on what had woken; detached from the parent.
        private static void DestroyGameObject(GameObject root)
        {
            List<GameObject> subtree = Subtree(root);
            foreach (GameObject go in subtree)
            {
                go.dying = true;
            }
            foreach (GameObject go in subtree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    SyncComponent(c);
                }
            }
            foreach (GameObject go in subtree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c.awoken && c.IsAlive)
                    {
                        c.awoken = false;
                        c.OnDestroyed();
                    }
                }
            }
            root.transformComponent.Attach(null);
            foreach (GameObject go in subtree)
            {
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour mb)
                    {
                        Coroutines.StopAll(mb);
                    }
                }
                go.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.enabledState)
            {
                c.enabledState = false;
                c.OnDisabled();
            }
            if (c.awoken)
            {
                c.awoken = false;
                c.OnDestroyed();
            }
            c.owner.components.Remove(c);
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
            }
        }

        // Destroys what was queued this frame (a destroy queued by an OnDestroy is handled in the
        // same pass).
        private static void ProcessDestroyQueue()
        {
            for (int i = 0; i < destroyQueue.Count; i++)
            {
                DestroyNow(destroyQueue[i]);
            }
            destroyQueue.Clear();
        }

        // Destroys every scene object that is not under DontDestroyOnLoad (before a scene loads).
        internal static void UnloadScene()
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.IsAlive && go.transformComponent.parentRef is null && !go.dontDestroy)
                {
                    DestroyGameObject(go);
                }
            }
            Compact();
        }

        private static void Compact()
        {
            Objects.RemoveAll(go => !go.IsAlive);
            Components.RemoveAll(c => !c.IsAlive);
        }

        // ---- The frame ----

        // Start of new scripts, before any of their updates or input (a Start may enable more).
        internal static void RunPendingStarts()
        {
            for (int i = 0; i < PendingStart.Count; i++)
            {
                MonoBehaviour mb = PendingStart[i];
                if (mb.IsAlive && mb.enabledState && !mb.started)
                {
                    mb.started = true;
                    Send(mb, Message.Start, null);
                }
            }
            PendingStart.RemoveAll(mb => mb.started || !mb.IsAlive || !mb.enabledState);
        }

        internal static void RunFrame(float length)
        {
            Time.BeginFrame(length);
            Input.BeginFrame();
            RunPendingStarts();

            // Fixed steps as scaled time has accumulated.
            while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-6)
            {
                Time.fixedTimeD += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    Broadcast(Message.FixedUpdate, null, true);
                    Physics.Step(Time.fixedDeltaTime);
                    Coroutines.ResumeFixed();
                }
                finally
                {
                    Time.inFixedStep = false;
                }
            }

            Broadcast(Message.Update, null, true);
            Coroutines.ResumeFrame();

            // Animation, Animator and audio time.
            foreach (Component c in Components.ToArray())
            {
                if (c.enabledState && c.IsAlive)
                {
                    c.Tick();
                }
            }

            Broadcast(Message.LateUpdate, null, true);

            foreach (Component c in Components.ToArray())
            {
                if (c is Camera camera && camera.enabledState && camera.IsAlive)
                {
                    SendToObject(camera.gameObject, Message.OnPostRender, null, true);
                }
            }

            ProcessDestroyQueue();
            SceneManager.EndOfFrame();
            Compact();
            Input.EndFrame();
        }
    }
}
