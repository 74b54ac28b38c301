// Stand-in for Unity's textures, render textures, PNG encoding and sprites.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public enum TextureFormat { RGB24, RGBA32 }

    public class Texture2D : Texture
    {
        readonly TextureFormat format;
        readonly Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        /// <summary>
        /// Coordinates are used as given here, while Unity clamps or repeats out-of-range ones by
        /// the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[y * width + x];
        public void Apply() { } // no GPU: pixels stay here

        // Copies a block of the active render texture to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            if (rt == null) return;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int y = Math.Max(sy, 0); y < Math.Min(sy + h, rt.height); y++)
                for (int x = Math.Max(sx, 0); x < Math.Min(sx + w, rt.width); x++)
                    SetPixel(destX + x - sx, destY + y - sy, rt.pixels[y * rt.width + x]);
        }

        // A real PNG: 8-bit RGB or RGBA, unfiltered rows, top row first.
        public byte[] EncodeToPNG()
        {
            int ch = format == TextureFormat.RGB24 ? 3 : 4;
            var raw = new byte[(1 + width * ch) * height];
            int k = 0;
            for (int y = height - 1; y >= 0; y--, k++) // Unity's y = 0 is the bottom row; filter byte 0
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    raw[++k] = B(c.r); raw[++k] = B(c.g); raw[++k] = B(c.b);
                    if (ch == 4) raw[++k] = B(c.a);
                }
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true)) z.Write(raw);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] w = Be(width), h = Be(height);
            Chunk(png, "IHDR", new byte[] { w[0], w[1], w[2], w[3], h[0], h[1], h[2], h[3], 8, (byte)(ch * 4 - 10), 0, 0, 0 });
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte B(float v) => (byte)Math.Round(Mathf.Clamp01(v) * 255);
        static byte[] Be(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        // Length, type, data, then CRC-32 of type and data.
        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            data.CopyTo(body, 4);
            uint crc = ~0u;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            s.Write(Be(body.Length - 4)); s.Write(body); s.Write(Be((int)~crc));
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        internal Color[] pixels; // what a camera rendered; opaque black until filled

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
            Array.Fill(pixels, Color.black);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// Only the texture is kept; rect, pivot and pixelsPerUnit are ignored.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture };
    }
}
