// Stand-in for the Unity engine: UnityEngine.UI.VertexHelper and UIVertex, the vertex lists a UI mesh
// is built from (positions, colours, uvs and triangle indices), copied into a Mesh by FillMesh.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// Each vertex attribute is kept in its own parallel list, so one index names the same vertex
    /// in all six lists; triangles are a flat index list read three at a time.
    /// </summary>
    [Serializable]
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;

        public static UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero,
            normal = Vector3.back,
            tangent = new Vector4(1f, 0f, 0f, -1f),
            color = new Color32(255, 255, 255, 255),
            uv0 = Vector2.zero,
            uv1 = Vector2.zero
        };
    }

    public class VertexHelper : IDisposable
    {
        private readonly List<Vector3> m_positions = new List<Vector3>();
        private readonly List<Color32> m_colors = new List<Color32>();
        private readonly List<Vector2> m_uv0s = new List<Vector2>();
        private readonly List<Vector2> m_uv1s = new List<Vector2>();
        private readonly List<Vector3> m_normals = new List<Vector3>();
        private readonly List<Vector4> m_tangents = new List<Vector4>();
        private readonly List<int> m_indices = new List<int>();

        public VertexHelper()
        {
        }

        /// <summary>
        /// Starts from a mesh's vertices and colours (the stand-in's Mesh has no uvs or triangles).
        /// </summary>
        public VertexHelper(Mesh m)
        {
            Vector3[] vertices = m.vertices;
            Color[] colors = m.colors;
            for (int i = 0; i < vertices.Length; i++)
            {
                Color32 color = i < colors.Length ? (Color32)colors[i] : UIVertex.simpleVert.color;
                AddVert(vertices[i], color, Vector2.zero);
            }
        }

        public int currentVertCount
        {
            get { return m_positions.Count; }
        }

        public int currentIndexCount
        {
            get { return m_indices.Count; }
        }

        public void Clear()
        {
            m_positions.Clear();
            m_colors.Clear();
            m_uv0s.Clear();
            m_uv1s.Clear();
            m_normals.Clear();
            m_tangents.Clear();
            m_indices.Clear();
        }

        public void Dispose()
        {
            Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            AddVert(position, color, uv0, Vector2.zero, UIVertex.simpleVert.normal, UIVertex.simpleVert.tangent);
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0, Vector2 uv1, Vector3 normal, Vector4 tangent)
        {
            m_positions.Add(position);
            m_colors.Add(color);
            m_uv0s.Add(uv0);
            m_uv1s.Add(uv1);
            m_normals.Add(normal);
            m_tangents.Add(tangent);
        }

        public void AddVert(UIVertex v)
        {
            AddVert(v.position, v.color, v.uv0, v.uv1, v.normal, v.tangent);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_indices.Add(idx0);
            m_indices.Add(idx1);
            m_indices.Add(idx2);
        }

        /// <summary>
        /// Adds a flat triangle stream (three vertices per triangle) as new vertices and triangles.
        /// </summary>
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            int start = currentVertCount;
            for (int i = 0; i < verts.Count; i++)
            {
                AddVert(verts[i]);
            }
            for (int i = 0; i + 2 < verts.Count; i += 3)
            {
                AddTriangle(start + i, start + i + 1, start + i + 2);
            }
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex.position = m_positions[i];
            vertex.color = m_colors[i];
            vertex.uv0 = m_uv0s[i];
            vertex.uv1 = m_uv1s[i];
            vertex.normal = m_normals[i];
            vertex.tangent = m_tangents[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            m_positions[i] = vertex.position;
            m_colors[i] = vertex.color;
            m_uv0s[i] = vertex.uv0;
            m_uv1s[i] = vertex.uv1;
            m_normals[i] = vertex.normal;
            m_tangents[i] = vertex.tangent;
        }

        /// <summary>
        /// The triangles as a flat stream: three vertices per triangle, in index order.
        /// </summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int index in m_indices)
            {
                UIVertex vertex = new UIVertex();
                PopulateUIVertex(ref vertex, index);
                stream.Add(vertex);
            }
        }

        /// <summary>
        /// Replaces the mesh's vertices and colours with these.
        /// </summary>
        public void FillMesh(Mesh mesh)
        {
            // Only vertices and colours are written to the mesh here. Unlike Unity's FillMesh,
            // which also sets uvs, normals, tangents and triangles, this stub drops them, along
            // with every index AddTriangle stored.
            mesh.Clear();
            Color[] colors = new Color[m_colors.Count];
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = m_colors[i];
            }
            mesh.vertices = m_positions.ToArray();
            mesh.colors = colors;
        }
    }
}
