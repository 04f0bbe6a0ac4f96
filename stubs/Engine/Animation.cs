// Stand-in for the Unity engine's animation: the legacy Animation component playing named clips
// whose events call methods on the object (as SendMessage does), and the Animator with its
// parameters and the states the host declares (EngineHost.AddState). Nothing is posed: only time
// runs, and events fire as it passes them.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;

        // Time adds up frame by frame in floats; an event this close ahead fires in this frame.
        internal const float Tolerance = 1e-4f;

        // Calls the event's function on every script of the object, with the parameter its
        // signature asks for (string, float, int or the event itself).
        internal static void Send(GameObject go, AnimationEvent e)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !mb.IsAlive)
                {
                    continue;
                }
                MethodInfo m = Runtime.FindMethod(mb.GetType(), e.functionName);
                if (m == null)
                {
                    continue;
                }
                received = true;
                object argument = null;
                ParameterInfo[] parameters = m.GetParameters();
                if (parameters.Length == 1)
                {
                    System.Type pt = parameters[0].ParameterType;
                    if (pt == typeof(string))
                    {
                        argument = e.stringParameter;
                    }
                    else if (pt == typeof(float))
                    {
                        argument = e.floatParameter;
                    }
                    else if (pt == typeof(int))
                    {
                        argument = e.intParameter;
                    }
                    else if (pt == typeof(AnimationEvent))
                    {
                        argument = e;
                    }
                }
                Runtime.Call(mb, m, argument);
            }
            if (!received)
            {
                Debug.LogError("AnimationEvent '" + e.functionName + "' on '" + go.name + "' has no receiver!");
            }
        }

        // Fires, in time order, the events in (after, upTo]; stops early when still() turns false
        // (an event's handler may stop or change the animation).
        internal static void FireBetween(List<AnimationEvent> events, float after, float upTo, GameObject go, System.Func<bool> still)
        {
            foreach (AnimationEvent e in events.ToArray())
            {
                if (e.time > after && e.time <= upTo)
                {
                    Send(go, e);
                    if (!still())
                    {
                        return;
                    }
                }
            }
        }
    }

    public sealed class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

        /// <summary>
        /// Settable here and 1 second unless set, while in Unity a clip's length is read-only and
        /// comes from its keys.
        /// </summary>
        public float length { get; set; } = 1f;

        public void AddEvent(AnimationEvent evt)
        {
            events.Add(evt);
            events.Sort((a, b) => a.time.CompareTo(b.time));
        }
    }

    // The legacy Animation component: plays one named clip at a time, in scaled time, once.
    public sealed class Animation : Behaviour
    {
        private readonly List<KeyValuePair<string, AnimationClip>> clips = new List<KeyValuePair<string, AnimationClip>>();
        private AnimationClip playing;
        private float time;
        private float firedUpTo;

        // The default clip. Played on enable when playAutomatically; Play() falls back to the first added clip.
        public AnimationClip clip;
        public bool playAutomatically = true;

        public bool isPlaying
        {
            get { return !(playing is null) && enabledState; }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            clips.RemoveAll(pair => pair.Key == newName);
            clips.Add(new KeyValuePair<string, AnimationClip>(newName, clip));
        }

        public AnimationClip GetClip(string name)
        {
            foreach (KeyValuePair<string, AnimationClip> pair in clips)
            {
                if (pair.Key == name)
                {
                    return pair.Value;
                }
            }
            return null;
        }

        public bool Play()
        {
            AnimationClip c = !(clip is null) ? clip : clips.Count > 0 ? clips[0].Value : null;
            return !(c is null) && Begin(c);
        }

        public bool Play(string animation)
        {
            AnimationClip c = GetClip(animation);
            if (c is null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            return Begin(c);
        }

        // A clip that is already playing goes on from where it is.
        private bool Begin(AnimationClip c)
        {
            if (!ReferenceEquals(playing, c))
            {
                playing = c;
                time = 0f;
                firedUpTo = -1f;
            }
            return true;
        }

        public void Stop()
        {
            playing = null;
            time = 0f;
        }

        internal override void Tick()
        {
            AnimationClip c = playing;
            if (c is null)
            {
                return;
            }
            time += Time.deltaTime;
            float from = firedUpTo;
            firedUpTo = time + AnimationEvent.Tolerance;
            AnimationEvent.FireBetween(c.events, from, firedUpTo, gameObject, () => ReferenceEquals(playing, c) && enabledState);
            if (ReferenceEquals(playing, c) && time >= c.length - AnimationEvent.Tolerance)
            {
                Stop();
            }
        }

        internal override void OnEnabled()
        {
            if (playAutomatically && !(clip is null))
            {
                Play();
            }
        }

        internal override void OnDisabled()
        {
            Stop();
        }

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            base.CopyFrom(source, cloner);
            Animation a = (Animation)source;
            clips.AddRange(a.clips);
            clip = a.clip;
            playAutomatically = a.playAutomatically;
        }
    }

    /// <summary>
    /// Holds only two of Unity's update modes; there is no value for updating on the physics step.
    /// </summary>
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        UnscaledTime = 2,
    }

    public struct AnimatorStateInfo
    {
        internal int fullHash;
        internal int shortHash;
        internal float normalized;

        // Time in the state over its length; goes past 1 as the state keeps running.
        public float normalizedTime
        {
            get { return normalized; }
        }

        // The state's own name or its full path ("Base Layer.name").
        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return fullHash != 0 && (h == fullHash || h == shortHash);
        }
    }

    public sealed class Animator : Behaviour
    {
        private sealed class State
        {
            internal string name;
            internal int shortHash;
            internal int fullHash;
            internal float length;
            internal List<AnimationEvent> events = new List<AnimationEvent>();
        }

        private readonly List<State> states = new List<State>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly HashSet<string> triggers = new HashSet<string>();

        // No state until Play: there are no transitions here to enter one by themselves.
        private State current;
        private float stateTime;
        private float firedUpTo;

        public float speed = 1f;
        public AnimatorUpdateMode updateMode = AnimatorUpdateMode.Normal;

        // FNV-1a: the same number for the same name in every run.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char ch in name)
                {
                    hash = (hash ^ ch) * 16777619;
                }
                return (int)hash;
            }
        }

        // Triggers stay set (no transitions consume them).
        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(name, out bool v) && v;
        }

        public void SetInteger(string name, int value)
        {
            ints[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out float v) ? v : 0f;
        }

        /// <summary>
        /// The layer index is ignored and every declared state counts, while Unity looks only in
        /// the given layer.
        /// </summary>
        public bool HasState(int layerIndex, int stateID)
        {
            return FindState(stateID) != null;
        }

        public void Play(string stateName)
        {
            Play(StringToHash(stateName), -1, float.NegativeInfinity);
        }

        public void Play(int stateNameHash)
        {
            Play(stateNameHash, -1, float.NegativeInfinity);
        }

        // Enters a declared state from its start, or at normalizedTime when one is given.
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            State state = FindState(stateNameHash);
            if (state == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found (" + name + ")");
                return;
            }
            current = state;
            stateTime = normalizedTime > 0f ? normalizedTime * state.length : 0f;
            firedUpTo = normalizedTime > 0f ? stateTime : -1f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // The layer index is ignored, and before any Play the info stays empty, so IsName is
            // false for every name, where Unity would report the layer's default state.
            AnimatorStateInfo info = new AnimatorStateInfo();
            if (current != null)
            {
                info.fullHash = current.fullHash;
                info.shortHash = current.shortHash;
                info.normalized = current.length > 0f ? stateTime / current.length : 1f;
            }
            return info;
        }

        private State FindState(int hash)
        {
            foreach (State s in states)
            {
                if (s.shortHash == hash || s.fullHash == hash)
                {
                    return s;
                }
            }
            return null;
        }

        internal void Declare(string stateName, float length)
        {
            State s = FindState(StringToHash(stateName));
            if (s == null)
            {
                s = new State { name = stateName, shortHash = StringToHash(stateName), fullHash = StringToHash("Base Layer." + stateName) };
                states.Add(s);
            }
            s.length = length;
        }

        internal void AddStateEvent(string stateName, AnimationEvent e)
        {
            State s = FindState(StringToHash(stateName));
            if (s == null)
            {
                Declare(stateName, 1f);
                s = FindState(StringToHash(stateName));
            }
            s.events.Add(e);
            s.events.Sort((a, b) => a.time.CompareTo(b.time));
        }

        internal override void Tick()
        {
            // Only the entered state's time runs; bools, ints, floats and triggers are just stored
            // and never move the animator to another state.
            State s = current;
            if (s == null)
            {
                return;
            }
            float dt = updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            stateTime += dt * speed;
            float from = firedUpTo;
            firedUpTo = stateTime + AnimationEvent.Tolerance;
            AnimationEvent.FireBetween(s.events, from, firedUpTo, gameObject, () => current == s && enabledState);
        }

        // The engine resets the animator when its object is switched off.
        internal override void OnDisabled()
        {
            // Parameters and set triggers are kept here, whereas Unity by default also resets them
            // to their defaults when the object is switched off.
            current = null;
            stateTime = 0f;
        }

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            base.CopyFrom(source, cloner);
            Animator a = (Animator)source;
            foreach (State s in a.states)
            {
                states.Add(new State { name = s.name, shortHash = s.shortHash, fullHash = s.fullHash, length = s.length, events = new List<AnimationEvent>(s.events) });
            }
            foreach (KeyValuePair<string, bool> p in a.bools)
            {
                bools[p.Key] = p.Value;
            }
            foreach (KeyValuePair<string, int> p in a.ints)
            {
                ints[p.Key] = p.Value;
            }
            foreach (KeyValuePair<string, float> p in a.floats)
            {
                floats[p.Key] = p.Value;
            }
            triggers.UnionWith(a.triggers);
            speed = a.speed;
            updateMode = a.updateMode;
        }
    }
}
