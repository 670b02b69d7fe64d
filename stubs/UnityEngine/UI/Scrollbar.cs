// Stand-in for the Unity engine: UnityEngine.UI.Scrollbar. Its value stays within 0..1 and each
// change raises onValueChanged (a ScrollRect listens to move its content).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_Value;
        [SerializeField] private float m_Size = 0.2f;
        [SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();

        public float value
        {
            // Unity rounds this to the nearest step when numberOfSteps is above 1. This stub has
            // no steps and returns the stored value.
            get { return m_Value; }
            set { Set(value, true); }
        }

        public float size
        {
            get { return m_Size; }
            set { m_Size = Mathf.Clamp01(value); }
        }

        public ScrollEvent onValueChanged
        {
            get { return m_OnValueChanged ?? (m_OnValueChanged = new ScrollEvent()); }
            set { m_OnValueChanged = value; }
        }

        public void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        private void Set(float input, bool sendCallback)
        {
            float old = m_Value;
            m_Value = Mathf.Clamp01(input);
            if (old == m_Value)
            {
                return;
            }
            if (sendCallback)
            {
                onValueChanged.Invoke(m_Value);
            }
        }
    }
}
