// Stand-in for Unity UI: Dropdown (options, value within the options, onValueChanged, caption showing the chosen option).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        public Text captionText;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        /// <summary>
        /// A plain UnityEvent&lt;int&gt; here; Unity types this field as Dropdown.DropdownEvent, a
        /// subclass of it.
        /// </summary>
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        /// <summary>
        /// Read-only in this stub; Unity's options also has a setter that replaces the list and
        /// refreshes the caption.
        /// </summary>
        public List<OptionData> options { get { return m_Options; } }

        /// <summary>Kept within the options; a new value shows in the caption and raises onValueChanged.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text : "";
        }

        public void AddOptions(List<string> texts)
        {
            foreach (string t in texts) m_Options.Add(new OptionData(t));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }
    }
}
