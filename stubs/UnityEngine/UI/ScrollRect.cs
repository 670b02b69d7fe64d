// Stand-in for the Unity engine: UnityEngine.UI.ScrollRect. Dragging or scrolling moves the content
// along the allowed axes, and a scrollbar's value moves it too (1 = top / right end). Positions are
// worked out in the view's local space, with the content a direct, unscaled child of the view.
// No inertia or elastic bounce.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private float m_ScrollSensitivity = 1f;
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private bool m_dragging;
        private Vector2 m_pointerStartLocal;
        private Vector3 m_contentStartPosition;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public bool vertical
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }

        public float scrollSensitivity
        {
            get { return m_ScrollSensitivity; }
            set { m_ScrollSensitivity = value; }
        }

        public Scrollbar horizontalScrollbar
        {
            get { return m_HorizontalScrollbar; }
            set { ReplaceScrollbar(ref m_HorizontalScrollbar, value, SetHorizontalNormalizedPosition); }
        }

        public Scrollbar verticalScrollbar
        {
            get { return m_VerticalScrollbar; }
            set { ReplaceScrollbar(ref m_VerticalScrollbar, value, SetVerticalNormalizedPosition); }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged ?? (m_OnValueChanged = new ScrollRectEvent()); }
            set { m_OnValueChanged = value; }
        }

        public RectTransform viewRect
        {
            // Unity returns the assigned viewport when there is one and uses this object's
            // RectTransform only as a fallback. This stub has no viewport setting and always uses
            // its own RectTransform.
            get { return transform as RectTransform; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetScrollbarListener(m_HorizontalScrollbar, true, SetHorizontalNormalizedPosition);
            SetScrollbarListener(m_VerticalScrollbar, true, SetVerticalNormalizedPosition);
        }

        protected override void OnDisable()
        {
            SetScrollbarListener(m_HorizontalScrollbar, false, SetHorizontalNormalizedPosition);
            SetScrollbarListener(m_VerticalScrollbar, false, SetVerticalNormalizedPosition);
            m_dragging = false;
            base.OnDisable();
        }

        private static void SetScrollbarListener(Scrollbar scrollbar, bool add, UnityAction<float> listener)
        {
            if (scrollbar == null)
            {
                return;
            }
            scrollbar.onValueChanged.RemoveListener(listener);
            if (add)
            {
                scrollbar.onValueChanged.AddListener(listener);
            }
        }

        // Moves the position listener from the old scrollbar to the new one (listening while enabled).
        private void ReplaceScrollbar(ref Scrollbar scrollbar, Scrollbar value, UnityAction<float> listener)
        {
            SetScrollbarListener(scrollbar, false, listener);
            scrollbar = value;
            SetScrollbarListener(scrollbar, IsActive(), listener);
        }

        private void SetHorizontalNormalizedPosition(float value)
        {
            SetNormalizedPosition(value, 0);
        }

        private void SetVerticalNormalizedPosition(float value)
        {
            SetNormalizedPosition(value, 1);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
            {
                return;
            }
            m_pointerStartLocal = Vector2.zero;
            // The camera argument is fixed to null here and in OnDrag, so points are mapped as for
            // a screen-space overlay canvas. Unity passes the event's press camera instead.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out m_pointerStartLocal);
            m_contentStartPosition = m_Content.localPosition;
            m_dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive())
            {
                return;
            }
            Vector2 localCursor;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out localCursor))
            {
                return;
            }
            Vector2 pointerDelta = localCursor - m_pointerStartLocal;
            Vector3 position = m_contentStartPosition;
            if (m_Horizontal)
            {
                position.x += pointerDelta.x;
            }
            if (m_Vertical)
            {
                position.y += pointerDelta.y;
            }
            MoveContent(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            m_dragging = false;
        }

        /// <summary>
        /// Scroll wheel: up moves the content down (shows what is above), sideways only when
        /// vertical scrolling is off.
        /// </summary>
        public virtual void OnScroll(PointerEventData eventData)
        {
            if (!IsActive() || m_Content == null)
            {
                return;
            }
            Vector2 delta = eventData.scrollDelta;
            delta.y *= -1;
            if (m_Vertical && !m_Horizontal)
            {
                if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                {
                    delta.y = delta.x;
                }
                delta.x = 0;
            }
            if (m_Horizontal && !m_Vertical)
            {
                if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
                {
                    delta.x = delta.y;
                }
                delta.y = 0;
            }
            Vector3 position = m_Content.localPosition;
            position.x += delta.x * m_ScrollSensitivity;
            position.y += delta.y * m_ScrollSensitivity;
            MoveContent(position);
        }

        /// <summary>
        /// On an axis (0 = x, 1 = y), in the view's local space: the lower edges of the content and
        /// of the view, and how much of the content the view hides (0 or less: it fits).
        /// </summary>
        private float GetHiddenSize(int axis, out float contentMin, out float viewMin)
        {
            Rect content = m_Content.rect;
            Rect view = viewRect != null ? viewRect.rect : new Rect(0, 0, 0, 0);
            contentMin = m_Content.localPosition[axis] + content.min[axis];
            viewMin = view.min[axis];
            return content.size[axis] - view.size[axis];
        }

        private float GetNormalizedPosition(int axis)
        {
            if (m_Content == null)
            {
                return 0f;
            }
            float contentMin, viewMin;
            float hidden = GetHiddenSize(axis, out contentMin, out viewMin);
            if (hidden <= 0f)
            {
                return viewMin > contentMin ? 1f : 0f;
            }
            return (viewMin - contentMin) / hidden;
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
            {
                return;
            }
            float contentMin, viewMin;
            float hidden = GetHiddenSize(axis, out contentMin, out viewMin);
            if (hidden <= 0f)
            {
                return;
            }
            float offset = (viewMin - value * hidden) - contentMin;
            if (Mathf.Abs(offset) < 0.01f)
            {
                return;
            }
            Vector3 position = m_Content.localPosition;
            position[axis] += offset;
            SetContentPosition(position);
        }

        /// <summary>
        /// Moves the content, kept within the view on each axis where it is larger than the view;
        /// on an axis where it fits in the view it does not move.
        /// </summary>
        private void MoveContent(Vector3 target)
        {
            Vector3 start = m_Content.localPosition;
            Vector3 position = start;
            for (int axis = 0; axis < 2; axis++)
            {
                float contentMin, viewMin;
                float hidden = GetHiddenSize(axis, out contentMin, out viewMin);
                if (hidden <= 0f)
                {
                    continue;
                }
                // contentMin moves one for one with the position, and must stay in viewMin - hidden .. viewMin.
                float newMin = Mathf.Clamp(contentMin + (target[axis] - start[axis]), viewMin - hidden, viewMin);
                position[axis] = start[axis] + (newMin - contentMin);
            }
            if (position == start)
            {
                return;
            }
            SetContentPosition(position);
        }

        // Puts the content there and tells the scrollbars and the listeners.
        private void SetContentPosition(Vector3 position)
        {
            // Here the scrollbars and onValueChanged are updated at once on every move. Unity
            // checks for a changed position in LateUpdate and updates and invokes them there, once
            // per frame.
            m_Content.localPosition = position;
            UpdateScrollbars();
            onValueChanged.Invoke(normalizedPosition);
        }

        /// <summary>
        /// Only the scrollbar values follow the content. Unity also sets each scrollbar's size from
        /// the share of the content that the view shows, which this stub leaves untouched.
        /// </summary>
        private void UpdateScrollbars()
        {
            if (m_HorizontalScrollbar != null)
            {
                m_HorizontalScrollbar.SetValueWithoutNotify(horizontalNormalizedPosition);
            }
            if (m_VerticalScrollbar != null)
            {
                m_VerticalScrollbar.SetValueWithoutNotify(verticalNormalizedPosition);
            }
        }
    }
}
