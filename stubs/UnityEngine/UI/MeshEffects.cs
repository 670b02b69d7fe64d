// Stand-in for the Unity engine: UnityEngine.UI.BaseMeshEffect (the base of the game's gradient
// effects), Shadow and Outline. An effect rewrites a graphic's vertices when asked through
// ModifyMesh; since nothing is drawn headless, the stand-in never asks on its own.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UnityEngine.EventSystems.UIBehaviour
    {
        protected Graphic graphic
        {
            get { return GetComponent<Graphic>(); }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (graphic != null)
            {
                graphic.SetVerticesDirty();
            }
        }

        protected override void OnDisable()
        {
            if (graphic != null)
            {
                graphic.SetVerticesDirty();
            }
            base.OnDisable();
        }

        /// <summary>
        /// Runs the vertex-list overload on the mesh's vertices and writes the result back.
        /// </summary>
        public virtual void ModifyMesh(Mesh mesh)
        {
            using (VertexHelper vh = new VertexHelper(mesh))
            {
                ModifyMesh(vh);
                vh.FillMesh(mesh);
            }
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    /// <summary>
    /// Draws a copy of the graphic's triangles behind it, offset by effectDistance and tinted effectColor.
    /// </summary>
    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);
        [SerializeField] private bool m_UseGraphicAlpha = true;

        public Color effectColor
        {
            get { return m_EffectColor; }
            set { m_EffectColor = value; }
        }

        public Vector2 effectDistance
        {
            get { return m_EffectDistance; }
            set { m_EffectDistance = value; }
        }

        public bool useGraphicAlpha
        {
            get { return m_UseGraphicAlpha; }
            set { m_UseGraphicAlpha = value; }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }
            ApplyShadows(vh, new[] { m_EffectDistance });
        }

        /// <summary>
        /// Rebuilds the mesh as one offset copy per given offset, then the original on top.
        /// </summary>
        protected void ApplyShadows(VertexHelper vh, Vector2[] offsets)
        {
            List<UIVertex> original = new List<UIVertex>();
            vh.GetUIVertexStream(original);
            List<UIVertex> result = new List<UIVertex>();
            foreach (Vector2 offset in offsets)
            {
                foreach (UIVertex source in original)
                {
                    UIVertex vertex = source;
                    vertex.position = new Vector3(vertex.position.x + offset.x, vertex.position.y + offset.y, vertex.position.z);
                    Color32 shadowColor = m_EffectColor;
                    if (m_UseGraphicAlpha)
                    {
                        shadowColor.a = (byte)(shadowColor.a * source.color.a / 255);
                    }
                    vertex.color = shadowColor;
                    result.Add(vertex);
                }
            }
            result.AddRange(original);
            vh.Clear();
            vh.AddUIVertexTriangleStream(result);
        }
    }

    /// <summary>
    /// A shadow on all four diagonals.
    /// </summary>
    public class Outline : Shadow
    {
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }
            Vector2 d = effectDistance;
            ApplyShadows(vh, new[] { new Vector2(d.x, d.y), new Vector2(d.x, -d.y), new Vector2(-d.x, d.y), new Vector2(-d.x, -d.y) });
        }
    }
}
