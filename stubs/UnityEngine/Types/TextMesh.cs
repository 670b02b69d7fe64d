// Stands in for the Unity engine: UnityEngine.TextMesh, as a data holder (text, colour, layout settings).
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
        public Color color { get; set; } = Color.white;
        public Font font { get; set; }
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
    }
}
