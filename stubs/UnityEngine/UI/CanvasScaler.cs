// Stand-in for the Unity engine: UnityEngine.UI.CanvasScaler and GraphicRaycaster. The scaler keeps its
// settings and works out the canvas scale factor from the screen size each frame; the raycaster is
// an on/off switch for the canvas's pointer hits (the stand-in does no raycasting).
namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UnityEngine.EventSystems.UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
            ConstantPhysicalSize
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
            Expand = 1,
            Shrink = 2
        }

        [SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] private float m_ReferencePixelsPerUnit = 100f;
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] private ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] private float m_MatchWidthOrHeight;

        public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; } }
        public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); } }
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
        public ScreenMatchMode screenMatchMode { get { return m_ScreenMatchMode; } set { m_ScreenMatchMode = value; } }
        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }

        protected virtual void Update()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isRootCanvas)
            {
                return;
            }
            canvas.referencePixelsPerUnit = m_ReferencePixelsPerUnit;
            canvas.scaleFactor = CurrentScaleFactor();
        }

        /// <summary>
        /// With ScaleWithScreenSize: the screen over the reference resolution, blended between width
        /// (match 0) and height (match 1) on a log scale, or the larger/smaller ratio for Shrink/Expand.
        /// </summary>
        private float CurrentScaleFactor()
        {
            if (m_UiScaleMode != ScaleMode.ScaleWithScreenSize || m_ReferenceResolution.x <= 0f || m_ReferenceResolution.y <= 0f)
            {
                return m_ScaleFactor;
            }
            float widthRatio = Screen.width / m_ReferenceResolution.x;
            float heightRatio = Screen.height / m_ReferenceResolution.y;
            switch (m_ScreenMatchMode)
            {
                case ScreenMatchMode.Expand:
                    return Mathf.Min(widthRatio, heightRatio);
                case ScreenMatchMode.Shrink:
                    return Mathf.Max(widthRatio, heightRatio);
                default:
                    if (widthRatio <= 0f || heightRatio <= 0f)
                    {
                        return m_ScaleFactor;
                    }
                    float logWidth = Mathf.Log(widthRatio, 2f);
                    float logHeight = Mathf.Log(heightRatio, 2f);
                    return Mathf.Pow(2f, Mathf.Lerp(logWidth, logHeight, m_MatchWidthOrHeight));
            }
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UnityEngine.EventSystems.UIBehaviour
    {
    }
}
