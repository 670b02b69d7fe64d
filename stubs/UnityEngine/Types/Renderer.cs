// Stands in for the Unity engine: UnityEngine.Renderer and the renderers the game names (SpriteRenderer,
// MeshRenderer, with MeshFilter), as data holders: sorting, materials, colour, sprite, bounds. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private static readonly List<string> s_sortingLayers = new List<string> { "Default" };

        private bool m_enabled = true;
        private int m_sortingOrder;
        private int m_sortingLayerID;
        private Material m_sharedMaterial;
        // The renderer whose own copy m_sharedMaterial is (a clone of this renderer does not own it).
        private Renderer m_materialOwner;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public int sortingOrder
        {
            get { return m_sortingOrder; }
            set { m_sortingOrder = value; }
        }

        // Layer names get ids in the order they are first used; "Default" is 0.
        public string sortingLayerName
        {
            get { return m_sortingLayerID >= 0 && m_sortingLayerID < s_sortingLayers.Count ? s_sortingLayers[m_sortingLayerID] : s_sortingLayers[0]; }
            set { m_sortingLayerID = SortingLayerId(value); }
        }

        public int sortingLayerID
        {
            get { return m_sortingLayerID; }
            set { m_sortingLayerID = value; }
        }

        internal static int SortingLayerId(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return 0;
            }
            int index = s_sortingLayers.IndexOf(name);
            if (index < 0)
            {
                s_sortingLayers.Add(name);
                index = s_sortingLayers.Count - 1;
            }
            return index;
        }

        internal static string SortingLayerName(int id)
        {
            return id >= 0 && id < s_sortingLayers.Count ? s_sortingLayers[id] : s_sortingLayers[0];
        }

        public Material sharedMaterial
        {
            get { return m_sharedMaterial; }
            set
            {
                m_sharedMaterial = value;
                m_materialOwner = null;
            }
        }

        // As in Unity, reading material gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!ReferenceEquals(m_materialOwner, this))
                {
                    Material copy = m_sharedMaterial != null ? new Material(m_sharedMaterial) : new Material();
                    copy.name = (m_sharedMaterial != null ? m_sharedMaterial.name : string.Empty) + " (Instance)";
                    m_sharedMaterial = copy;
                    m_materialOwner = this;
                }
                return m_sharedMaterial;
            }
            set
            {
                m_sharedMaterial = value;
                m_materialOwner = this;
            }
        }

        public Material[] sharedMaterials
        {
            get { return m_sharedMaterial != null ? new[] { m_sharedMaterial } : new Material[0]; }
            set { sharedMaterial = value != null && value.Length > 0 ? value[0] : null; }
        }

        public Material[] materials
        {
            get { return new[] { material }; }
            set { material = value != null && value.Length > 0 ? value[0] : null; }
        }

        // Seen by a camera: here, whenever it is enabled on an active object.
        public bool isVisible
        {
            get { return m_enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        private Sprite m_sprite;
        private Color m_color = Color.white;

        public Sprite sprite
        {
            get { return m_sprite; }
            set { m_sprite = value; }
        }

        public Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        public bool flipX { get; set; }
        public bool flipY { get; set; }

        // The sprite's bounds placed by the transform (position and scale).
        public override Bounds bounds
        {
            get
            {
                if (m_sprite == null)
                {
                    return base.bounds;
                }
                Bounds local = m_sprite.bounds;
                Vector3 scale = transform.lossyScale;
                Vector3 size = Vector3.Scale(local.size, new Vector3(System.Math.Abs(scale.x), System.Math.Abs(scale.y), System.Math.Abs(scale.z)));
                return new Bounds(transform.TransformPoint(local.center), size);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }
}
