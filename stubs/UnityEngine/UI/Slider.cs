// Stand-in for Unity UI: Slider (value kept within minValue..maxValue, onValueChanged when it changes) and Scrollbar.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; set(m_Value); } }
        public float value { get { return m_Value; } set { set(value); } }

        /// <summary>
        /// Unlike Unity's Slider, this stub has no wholeNumbers rounding; the value is only clamped
        /// to minValue..maxValue.
        /// </summary>
        private void set(float v)
        {
            v = Mathf.Clamp(v, m_MinValue, m_MaxValue);
            if (m_Value == v) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable { }
}
