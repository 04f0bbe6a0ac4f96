// Stand-in for the Unity engine's MonoBehaviour and coroutines: StartCoroutine runs a routine to
// its first yield at once; the scheduler (Coroutines) resumes it on what it yielded (null, a
// WaitForSeconds, WaitForFixedUpdate, another coroutine or IEnumerator, an AsyncOperation).
// The script messages themselves (Awake, Update...) are found and called by Runtime.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Start has run (or is running); Update and the rest wait for it.
        internal bool started;

        // This script's message methods, looked up once per class.
        internal MessageTable messages;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine, null);
        }

        // Stops only the run of this very enumerator object; a freshly made one stops nothing.
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Coroutines.Running())
            {
                if (c.owner == this && ReferenceEquals(c.routine, routine))
                {
                    Coroutines.Stop(c);
                }
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine is null)
            {
                Debug.LogError("StopCoroutine: routine is null");
                return;
            }
            Coroutines.Stop(routine);
        }

        // Stops only coroutines that were started by name.
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Coroutines.Running())
            {
                if (c.owner == this && c.methodName == methodName)
                {
                    Coroutines.Stop(c);
                }
            }
        }

        internal override void OnWake()
        {
            Runtime.Send(this, Message.Awake, null);
        }

        internal override void OnEnabled()
        {
            Runtime.Send(this, Message.OnEnable, null);
            if (!started)
            {
                Runtime.PendingStart.Add(this);
            }
        }

        internal override void OnDisabled()
        {
            Runtime.Send(this, Message.OnDisable, null);
        }

        internal override void OnDestroyed()
        {
            Runtime.Send(this, Message.OnDestroy, null);
        }

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            base.CopyFrom(source, cloner);
            Serialization.CopyFields(source, this, cloner);
        }
    }

    public class YieldInstruction
    {
    }

    // Waits in scaled time: a timeScale of 0 holds it.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Resumes after the next fixed step's physics.
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;

        // What the coroutine waits for before it is resumed.
        internal int resumeFrame;
        internal double resumeTime = double.MinValue;
        internal bool waitFixed;
        internal Coroutine waitingOn;
        internal AsyncOperation waitingOp;
        internal List<Coroutine> waiters;

        internal Coroutine()
        {
        }
    }

    // The coroutine scheduler: runs, resumes and stops coroutines.
    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        // Small tolerance so a wait of 1.5 s ends on frame 90 at 60 frames a second.
        private const double Epsilon = 1e-6;

        internal static Coroutine[] Running()
        {
            return running.ToArray();
        }

        internal static void Clear()
        {
            running.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (!owner.gameObject.activeInHierarchy || owner.gameObject.isAsset)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            running.Add(c);
            Run(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            c.done = true;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running)
            {
                if (c.owner == owner)
                {
                    c.done = true;
                }
            }
        }

        // Steps the routine until it yields something to wait for, or ends.
        private static void Run(Coroutine c)
        {
            while (!c.done)
            {
                bool more;
                try
                {
                    more = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Runtime.LogException(e, "coroutine of " + c.owner.GetType().Name, c.owner);
                    more = false;
                }
                if (c.done)
                {
                    // Stopped from inside its own step.
                    return;
                }
                if (!more)
                {
                    Finish(c);
                    return;
                }
                object yielded = c.routine.Current;
                c.resumeFrame = Time.frameCount + 1;
                c.resumeTime = double.MinValue;
                switch (yielded)
                {
                    case WaitForSeconds w:
                        c.resumeTime = Time.timeD + w.seconds;
                        return;
                    case WaitForFixedUpdate _:
                        c.waitFixed = true;
                        return;
                    case Coroutine child:
                        if (WaitFor(c, child))
                        {
                            return;
                        }
                        break;
                    case IEnumerator nested:
                        // A yielded IEnumerator runs as a coroutine of the same script, which this one waits for.
                        Coroutine started = Start(c.owner, nested, null);
                        if (started != null && WaitFor(c, started))
                        {
                            return;
                        }
                        break;
                    case AsyncOperation op:
                        if (!op.isDone)
                        {
                            c.waitingOp = op;
                            return;
                        }
                        break;
                    default:
                        // null and anything else: the next frame.
                        return;
                }
            }
        }

        private static bool WaitFor(Coroutine c, Coroutine child)
        {
            if (child.done)
            {
                return false;
            }
            c.waitingOn = child;
            if (child.waiters == null)
            {
                child.waiters = new List<Coroutine>();
            }
            child.waiters.Add(c);
            return true;
        }

        // A finished coroutine resumes those waiting for it at once.
        private static void Finish(Coroutine c)
        {
            c.done = true;
            if (c.waiters == null)
            {
                return;
            }
            foreach (Coroutine w in c.waiters)
            {
                if (!w.done && w.waitingOn == c)
                {
                    w.waitingOn = null;
                    Run(w);
                }
            }
        }

        // The frame's coroutine phase (after Update): resumes those whose wait is over.
        internal static void ResumeFrame()
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done || c.waitFixed || c.waitingOn != null)
                {
                    continue;
                }
                if (Time.frameCount < c.resumeFrame || Time.timeD < c.resumeTime - Epsilon)
                {
                    continue;
                }
                if (c.waitingOp != null)
                {
                    if (!c.waitingOp.isDone)
                    {
                        continue;
                    }
                    c.waitingOp = null;
                }
                Run(c);
            }
            running.RemoveAll(c => c.done);
        }

        // After each fixed step's physics: resumes those that yielded WaitForFixedUpdate.
        internal static void ResumeFixed()
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (!c.done && c.waitFixed)
                {
                    c.waitFixed = false;
                    Run(c);
                }
            }
        }
    }
}
