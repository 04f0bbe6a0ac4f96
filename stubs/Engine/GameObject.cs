// Stand-in for the Unity engine's GameObject/Component model: objects with a name, tag, layer,
// active flag and a list of components (the first always its Transform); Behaviour's enabled flag.
// The lifecycle messages these trigger (Awake, OnEnable, OnDisable...) are run by Runtime.cs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool activeSelfFlag = true;

        // Made inside EngineHost.Prefab: an asset that never gets messages and is not in a scene.
        internal readonly bool isAsset;

        // Set by DontDestroyOnLoad; read on the hierarchy's root when a scene is unloaded.
        internal bool dontDestroy;

        // Set while the object is being destroyed, so its own OnDisable cannot wake it again.
        internal bool dying;

        private string tagValue = "Untagged";

        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            isAsset = Runtime.AssetDepth > 0;
            transformComponent = new Transform();
            transformComponent.owner = this;
            components.Add(transformComponent);
            Runtime.Register(this);
            Runtime.Register(transformComponent);
        }

        // As in the engine, the listed components are added; typeof(RectTransform) makes it a UI object.
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return tagValue; }
            set { tagValue = value; }
        }

        public bool activeSelf
        {
            get { return activeSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transformComponent.parentRef;
                return activeSelfFlag && (parent is null || parent.owner.activeInHierarchy);
            }
        }

        public bool CompareTag(string tag)
        {
            return tagValue == tag;
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
            {
                return;
            }
            activeSelfFlag = value;
            Runtime.Sync(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component c = AddComponentQuietly(componentType);
            Runtime.SyncComponent(c);
            return c;
        }

        // Creates and attaches a component without running its messages (Instantiate copies the
        // fields first and wakes the copy afterwards).
        internal Component AddComponentQuietly(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return transformComponent;
            }
            if (componentType == typeof(RectTransform))
            {
                UseRectTransform();
                return transformComponent;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.owner = this;
            components.Add(c);
            if (c.NeedsRectTransform)
            {
                UseRectTransform();
            }
            if (c is MonoBehaviour)
            {
                Serialization.FillDefaults(c);
            }
            Runtime.Register(c);
            return c;
        }

        // UI components live on a RectTransform; the plain Transform is swapped for one in place.
        internal void UseRectTransform()
        {
            if (transformComponent is RectTransform)
            {
                return;
            }
            Transform old = transformComponent;
            RectTransform rt = new RectTransform();
            rt.owner = this;
            rt.TakePlaceOf(old);
            components[0] = rt;
            transformComponent = rt;
            old.destroyed = true;
            Runtime.Register(rt);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        // Self first, then the children depth first; inactive objects only when includeInactive.
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject go in Runtime.Subtree(this))
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                T found = go.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Runtime.Subtree(this))
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (c is T t)
                    {
                        found.Add(t);
                    }
                }
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        // Lifecycle state kept by Runtime: Awake has run; OnEnable is the current state.
        internal bool awoken;
        internal bool enabledState;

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

        public bool CompareTag(string tag)
        {
            return owner.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        // Whether the component counts as enabled for OnEnable/OnDisable (Behaviour has a flag).
        internal virtual bool EnabledFlag
        {
            get { return true; }
        }

        // UI components require a RectTransform on their object.
        internal virtual bool NeedsRectTransform
        {
            get { return false; }
        }

        // Hooks run by Runtime; MonoBehaviour turns them into the script's messages, engine
        // components use them for their own behaviour (an AudioSource's playOnAwake...).
        internal virtual void OnWake()
        {
        }

        internal virtual void OnEnabled()
        {
        }

        internal virtual void OnDisabled()
        {
        }

        internal virtual void OnDestroyed()
        {
        }

        // Advances time-driven engine state (animation, audio) once a frame while enabled.
        internal virtual void Tick()
        {
        }

        // Copies this component's saved state from the original during Instantiate.
        internal virtual void CopyFrom(Component source, Cloner cloner)
        {
        }
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                Runtime.SyncComponent(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledState; }
        }

        internal override bool EnabledFlag
        {
            get { return enabledValue; }
        }

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            enabledValue = ((Behaviour)source).enabledValue;
        }
    }
}
