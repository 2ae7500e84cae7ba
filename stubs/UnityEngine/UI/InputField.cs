// Stand-in for Unity UI: InputField (text, content type, onValueChanged, onEndEdit). Typing comes from the host
// through TypeText and EndEdit.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum ContentType { Standard, IntegerNumber, DecimalNumber }

        [SerializeField] private string m_Text = "";
        public ContentType contentType = ContentType.Standard;
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        private bool m_focused;

        /// <summary>Setting the text raises onValueChanged (when it changes) but never onEndEdit.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }

        public bool isFocused { get { return m_focused; } }

        /// <summary>Host: the user focuses the field and types s over its text; characters the content type does not
        /// accept are dropped, as the field drops keys typed into it.</summary>
        public void TypeText(string s)
        {
            m_focused = true;
            text = new string((s ?? "").Where((c, i) => accepts(c, i, s)).ToArray());
        }

        /// <summary>Host: the user leaves the field (enter or a click elsewhere); raises onEndEdit with the text.</summary>
        public void EndEdit()
        {
            m_focused = false;
            onEndEdit.Invoke(m_Text);
        }

        private bool accepts(char c, int i, string s)
        {
            switch (contentType)
            {
                case ContentType.IntegerNumber: return char.IsDigit(c) || (c == '-' && i == 0);
                case ContentType.DecimalNumber: return char.IsDigit(c) || (c == '-' && i == 0) || (c == '.' && s.IndexOf('.') == i);
                default: return true;
            }
        }
    }
}
