// Stands in for TextMesh Pro's TMPro.TMP_Text, the base of TextMeshPro (3D text) and TextMeshProUGUI
// (UI text): a Graphic that holds its text, font size and color (Graphic.color). No glyphs are drawn;
// the mesh bounds are estimated from the text: one local unit per font point, each character advances
// 0.55 em, each line is 1.2 em high, centred on the object's origin.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        private const float CHARACTER_ADVANCE_EM = 0.55f;
        private const float LINE_HEIGHT_EM = 1.2f;

        [SerializeField]
        protected string m_text = string.Empty;

        [SerializeField]
        protected float m_fontSize = 36f;

        private Bounds m_bounds;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        /// <summary>Bounds of the text mesh in local space, as of the last ForceMeshUpdate.</summary>
        public Bounds bounds
        {
            get { return m_bounds; }
        }

        public void SetText(string text)
        {
            this.text = text;
        }

        /// <summary>Rebuilds the (estimated) text mesh now, so bounds reflect the current text.</summary>
        public void ForceMeshUpdate()
        {
            string[] lines = (m_text ?? string.Empty).Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.TrimEnd('\r').Length);
            }
            float em = m_fontSize;
            float width = longest * CHARACTER_ADVANCE_EM * em;
            float height = m_text.Length == 0 ? 0f : lines.Length * LINE_HEIGHT_EM * em;
            m_bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0f));
        }
    }
}
