// Stands in for the Unity engine: UnityEngine.Texture, Texture2D and RenderTexture, as plain data
// (sizes, and the bytes a Texture2D was loaded from; nothing is drawn).
namespace UnityEngine
{
    public class Texture : Object
    {
        protected int m_width;
        protected int m_height;

        public Texture()
        {
        }

        public virtual int width { get { return m_width; } set { m_width = value; } }
        public virtual int height { get { return m_height; } set { m_height = value; } }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private byte[] m_data;

        public Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            m_width = width;
            m_height = height;
            format = TextureFormat.RGBA32;
        }

        /// <summary>
        /// The mipmap flag is dropped here, whereas Unity builds a mipmap chain for the texture
        /// when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_width = width;
            m_height = height;
            this.format = format;
        }

        public TextureFormat format { get; private set; }

        // Copies nothing: there are no pixels headless.
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
        }

        /// <summary>
        /// Does nothing in this stub, whereas in Unity Apply uploads the texture's pending pixel
        /// changes to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        // Keeps the bytes and takes the size from a PNG or JPEG header; false for anything else.
        public bool LoadImage(byte[] data)
        {
            int w;
            int h;
            if (!ReadImageSize(data, out w, out h))
            {
                return false;
            }
            m_data = data;
            m_width = w;
            m_height = h;
            return true;
        }

        /// <summary>
        /// Returns the bytes that LoadImage kept, as they were, whereas Unity encodes the texture's
        /// current pixels as PNG; so a texture loaded from JPEG gives back JPEG bytes, and one
        /// never loaded gives null.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            return m_data;
        }

        private static bool ReadImageSize(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (data == null || data.Length < 24)
            {
                return false;
            }
            if (data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    int length = (data[i + 2] << 8) | data[i + 3];
                    bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                    if (startOfFrame)
                    {
                        height = (data[i + 5] << 8) | data[i + 6];
                        width = (data[i + 7] << 8) | data[i + 8];
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            m_width = width;
            m_height = height;
            this.depth = depth;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }
    }
}
