// Stands in for the Unity engine's UnityEngine.Transform: position, rotation and scale in a parent/child hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = TransformMath.Identity;
        internal Vector3 m_localScale = new Vector3(1f, 1f, 1f);

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_parent != null)
                {
                    t = t.m_parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Vector3 localPosition
        {
            get { return LocalPos; }
            set { LocalPos = value; }
        }

        // RectTransform keeps its anchoredPosition instead and works its local position out from the parent's rect.
        internal virtual Vector3 LocalPos
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = TransformMath.Normalize(value); }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 position
        {
            get { return m_parent == null ? LocalPos : m_parent.TransformPoint(LocalPos); }
            set { LocalPos = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : TransformMath.Multiply(m_parent.rotation, m_localRotation); }
            set
            {
                Quaternion q = TransformMath.Normalize(value);
                m_localRotation = m_parent == null ? q : TransformMath.Multiply(TransformMath.Inverse(m_parent.rotation), q);
            }
        }

        public Vector3 eulerAngles
        {
            get { return TransformMath.ToEuler(rotation); }
            set { rotation = TransformMath.FromEuler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return TransformMath.ToEuler(m_localRotation); }
            set { m_localRotation = TransformMath.FromEuler(value); }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : TransformMath.Scale(m_parent.lossyScale, m_localScale); }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_parent)
            {
                return;
            }
            for (Transform t = parent; t != null; t = t.m_parent)
            {
                if (t == this)
                {
                    Debug.LogError("Cannot make '" + name + "' a child of itself or of its own child");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = m_gameObject.activeInHierarchy;

            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
            }
            m_parent = parent;
            if (parent != null)
            {
                parent.m_children.Add(this);
            }

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent != null ? parent.lossyScale : new Vector3(1f, 1f, 1f);
                m_localScale = TransformMath.Divide(worldScale, parentScale);
            }
            Lifecycle.ParentChanged(this, wasActive);
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws the List's ArgumentOutOfRangeException here. Unity
            // throws a UnityException saying the Transform child is out of bounds.
            return m_children[index];
        }

        public int GetSiblingIndex()
        {
            // A root transform always gives 0 in this stub. In Unity it gives its place among the
            // scene's root objects.
            return m_parent != null ? m_parent.m_children.IndexOf(this) : 0;
        }

        public void SetSiblingIndex(int index)
        {
            // For a root transform this stub does nothing. Unity reorders the scene's root objects
            // instead.
            if (m_parent == null)
            {
                return;
            }
            List<Transform> siblings = m_parent.m_children;
            siblings.Remove(this);
            siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
        }

        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in current.m_children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = TransformMath.Add(LocalPos, TransformMath.Rotate(m_localRotation, TransformMath.Scale(m_localScale, point)));
            return m_parent == null ? p : m_parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = m_parent == null ? point : m_parent.InverseTransformPoint(point);
            Vector3 local = TransformMath.Rotate(TransformMath.Inverse(m_localRotation), TransformMath.Subtract(p, LocalPos));
            return TransformMath.Divide(local, m_localScale);
        }

        // Moves along the transform's own axes.
        public void Translate(Vector3 translation)
        {
            position = TransformMath.Add(position, TransformMath.Rotate(rotation, translation));
        }

        // Turns about the transform's own axes (Euler angles in degrees).
        public void Rotate(Vector3 eulerAngles)
        {
            m_localRotation = TransformMath.Normalize(TransformMath.Multiply(m_localRotation, TransformMath.FromEuler(eulerAngles)));
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        public IEnumerator GetEnumerator()
        {
            // Iterates over a copy of the child list, so children that are reparented or added
            // during the loop don't change what is visited. Unity's enumerator reads the live
            // children by index on each step.
            return m_children.ToArray().GetEnumerator();
        }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in m_children.ToArray())
            {
                foreach (Transform t in child.SelfAndDescendants())
                {
                    yield return t;
                }
            }
        }
    }
}
