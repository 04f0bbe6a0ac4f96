// Stand-in for the Unity engine's serialization as Instantiate uses it: a deep copy of a
// GameObject hierarchy with every component, where saved fields (public or [SerializeField];
// arrays, List<T>, [Serializable] classes and structs) are copied and references to objects
// inside the copied hierarchy are pointed at their copies. Non-saved private state starts fresh,
// as the engine constructs the copy. Also the defaults the engine gives saved fields (no null
// strings, arrays, lists or [Serializable] class instances).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class Cloner
    {
        // Original object -> its copy, for everything inside the copied hierarchy.
        private readonly Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        private readonly List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();

        internal Object Remap(Object original)
        {
            if (!(original is null) && map.TryGetValue(original, out Object copy))
            {
                return copy;
            }
            return original;
        }

        // A delegate bound to an object inside the copy is re-bound to that object's copy.
        internal Delegate Remap(Delegate d)
        {
            if (d == null)
            {
                return null;
            }
            Delegate result = null;
            foreach (Delegate single in d.GetInvocationList())
            {
                Delegate bound = single;
                if (single.Target is Object target && !single.Method.IsStatic)
                {
                    Object copy = Remap(target);
                    if (!ReferenceEquals(copy, target))
                    {
                        bound = Delegate.CreateDelegate(single.GetType(), copy, single.Method);
                    }
                }
                result = Delegate.Combine(result, bound);
            }
            return result;
        }

        internal static Object Instantiate(Object original, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (!(original is GameObject) && !(original is Component))
            {
                return original.CloneAsset();
            }
            GameObject source = original is GameObject g ? g : ((Component)original).gameObject;
            Cloner cloner = new Cloner();
            GameObject copy;
            Runtime.Suspend++;
            try
            {
                copy = cloner.CopyTree(source, null);
                foreach (KeyValuePair<Component, Component> pair in cloner.pairs)
                {
                    pair.Value.CopyFrom(pair.Key, cloner);
                }
                copy.name = source.name + "(Clone)";
                Transform t = copy.transform;
                Transform st = source.transform;
                if (setPose)
                {
                    t.position = position;
                    t.rotation = rotation;
                }
                else
                {
                    // A copy without a parent sits where the original is in the world.
                    t.localPosition = st.position;
                    t.localRotation = st.rotation;
                }
            }
            finally
            {
                Runtime.Suspend--;
            }
            // The copy wakes now if it is active (Awake runs inside Instantiate).
            Runtime.Sync(copy);
            return original is GameObject ? copy : cloner.Remap(original);
        }

        private GameObject CopyTree(GameObject source, Transform parent)
        {
            GameObject go = new GameObject(source.name);
            go.activeSelfFlag = source.activeSelfFlag;
            go.tag = source.tag;
            go.layer = source.layer;
            if (source.transform is RectTransform)
            {
                go.UseRectTransform();
            }
            map[source] = go;
            map[source.transform] = go.transform;
            pairs.Add(new KeyValuePair<Component, Component>(source.transform, go.transform));
            go.transform.Attach(parent);
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = go.AddComponentQuietly(c.GetType());
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, go.transform);
            }
            return go;
        }
    }

    // Which fields the engine saves, and copying or defaulting them.
    internal static class Serialization
    {
        // The engine stops at a nesting depth of 7 for [Serializable] classes.
        private const int MaxDepth = 7;

        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Assembly engineAssembly = typeof(Object).Assembly;

        // Saved fields of the type and its bases, down to (not into) the engine's own classes.
        internal static FieldInfo[] SavedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object) && t.Assembly != engineAssembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    bool saved = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (saved && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSavable(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        private static bool IsSavable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSavableElement(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSavableElement(t.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericType || t.IsPointer)
            {
                return false;
            }
            if (t.Assembly == engineAssembly)
            {
                // Vector3, Color, LayerMask, AnimationCurve, UnityEvent and the like.
                return true;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
        }

        private static bool IsSavableElement(Type t)
        {
            return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSavable(t);
        }

        internal static void CopyFields(object source, object target, Cloner cloner)
        {
            CopyFields(source, target, cloner, 0);
        }

        private static void CopyFields(object source, object target, Cloner cloner, int depth)
        {
            foreach (FieldInfo f in SavedFields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), cloner, depth));
            }
        }

        private static object CopyValue(object value, Cloner cloner, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Type t = value.GetType();
            if (value is Object o)
            {
                return cloner.Remap(o);
            }
            if (t.IsPrimitive || t.IsEnum || value is string)
            {
                return value;
            }
            if (value is Events.UnityEvent ev)
            {
                return ev.CopyFor(cloner);
            }
            // Arrays come before the engine's own values: an array of engine objects counts as the
            // engine's type, but its elements inside the copy must point at their copies.
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), cloner, depth), i);
                }
                return copy;
            }
            if (t.Assembly == engineAssembly)
            {
                // Engine values (vectors, colours, curves) are shared or copied as they are.
                return value;
            }
            if (value is IList list && t.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, cloner, depth));
                }
                return copy;
            }
            if (depth >= MaxDepth)
            {
                return null;
            }
            if (t.IsValueType)
            {
                // A boxed struct is already a copy; only its saved fields need remapping.
                CopyFields(value, value, cloner, depth + 1);
                return value;
            }
            object instance = Create(t);
            CopyFields(value, instance, cloner, depth + 1);
            return instance;
        }

        private static object Create(Type t)
        {
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        // A saved field is never null after the engine loads a script: strings are "", arrays and
        // lists empty, [Serializable] classes constructed. A new component gets the same.
        internal static void FillDefaults(object target)
        {
            FillDefaults(target, 0);
        }

        private static void FillDefaults(object target, int depth)
        {
            foreach (FieldInfo f in SavedFields(target.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(target) != null || t.IsValueType || typeof(Object).IsAssignableFrom(t))
                {
                    continue;
                }
                if (t == typeof(string))
                {
                    f.SetValue(target, "");
                }
                else if (t.IsArray)
                {
                    f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (t.Assembly == engineAssembly)
                {
                    // An engine class (UnityEvent) when it has a plain constructor.
                    ConstructorInfo ctor = t.GetConstructor(Type.EmptyTypes);
                    if (ctor != null)
                    {
                        f.SetValue(target, ctor.Invoke(null));
                    }
                }
                else if (depth < MaxDepth)
                {
                    object instance = Create(t);
                    if (!t.IsGenericType)
                    {
                        FillDefaults(instance, depth + 1);
                    }
                    f.SetValue(target, instance);
                }
            }
        }
    }
}
