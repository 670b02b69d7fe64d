// Stand-in for the Unity engine: UnityEngine.UI.Selectable, the base of Button, Toggle, Scrollbar
// and InputField. It keeps the pointer/selection state and calls DoStateTransition on each change,
// as Unity does; the sprite-swap transition really swaps Image.overrideSprite, while colour tints
// and animations (drawing only) are not modelled.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct SpriteState
    {
        [SerializeField] private Sprite m_HighlightedSprite;
        [SerializeField] private Sprite m_PressedSprite;
        [SerializeField] private Sprite m_SelectedSprite;
        [SerializeField] private Sprite m_DisabledSprite;

        public Sprite highlightedSprite { get { return m_HighlightedSprite; } set { m_HighlightedSprite = value; } }
        public Sprite pressedSprite { get { return m_PressedSprite; } set { m_PressedSprite = value; } }
        public Sprite selectedSprite { get { return m_SelectedSprite; } set { m_SelectedSprite = value; } }
        public Sprite disabledSprite { get { return m_DisabledSprite; } set { m_DisabledSprite = value; } }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Selected,
            Disabled
        }

        [SerializeField] private Transition m_Transition = Transition.ColorTint;
        [SerializeField] private SpriteState m_SpriteState;
        [SerializeField] private bool m_Interactable = true;

        // Found on the same object in Awake when not set (the usual Image of a button).
        private Graphic m_TargetGraphic;

        private bool m_isPointerInside;
        private bool m_isPointerDown;
        private bool m_hasSelection;

        public Transition transition
        {
            get { return m_Transition; }
            set { m_Transition = value; OnSetProperty(); }
        }

        public SpriteState spriteState
        {
            get { return m_SpriteState; }
            set { m_SpriteState = value; OnSetProperty(); }
        }

        public Graphic targetGraphic
        {
            get { return m_TargetGraphic; }
            set { m_TargetGraphic = value; OnSetProperty(); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value)
                {
                    return;
                }
                m_Interactable = value;
                if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
                OnSetProperty();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (m_TargetGraphic == null)
            {
                m_TargetGraphic = GetComponent<Graphic>();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
            {
                m_hasSelection = true;
            }
            m_isPointerDown = false;
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            m_isPointerInside = false;
            m_isPointerDown = false;
            m_hasSelection = false;
            DoStateTransition(currentSelectionState, true);
            base.OnDisable();
        }

        /// <summary>
        /// Interactable unless switched off here or by a non-interactable CanvasGroup above it.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return m_Interactable && GroupsAllowInteraction();
        }

        /// <summary>
        /// The parents are walked on every call. Unity caches this result and refreshes it, with a
        /// state transition, when a CanvasGroup changes; here a group change shows only at the next
        /// transition.
        /// </summary>
        private bool GroupsAllowInteraction()
        {
            Transform t = transform;
            while (t != null)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!group.interactable)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        return true;
                    }
                }
                t = t.parent;
            }
            return true;
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable())
                {
                    return SelectionState.Disabled;
                }
                if (m_isPointerDown)
                {
                    return SelectionState.Pressed;
                }
                if (m_hasSelection)
                {
                    return SelectionState.Selected;
                }
                if (m_isPointerInside)
                {
                    return SelectionState.Highlighted;
                }
                return SelectionState.Normal;
            }
        }

        private void OnSetProperty()
        {
            DoStateTransition(currentSelectionState, false);
        }

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            if (!gameObject.activeInHierarchy || m_Transition != Transition.SpriteSwap)
            {
                return;
            }

            Sprite sprite = null;
            switch (state)
            {
                case SelectionState.Highlighted:
                    sprite = m_SpriteState.highlightedSprite;
                    break;
                case SelectionState.Pressed:
                    sprite = m_SpriteState.pressedSprite;
                    break;
                case SelectionState.Selected:
                    sprite = m_SpriteState.selectedSprite;
                    break;
                case SelectionState.Disabled:
                    sprite = m_SpriteState.disabledSprite;
                    break;
            }
            Image targetImage = m_TargetGraphic as Image;
            if (targetImage != null)
            {
                targetImage.overrideSprite = sprite;
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (IsInteractable() && EventSystem.current != null)
            {
                // Unity also skips selecting when the navigation mode is None. This stub has no
                // navigation, so any interactable Selectable takes the selection on a left press.
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            }
            m_isPointerDown = true;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            m_isPointerDown = false;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            m_isPointerInside = true;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            m_isPointerInside = false;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            m_hasSelection = true;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            m_hasSelection = false;
            DoStateTransition(currentSelectionState, false);
        }
    }
}
