// Stand-in for Unity's textures (Texture, Texture2D keeping its pixels, Sprite, RenderTexture): PNG/JPG through ImageSharp;
// the screen and render textures are blank (no renderer), so ReadPixels reads transparent black.
using System;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.PixelFormats;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, Default = 7, DefaultHDR = 9, R8 = 16 }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        protected int w, h;
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;   // row 0 is the bottom row, as in Unity
        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; } = 1;

        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// mipChain and linear are ignored, so mipmapCount stays 1, unlike Unity, where a mip chain
        /// gives the full level count.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Alloc(width, height); format = textureFormat; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }

        void Alloc(int width, int height) { w = Math.Max(1, width); h = Math.Max(1, height); pixels = new Color32[w * h]; }
        public override int width { get => w; set => throw new Exception("Texture2D.width 只读"); }
        public override int height { get => h; set => throw new Exception("Texture2D.height 只读"); }

        /// <summary>Decodes PNG/JPG bytes; the texture takes the image's size (RGBA32 for PNG, RGB24 for JPG).</summary>
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            if (data == null || data.Length == 0) return false;
            try
            {
                using (var img = Image.Load<Rgba32>(data, out var fmt))
                {
                    Alloc(img.Width, img.Height);
                    var row = new Rgba32[w * h];
                    img.CopyPixelDataTo(row);
                    for (int y = 0; y < h; y++)
                        for (int x = 0; x < w; x++) { var p = row[(h - 1 - y) * w + x]; pixels[y * w + x] = new Color32(p.R, p.G, p.B, p.A); }
                    // Any format ImageSharp decodes is accepted here and marked RGBA32 unless it
                    // is JPEG, while Unity loads only PNG and JPG; markNonReadable is ignored.
                    format = fmt.Name == "JPEG" ? TextureFormat.RGB24 : TextureFormat.RGBA32;
                    return true;
                }
            }
            catch (Exception) { return false; }
        }

        bool HasAlpha => format != TextureFormat.RGB24 && format != TextureFormat.RGB565 && format != TextureFormat.DXT1;

        Image<Rgba32> ToImage()
        {
            var data = new Rgba32[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++) { var c = pixels[(h - 1 - y) * w + x]; data[y * w + x] = new Rgba32(c.r, c.g, c.b, HasAlpha ? c.a : (byte)255); }
            return Image.LoadPixelData(data, w, h);
        }

        public byte[] EncodeToPNG()
        {
            using (var img = ToImage()) using (var ms = new MemoryStream())
            {
                img.SaveAsPng(ms, new PngEncoder { ColorType = HasAlpha ? PngColorType.RgbWithAlpha : PngColorType.Rgb });
                return ms.ToArray();
            }
        }

        public byte[] EncodeToJPG() => EncodeToJPG(75);
        public byte[] EncodeToJPG(int quality)
        {
            using (var img = ToImage()) using (var ms = new MemoryStream())
            {
                img.SaveAsJpeg(ms, new JpegEncoder { Quality = Mathf.Clamp(quality, 1, 100) });
                return ms.ToArray();
            }
        }

        int Index(int x, int y) => Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1);
        /// <summary>
        /// Coordinates outside the texture are always clamped to the edge; wrapMode is ignored,
        /// unlike Unity, which clamps or repeats by wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Index(x, y)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = c; }
        /// <summary>
        /// No filtering is done, only the nearest pixel is taken: u 0.5 on a texture 4 wide reads x
        /// 2, unlike Unity's blend of four neighbours.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * w), (int)(v * h));
        public Color[] GetPixels() => GetPixels(0, 0, w, h);
        public Color[] GetPixels(int miplevel) => GetPixels();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = pixels[Index(x + i, y + j)];
            return r;
        }
        public void SetPixels(Color[] colors) => SetPixels(0, 0, w, h, colors);
        public void SetPixels(Color[] colors, int miplevel) => SetPixels(colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public Color32[] GetPixels32(int miplevel) => GetPixels32();
        public void SetPixels32(Color32[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        public void SetPixels32(Color32[] colors, int miplevel) => SetPixels32(colors);
        /// <summary>
        /// Always four bytes per pixel in r, g, b, a order, unlike Unity, which returns the data in
        /// the texture's own format (three bytes for RGB24).
        /// </summary>
        public byte[] GetRawTextureData()
        {
            var b = new byte[pixels.Length * 4];
            for (int i = 0; i < pixels.Length; i++) { b[4 * i] = pixels[i].r; b[4 * i + 1] = pixels[i].g; b[4 * i + 2] = pixels[i].b; b[4 * i + 3] = pixels[i].a; }
            return b;
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        /// <summary>As in Unity, the new content is undefined: here blank.</summary>
        public bool Resize(int width, int height) { Alloc(width, height); return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { Alloc(width, height); this.format = format; return true; }

        /// <summary>Reads from the screen or RenderTexture.active: nothing is drawn there, so the area becomes transparent black.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.clear);
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;
        public Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        bool created;
        public RenderTexture() : this(256, 256, 24) { }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { w = width; h = height; this.depth = depth; this.format = format; }
        public bool Create() => created = true;
        public void Release() => created = false;
        public bool IsCreated() => created;
        public void DiscardContents() { }
        /// <summary>
        /// Returns a fresh texture on each call, and ReleaseTemporary does nothing, unlike Unity,
        /// which pools temporary render textures for reuse.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default) =>
            new RenderTexture(width, height, depthBuffer, format);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }
}
