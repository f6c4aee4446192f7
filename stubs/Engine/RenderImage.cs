// Stand-in for the Unity engine's images: Texture, Texture2D, TextureFormat and Sprite. Pixels are
// kept in memory, row 0 at the bottom as in the engine.
namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[width * height];
            format = textureFormat;
        }

        public TextureFormat format { get; private set; }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Stored(colors[i]);
        }

        // Sends the pixels to the GPU; there is none here, the pixels are used as they are.
        public void Apply() { }

        // Reads a region of the screen; a frame holds nothing but the main camera's background colour.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Camera cam = Camera.main;
            Color background = cam != null ? cam.backgroundColor : Color.black;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, tx = destX + x, ty = destY + y;
                    if (sx < 0 || sy < 0 || sx >= Screen.width || sy >= Screen.height) continue;
                    if (tx < 0 || ty < 0 || tx >= m_Width || ty >= m_Height) continue;
                    m_Pixels[ty * m_Width + tx] = Stored(background);
                }
        }

        // Replaces size and pixels with those of a PNG image; false if the data is not one.
        public bool LoadImage(byte[] data)
        {
            if (!Png.Decode(data, out int w, out int h, out Color[] pixels)) return false;
            m_Width = w;
            m_Height = h;
            m_Pixels = pixels;
            format = TextureFormat.ARGB32;
            return true;
        }

        public byte[] EncodeToPNG() { return Png.Encode(m_Width, m_Height, m_Pixels, format != TextureFormat.RGB24); }

        internal override Object CloneObject()
        {
            var t = (Texture2D)base.CloneObject();
            t.m_Pixels = (Color[])m_Pixels.Clone();
            return t;
        }

        Color Stored(Color c) { return format == TextureFormat.RGB24 ? new Color(c.r, c.g, c.b, 1f) : c; }

    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }
}
