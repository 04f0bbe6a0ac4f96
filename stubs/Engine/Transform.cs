// Stand-in for the Unity engine's Transform and RectTransform: the local pose (position, rotation,
// scale) relative to the parent, the world pose worked out through the parent chain, the children
// in order, Find by name or path, Rotate and the point conversions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();

        private Vector3 localPos = Vector3.zero;
        private Quaternion localRot = Quaternion.identity;
        private Vector3 localScl = Vector3.one;

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRot.eulerAngles; }
            set { localRot = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parentRef is null ? localPos : parentRef.TransformPoint(localPos); }
            set { localPos = parentRef is null ? value : parentRef.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentRef is null ? localRot : parentRef.rotation * localRot; }
            set { localRot = parentRef is null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        // The scale in world space, ignoring the skew that rotated parents would add.
        public Vector3 lossyScale
        {
            get { return parentRef is null ? localScl : Vector3.Scale(parentRef.lossyScale, localScl); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Transform parent
        {
            get { return parentRef; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = localPos + localRot * Vector3.Scale(localScl, position);
            return parentRef is null ? p : parentRef.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = parentRef is null ? position : parentRef.InverseTransformPoint(position);
            p = Quaternion.Inverse(localRot) * (p - localPos);
            return new Vector3(Divide(p.x, localScl.x), Divide(p.y, localScl.y), Divide(p.z, localScl.z));
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        // worldPositionStays keeps the world pose (the local one is recomputed); false keeps the local pose.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentRef))
            {
                return;
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            Attach(parent);
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = parentRef is null ? Vector3.one : parentRef.lossyScale;
                localScl = new Vector3(Divide(worldScale.x, ps.x), Divide(worldScale.y, ps.y), Divide(worldScale.z, ps.z));
            }
            // Moving under an inactive parent (or out from under one) switches the subtree's messages.
            Runtime.Sync(owner);
        }

        // Links into the new parent's child list without touching the pose or sending messages.
        internal void Attach(Transform parent)
        {
            if (!(parentRef is null))
            {
                parentRef.children.Remove(this);
            }
            parentRef = parent;
            if (!(parent is null))
            {
                parent.children.Add(this);
            }
        }

        // Used when a plain Transform is swapped for a RectTransform: takes over its pose and links.
        internal void TakePlaceOf(Transform old)
        {
            localPos = old.localPos;
            localRot = old.localRot;
            localScl = old.localScl;
            parentRef = old.parentRef;
            if (!(parentRef is null))
            {
                parentRef.children[parentRef.children.IndexOf(old)] = this;
            }
            children.AddRange(old.children);
            foreach (Transform child in children)
            {
                child.parentRef = this;
            }
            old.children.Clear();
            old.parentRef = null;
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // A name, or a path of names separated by '/'; inactive children are found too.
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next is null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public Transform FindChild(string n)
        {
            return Find(n);
        }

        // Local-space rotation by Euler angles, as the engine's default Space.Self.
        public void Rotate(Vector3 eulers)
        {
            localRot = localRot * Quaternion.Euler(eulers);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        // Enumerates a snapshot of the children, so a loop body may reparent them.
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            Transform t = (Transform)source;
            localPos = t.localPos;
            localRot = t.localRot;
            localScl = t.localScl;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            base.CopyFrom(source, cloner);
            if (source is RectTransform rt)
            {
                sizeDelta = rt.sizeDelta;
            }
        }
    }
}
