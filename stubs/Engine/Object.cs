// Stand-in for the Unity engine's Object base class: names, the rule that a destroyed object
// compares equal to null, Destroy / DestroyImmediate / DontDestroyOnLoad, and Instantiate.
using System;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId;

        private string objectName = "";

        // Set when the object is destroyed; from then on == null is true, as in the engine.
        internal bool destroyed;

        // Objects made before the last EngineHost.Reset belong to an engine that is gone, so they
        // count as destroyed too (game singletons that still point at them see null).
        internal readonly int generation = Runtime.Generation;

        // A stable identity for the physics pair table.
        internal readonly int id = ++nextId;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal bool IsAlive
        {
            get { return !destroyed && generation == Runtime.Generation; }
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || !x.IsAlive;
            bool yNull = y is null || !y.IsAlive;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !(exists is null) && exists.IsAlive;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // Copy of a non-GameObject asset for Instantiate (materials, clips...); the engine copies
        // their data, a shallow copy does the same here.
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.name = name + "(Clone)";
            return copy;
        }

        public static void Destroy(Object obj)
        {
            Runtime.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Runtime.DestroyNow(obj);
        }

        // Marks a root object (and so its hierarchy) to survive scene loads.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (target is Component c)
            {
                go = c.gameObject;
            }
            if (go != null)
            {
                if (go.transform.parent != null)
                {
                    Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects: " + go.name);
                    return;
                }
                go.dontDestroy = true;
            }
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, true, position, rotation);
        }
    }
}
