// Part of the stand-in for the Unity engine: art and data assets. Art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 4;
        public virtual int height { get; set; } = 4;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// The mip chain flag is ignored, and no mip levels are kept.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }
        internal Texture2D() { }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        /// <summary>Lays the textures out in rows on this texture and gives each one's place in UV units.</summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
        {
            var places = new Vector2[textures.Length];
            int x = 0, y = 0, rowHeight = 0, used = 0;
            for (int i = 0; i < textures.Length; i++)
            {
                var t = textures[i];
                // Rows wrap at maximumAtlasSize in width only, and every texture keeps its size;
                // Unity scales textures down when the atlas would pass that limit.
                if (x > 0 && x + t.width > maximumAtlasSize) { x = 0; y += rowHeight + padding; rowHeight = 0; }
                places[i] = new Vector2(x, y);
                x += t.width + padding;
                used = Math.Max(used, x - padding);
                rowHeight = Math.Max(rowHeight, t.height);
            }
            width = Math.Max(1, used);
            height = Math.Max(1, y + rowHeight);
            // The atlas is left blank; Unity copies each texture's pixels into its place.
            pixels = null;
            var rects = new Rect[textures.Length];
            for (int i = 0; i < textures.Length; i++)
                rects[i] = new Rect(places[i].x / width, places[i].y / height, textures[i].width / (float)width, textures[i].height / (float)height);
            return rects;
        }

        Color[] Pixels { get { return pixels ?? (pixels = new Color[width * height]); } }

        /// <summary>
        /// Coordinates outside the texture give clear here; Unity clamps or repeats them by the
        /// texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return x >= 0 && y >= 0 && x < width && y < height ? Pixels[y * width + x] : Color.clear; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = color; }
        public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
        /// <summary>
        /// The mip level is ignored and the full-size pixels come back; Unity gives that level's
        /// smaller block.
        /// </summary>
        public Color[] GetPixels(int miplevel) { return GetPixels(); }
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (var j = 0; j < blockHeight; j++)
                for (var i = 0; i < blockWidth; i++) block[j * blockWidth + i] = GetPixel(x + i, y + j);
            return block;
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (var j = 0; j < blockHeight; j++)
                for (var i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        /// <summary>
        /// Nothing is uploaded; in Unity, Apply sends the changed pixels to the graphics card.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        // A PNG of the pixels, 8-bit RGBA; PNG keeps the top row first, a texture the bottom one.
        public byte[] EncodeToPNG()
        {
            var raw = new System.IO.MemoryStream();
            for (var y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (var x = 0; x < width; x++)
                {
                    var c = GetPixel(x, y);
                    foreach (var v in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Math.Max(0, Math.Min(255, Math.Round(v * 255f))));
                }
            }
            var data = raw.ToArray();
            var zlib = new System.IO.MemoryStream();
            zlib.Write(new byte[] { 0x78, 0x01 }, 0, 2);
            using (var deflate = new System.IO.Compression.DeflateStream(zlib, System.IO.Compression.CompressionMode.Compress, true)) deflate.Write(data, 0, data.Length);
            uint a = 1, b = 0;
            foreach (var v in data) { a = (a + v) % 65521; b = (b + a) % 65521; }
            BigEndian(zlib, (b << 16) | a);
            var png = new System.IO.MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var header = new System.IO.MemoryStream();
            BigEndian(header, (uint)width);
            BigEndian(header, (uint)height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", header.ToArray());
            Chunk(png, "IDAT", zlib.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(System.IO.Stream to, uint value)
        {
            for (var shift = 24; shift >= 0; shift -= 8) to.WriteByte((byte)(value >> shift));
        }

        static void Chunk(System.IO.Stream png, string type, byte[] data)
        {
            BigEndian(png, (uint)data.Length);
            var typed = Encoding.ASCII.GetBytes(type);
            png.Write(typed, 0, 4);
            png.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var part in new[] { typed, data })
                foreach (var v in part)
                {
                    crc ^= v;
                    for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            BigEndian(png, ~crc);
        }
        // A JPEG of the pixels, encoded by System.Drawing (libgdiplus under Mono); a texture keeps the bottom row first.
        public byte[] EncodeToJPG()
        {
            using (var bitmap = new System.Drawing.Bitmap(width, height))
            using (var jpg = new System.IO.MemoryStream())
            {
                var argb = new int[width * height];
                for (var y = 0; y < height; y++)
                    for (var x = 0; x < width; x++)
                    {
                        Color32 c = GetPixel(x, y);
                        argb[(height - 1 - y) * width + x] = (c.a << 24) | (c.r << 16) | (c.g << 8) | c.b;
                    }
                var bits = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                System.Runtime.InteropServices.Marshal.Copy(argb, 0, bits.Scan0, argb.Length);
                bitmap.UnlockBits(bits);
                bitmap.Save(jpg, System.Drawing.Imaging.ImageFormat.Jpeg);
                return jpg.ToArray();
            }
        }
        /// <summary>
        /// Does nothing, so the texture keeps its pixels; Unity copies them from the active render
        /// target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        // Takes the image size from a PNG or JPEG header; the pixels stay blank.
        void Resize(int width, int height) { this.width = width; this.height = height; pixels = null; }

        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P')
            {
                Resize(BigEndian(data, 16), BigEndian(data, 20));
                return true;
            }
            for (var i = 2; data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length;)
            {
                if (data[i] != 0xFF) return false;
                var marker = data[i + 1];
                if (marker >= 0xC0 && marker <= 0xC3) { Resize((data[i + 7] << 8) | data[i + 8], (data[i + 5] << 8) | data[i + 6]); return true; }
                i += 2 + ((data[i + 2] << 8) | data[i + 3]);
            }
            return false;
        }
        static int BigEndian(byte[] d, int at) { return (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3]; }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, Default = 7 }

    public class RenderTexture : Texture
    {
        public RenderTextureFormat format { get; set; } = RenderTextureFormat.Default;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public int depth { get; set; }
        public static RenderTexture active { get; set; }
        public bool Create() { return true; }
        public void Release() { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// Keeps the 0..1 pivot given to Create, whereas Unity's Sprite.pivot is in pixels of the
        /// rect.
        /// </summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        // In world units; the pivot (0..1 of the rect) sits at the origin.
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                return new Bounds(Vector3.Scale(size, new Vector3(0.5f - pivot.x, 0.5f - pivot.y, 0f)), size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit }; }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Always gives a shader with that name; Unity gives null when no shader of that name is
        /// found.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; name = source.name; renderQueue = source.renderQueue; properties = new Dictionary<string, object>(source.properties); }
        internal Material() { }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get { return Get("_Color", Color.white); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return Get<Texture>("_MainTex", null); } set { properties["_MainTex"] = value; } }
        public Vector2 mainTextureScale { get { return Get("_MainTex_Scale", Vector2.one); } set { properties["_MainTex_Scale"] = value; } }
        public Vector2 mainTextureOffset { get { return Get("_MainTex_Offset", Vector2.zero); } set { properties["_MainTex_Offset"] = value; } }

        T Get<T>(string name, T defaultValue) { object v; return properties.TryGetValue(name, out v) && v is T t ? t : defaultValue; }
        public void SetColor(string name, Color value) { properties[name] = value; }
        public int GetInt(string name) { return Get(name, 0); }
        public void SetInt(string name, int value) { properties[name] = value; }
        internal override Object CloneAsset() { return new Material(this); }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public Material material { get; set; }
        /// <summary>
        /// Always true here; in Unity it depends on how the font was imported.
        /// </summary>
        public bool dynamic { get { return true; } }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }

        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public int[] triangles { get; set; } = new int[0];
        public int subMeshCount { get; set; } = 1;
        public Bounds bounds { get; set; }

        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        /// <summary>
        /// The submesh index is ignored and the whole triangle list comes back; Unity gives only
        /// that submesh's triangles.
        /// </summary>
        public int[] GetTriangles(int submesh) { return triangles; }
    }
}
