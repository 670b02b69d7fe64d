// Stands in for the Unity engine's UnityEngine.RectTransform: a Transform with a rectangle laid out against
// its parent's rectangle (anchors, pivot, sizeDelta, anchoredPosition).
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        internal Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 m_sizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_anchoredPosition;

        internal RectTransform()
        {
        }

        public Vector2 anchorMin
        {
            get { return m_anchorMin; }
            set { m_anchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_anchorMax; }
            set { m_anchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return m_pivot; }
            set { m_pivot = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_sizeDelta; }
            set { m_sizeDelta = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return m_anchoredPosition; }
            set { m_anchoredPosition = value; }
        }

        internal override Vector3 LocalPos
        {
            get
            {
                Vector2 reference = AnchorReference();
                return new Vector3(reference.x + m_anchoredPosition.x, reference.y + m_anchoredPosition.y, m_localPosition.z);
            }
            set
            {
                Vector2 reference = AnchorReference();
                m_anchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
                m_localPosition = new Vector3(0f, 0f, value.z);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-m_pivot.x * size.x, -m_pivot.y * size.y, size.x, size.y);
            }
        }

        // Bottom left, top left, top right, bottom right, in world space.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // Unity checks the array first and logs an error, then returns, when it is null or has
            // fewer than four elements. This stub writes straight into the array, so a null or
            // short array throws here instead.
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        private Vector2 Size()
        {
            if (m_parent == null && m_gameObject != null && m_gameObject.GetComponent<Canvas>() != null)
            {
                return new Vector2(Screen.width, Screen.height);
            }
            Vector2 parentSize = ParentSize();
            return new Vector2(
                parentSize.x * (m_anchorMax.x - m_anchorMin.x) + m_sizeDelta.x,
                parentSize.y * (m_anchorMax.y - m_anchorMin.y) + m_sizeDelta.y);
        }

        private Vector2 ParentSize()
        {
            RectTransform parentRect = m_parent as RectTransform;
            return parentRect != null ? parentRect.Size() : new Vector2(0f, 0f);
        }

        // The point of the parent's rectangle that anchoredPosition is measured from.
        private Vector2 AnchorReference()
        {
            RectTransform parentRect = m_parent as RectTransform;
            if (parentRect == null)
            {
                return new Vector2(0f, 0f);
            }
            Rect r = parentRect.rect;
            float ax = m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x;
            float ay = m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y;
            return new Vector2(r.x + r.width * ax, r.y + r.height * ay);
        }
    }
}
