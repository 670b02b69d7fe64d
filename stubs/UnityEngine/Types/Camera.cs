// Stands in for the Unity engine: UnityEngine.Camera. Keeps its settings and maps between screen, viewport
// and world points from its transform (orthographic by default, as the game's 2D cameras are). Draws nothing.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private float m_aspect = -1f;

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture { get; set; }

        // The first enabled camera on an active object tagged "MainCamera", else the first camera.
        public static Camera main
        {
            get
            {
                Camera[] cameras = allCameras;
                foreach (Camera camera in cameras)
                {
                    if (camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                // Unlike Unity, whose Camera.main gives null when no enabled camera on an active
                // object is tagged "MainCamera", this stub falls back to the first active, enabled
                // camera it finds.
                return cameras.Length > 0 ? cameras[0] : null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                return Array.FindAll(FindObjectsOfType<Camera>(), c => c.isActiveAndEnabled);
            }
        }

        /// <summary>
        /// Unity scales pixelWidth and pixelHeight by the camera's normalized viewport rect, but
        /// this stub has no such rect and gives the full target texture or screen size.
        /// </summary>
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public Rect pixelRect { get { return new Rect(0f, 0f, pixelWidth, pixelHeight); } }

        // Width over height of what it renders to, unless set.
        public float aspect
        {
            get
            {
                if (m_aspect > 0f)
                {
                    return m_aspect;
                }
                int h = pixelHeight;
                return h > 0 ? (float)pixelWidth / h : 1f;
            }
            set { m_aspect = value; }
        }

        public void ResetAspect()
        {
            m_aspect = -1f;
        }

        // Nothing is drawn headless.
        public void Render()
        {
        }

        // Half the height of the view at the given distance along the camera's forward axis.
        private float HalfHeight(float distance)
        {
            if (orthographic)
            {
                return orthographicSize;
            }
            return distance * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        // Viewport (0..1, 0..1, distance) to world.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeight(position.z);
            float halfWidth = halfHeight * aspect;
            Vector3 local = new Vector3((position.x * 2f - 1f) * halfWidth, (position.y * 2f - 1f) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeight(local.z);
            float halfWidth = halfHeight * aspect;
            float x = halfWidth != 0f ? local.x / halfWidth : 0f;
            float y = halfHeight != 0f ? local.y / halfHeight : 0f;
            return new Vector3((x + 1f) * 0.5f, (y + 1f) * 0.5f, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(pixelWidth > 0 ? position.x / pixelWidth : 0f, pixelHeight > 0 ? position.y / pixelHeight : 0f, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }
    }
}
