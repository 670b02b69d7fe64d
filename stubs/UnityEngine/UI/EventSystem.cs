// Stand-in for the Unity engine: UnityEngine.EventSystems.EventSystem and the event data classes.
// The event system keeps the current selection; pointer events reach handlers through ExecuteEvents.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private GameObject m_currentSelected;
        private bool m_selectionGuard;

        /// <summary>
        /// The last enabled event system (null when none is enabled).
        /// </summary>
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject
        {
            get { return m_currentSelected; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            current = this;
        }

        protected override void OnDisable()
        {
            if (current == this)
            {
                // This clears current even while another event system is still enabled, whereas
                // Unity keeps a list of enabled event systems and falls back to another one from
                // that list.
                current = null;
            }
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        /// <summary>
        /// Sends deselect to the old selection and select to the new one (a repeated selection
        /// sends nothing).
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_selectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == m_currentSelected)
            {
                return;
            }

            m_selectionGuard = true;
            if (m_currentSelected != null)
            {
                ExecuteEvents.Execute(m_currentSelected, pointer, ExecuteEvents.deselectHandler);
            }
            m_currentSelected = selected;
            if (m_currentSelected != null)
            {
                ExecuteEvents.Execute(m_currentSelected, pointer, ExecuteEvents.selectHandler);
            }
            m_selectionGuard = false;
        }
    }

    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual bool used
        {
            get { return m_Used; }
        }

        public virtual void Use()
        {
            m_Used = true;
        }

        public virtual void Reset()
        {
            m_Used = false;
        }
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem m_eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_eventSystem = eventSystem;
        }

        /// <summary>
        /// Here this is stored on each event-data object and can be set, whereas in Unity it is
        /// read-only and comes from the event system's current input module.
        /// </summary>
        public BaseInputModule currentInputModule { get; set; }

        /// <summary>
        /// The event system's selection (null without an event system).
        /// </summary>
        public GameObject selectedObject
        {
            // Gives null without an event system, whereas Unity reads the event system directly
            // and throws in that case.
            get { return m_eventSystem == null ? null : m_eventSystem.currentSelectedGameObject; }
            set
            {
                if (m_eventSystem != null)
                {
                    m_eventSystem.SetSelectedGameObject(value, this);
                }
            }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            eligibleForClick = false;
            pointerId = -1;
            position = Vector2.zero;
            delta = Vector2.zero;
            pressPosition = Vector2.zero;
            clickTime = 0f;
            clickCount = 0;
            scrollDelta = Vector2.zero;
            useDragThreshold = true;
            dragging = false;
            button = InputButton.Left;
        }

        public GameObject pointerEnter { get; set; }
        public GameObject lastPress { get; private set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public Vector2 scrollDelta { get; set; }
        public bool useDragThreshold { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }

        private GameObject m_pointerPress;

        /// <summary>
        /// Setting a new press object remembers the previous one in lastPress.
        /// </summary>
        public GameObject pointerPress
        {
            get { return m_pointerPress; }
            set
            {
                if (m_pointerPress == value)
                {
                    return;
                }
                lastPress = m_pointerPress;
                m_pointerPress = value;
            }
        }

        public bool IsPointerMoving()
        {
            return delta.sqrMagnitude > 0f;
        }

        public bool IsScrolling()
        {
            return scrollDelta.sqrMagnitude > 0f;
        }
    }
}
