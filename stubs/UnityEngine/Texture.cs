// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, TextureFormat and FilterMode: sized holders
// without pixels. A new Texture2D() is the blank placeholder for missing art.
namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1
    }

    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        public Texture2D()
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        // Pixels are not kept, so reading from the active render texture and applying change nothing.
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        // For the blank placeholder that missing art loads as.
        private RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public RenderTexture(RenderTexture source)
        {
            width = source.width;
            height = source.height;
            filterMode = source.filterMode;
        }

        public static RenderTexture active { get; set; }

        public void Release()
        {
        }
    }
}
