// Stands in for the Unity engine: the small asset classes (AudioClip, Font, Shader, Material, Mesh,
// AnimationClip, RuntimeAnimatorController, TextAsset, AssetBundleManifest), as plain data.
// Each has a public parameterless constructor so the stand-in's AssetBundle can make blank placeholders.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// These asset classes hold plain data with no native resource behind them: nothing is loaded,
    /// decoded or drawn.
    /// </summary>
    public class AudioClip : Object
    {
        public AudioClip()
        {
        }

        // Seconds; a blank placeholder lasts 0 seconds.
        public float length { get; set; }
    }

    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }

    public class Shader : Object
    {
        public Shader()
        {
        }

        /// <summary>
        /// Unity answers null for a shader name it cannot find. This stub always makes a new Shader
        /// with that name, so a null check after Find never fires.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    // Keeps the values it is given, by property name; "_Color" is the colour.
    public class Material : Object
    {
        private Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        // The material the dictionaries belong to; a copy made by Instantiate takes its own on first write.
        private Material m_owner;

        public Material()
        {
            m_owner = this;
        }

        public Material(Shader shader)
            : this()
        {
            this.shader = shader;
        }

        public Material(Material source)
            : this()
        {
            shader = source.shader;
            mainTexture = source.mainTexture;
            m_floats = new Dictionary<string, float>(source.m_floats);
            m_colors = new Dictionary<string, Color>(source.m_colors);
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetFloat(string name, float value)
        {
            OwnValues();
            m_floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return m_floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetColor(string name, Color value)
        {
            OwnValues();
            m_colors[name] = value;
        }

        public Color GetColor(string name)
        {
            Color value;
            return m_colors.TryGetValue(name, out value) ? value : Color.white;
        }

        /// <summary>
        /// Unity answers from the properties the shader declares. Here only names set through
        /// SetFloat, SetColor or color, or copied from a source material, count, so a fresh
        /// material has none.
        /// </summary>
        public bool HasProperty(string name)
        {
            return m_floats.ContainsKey(name) || m_colors.ContainsKey(name);
        }

        private void OwnValues()
        {
            if (!ReferenceEquals(m_owner, this))
            {
                m_floats = new Dictionary<string, float>(m_floats);
                m_colors = new Dictionary<string, Color>(m_colors);
                m_owner = this;
            }
        }
    }

    public class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private Color[] m_colors = new Color[0];

        public Mesh()
        {
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_vertices.Clone(); }
            set { m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Color[] colors
        {
            get { return (Color[])m_colors.Clone(); }
            set { m_colors = value == null ? new Color[0] : (Color[])value.Clone(); }
        }

        public int vertexCount { get { return m_vertices.Length; } }

        public Bounds bounds
        {
            get
            {
                if (m_vertices.Length == 0) { return new Bounds(Vector3.zero, Vector3.zero); }
                Bounds b = new Bounds(m_vertices[0], Vector3.zero);
                for (int i = 1; i < m_vertices.Length; i++) { b.Encapsulate(m_vertices[i]); }
                return b;
            }
        }

        public void Clear()
        {
            m_vertices = new Vector3[0];
            m_colors = new Color[0];
        }
    }

    public class AnimationClip : Object
    {
        public AnimationClip()
        {
        }

        // Seconds; a blank placeholder lasts 0 seconds.
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public RuntimeAnimatorController()
        {
        }

        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;

        public TextAsset()
            : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            m_bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        public TextAsset(byte[] bytes)
        {
            m_bytes = bytes ?? new byte[0];
        }

        // Read as UTF-8, without a byte order mark.
        public string text
        {
            get
            {
                int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
            }
        }

        public byte[] bytes { get { return m_bytes; } }

        public override string ToString()
        {
            return text;
        }
    }

    // The stand-in's bundles have no dependencies between them.
    public class AssetBundleManifest : Object
    {
        public AssetBundleManifest()
        {
        }

        public string[] GetAllAssetBundles() { return new string[0]; }
        public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
        public string[] GetDirectDependencies(string assetBundleName) { return new string[0]; }
    }
}
