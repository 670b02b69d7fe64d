// Stands in for the Unity engine: UnityEngine.Sprite, as plain data (texture, rectangle, pivot, pixels per unit).
namespace UnityEngine
{
    public class Sprite : Object
    {
        private Texture2D m_texture;
        private Rect m_rect;
        private Vector2 m_pivot;
        private float m_pixelsPerUnit = 100f;

        public Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        // pivot is given as a fraction of the rectangle, as Unity takes it; Sprite.pivot answers in pixels.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite sprite = new Sprite();
            sprite.m_texture = texture;
            sprite.m_rect = rect;
            sprite.m_pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            sprite.m_pixelsPerUnit = pixelsPerUnit;
            return sprite;
        }

        public Texture2D texture { get { return m_texture; } }
        public Rect rect { get { return m_rect; } }
        public Rect textureRect { get { return m_rect; } }
        public Vector2 pivot { get { return m_pivot; } }
        public float pixelsPerUnit { get { return m_pixelsPerUnit; } }
        public Vector4 border { get { return Vector4.zero; } }

        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(m_rect.width / m_pixelsPerUnit, m_rect.height / m_pixelsPerUnit, 0f);
                Vector3 center = new Vector3((m_rect.width / 2f - m_pivot.x) / m_pixelsPerUnit, (m_rect.height / 2f - m_pivot.y) / m_pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
