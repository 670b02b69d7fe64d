// Stand-in for the Unity engine: UnityEngine.UI.Text. It holds its string and font settings; with no
// font rendering, preferredWidth/preferredHeight are estimated from the character count and font size
// (each character half the font size wide, each line 1.15 font sizes high times lineSpacing).
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private const float k_CharWidthPerFontSize = 0.5f;
        private const float k_LineHeightPerFontSize = 1.15f;

        private static readonly Regex s_RichTextTag = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private bool m_BestFit;

        /// <summary>
        /// The shown string; null is kept as an empty string.
        /// </summary>
        public virtual string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (m_Text == newText)
                {
                    return;
                }
                m_Text = newText;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; SetAllDirty(); }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; SetVerticesDirty(); SetLayoutDirty(); }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; SetVerticesDirty(); }
        }

        public float lineSpacing
        {
            get { return m_LineSpacing; }
            set { m_LineSpacing = value; SetVerticesDirty(); SetLayoutDirty(); }
        }

        public bool supportRichText
        {
            get { return m_RichText; }
            set { m_RichText = value; SetVerticesDirty(); SetLayoutDirty(); }
        }

        public bool resizeTextForBestFit
        {
            get { return m_BestFit; }
            set { m_BestFit = value; SetVerticesDirty(); SetLayoutDirty(); }
        }

        public override Texture mainTexture
        {
            get { return s_WhiteTexture; }
        }

        /// <summary>
        /// Width of the longest line, unwrapped: characters (rich-text tags left out) times half the
        /// font size. "Hello" at size 20 is 50.
        /// </summary>
        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in VisibleLines())
                {
                    longest = Mathf.Max(longest, line.Length);
                }
                return longest * m_FontSize * k_CharWidthPerFontSize;
            }
        }

        /// <summary>
        /// Height of the lines (split at line breaks): lines times 1.15 font sizes times lineSpacing;
        /// 0 for an empty text.
        /// </summary>
        public virtual float preferredHeight
        {
            get
            {
                if (m_Text.Length == 0)
                {
                    return 0f;
                }
                return VisibleLines().Length * m_FontSize * k_LineHeightPerFontSize * m_LineSpacing;
            }
        }

        private string[] VisibleLines()
        {
            string visible = m_RichText ? s_RichTextTag.Replace(m_Text, string.Empty) : m_Text;
            return visible.Split('\n');
        }
    }
}
