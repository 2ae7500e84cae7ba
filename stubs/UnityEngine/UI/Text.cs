// Stand-in for Unity UI: Text (its string, font size, colour, alignment, wrapping and an estimate of its preferred size).
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize = 14;
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public HorizontalWrapMode horizontalOverflow = HorizontalWrapMode.Wrap;
        public VerticalWrapMode verticalOverflow = VerticalWrapMode.Truncate;

        // No font is rendered: a wide (CJK) character is taken as fontSize wide, any other as half that,
        // and a line as fontSize high.
        private float charWidth(char c) { return c > 0x2E7F ? fontSize : fontSize * 0.5f; }

        public float preferredWidth
        {
            get
            {
                float best = 0;
                foreach (string line in m_Text.Split('\n'))
                {
                    float w = 0;
                    foreach (char c in line) w += charWidth(c);
                    if (w > best) best = w;
                }
                return best;
            }
        }

        /// <summary>Lines times font size; with wrapping on, lines wider than the rect are broken.</summary>
        public float preferredHeight
        {
            get
            {
                float width = horizontalOverflow == HorizontalWrapMode.Wrap && rectTransform != null ? rectTransform.rect.width : 0;
                int lines = 0;
                foreach (string line in m_Text.Split('\n'))
                {
                    lines++;
                    if (width <= 0) continue;
                    float w = 0;
                    foreach (char c in line)
                    {
                        w += charWidth(c);
                        if (w > width) { lines++; w = charWidth(c); }
                    }
                }
                return lines * fontSize;
            }
        }
    }
}
