// Stands in for the Unity engine: UnityEngine.Canvas, CanvasGroup and CanvasRenderer, as data holders
// (sorting, render mode, camera, scale; group alpha and interactivity). Nothing is drawn.
namespace UnityEngine
{
    /// <summary>
    /// ForceUpdateCanvases and CanvasRenderer.Clear do nothing here. Unity's versions rebuild
    /// pending canvas updates and clear the renderer's geometry.
    /// </summary>
    public class Canvas : Behaviour
    {
        private int m_sortingLayerID;

        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public float referencePixelsPerUnit { get; set; } = 100f;
        public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public bool pixelPerfect { get; set; }

        public string sortingLayerName
        {
            get { return Renderer.SortingLayerName(m_sortingLayerID); }
            set { m_sortingLayerID = Renderer.SortingLayerId(value); }
        }

        public int sortingLayerID
        {
            get { return m_sortingLayerID; }
            set { m_sortingLayerID = value; }
        }

        // The outermost canvas above this one (itself when there is none).
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                Transform t = transform.parent;
                while (t != null)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null)
                    {
                        root = c;
                    }
                    t = t.parent;
                }
                return root;
            }
        }

        public bool isRootCanvas { get { return rootCanvas == this; } }

        public static void ForceUpdateCanvases()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class CanvasRenderer : Component
    {
        private float m_alpha = 1f;
        private Color m_color = Color.white;

        public bool cull { get; set; }

        public void SetAlpha(float alpha) { m_alpha = alpha; }
        public float GetAlpha() { return m_alpha; }
        public void SetColor(Color color) { m_color = color; }
        public Color GetColor() { return m_color; }
        public void Clear() { }
    }
}
