// Stand-in for Unity's textures (UnityEngine.Texture, Texture2D, RenderTexture, TextureFormat,
// FilterMode, TextureWrapMode, RenderTextureFormat): a texture is a real pixel array on the CPU;
// nothing is uploaded or drawn. EncodeToPNG writes a real 8-bit RGBA PNG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        R16 = 9,
        RFloat = 18,
        RGBAFloat = 20
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        R16 = 28
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3
    }

    public class Texture : Object
    {
        private int _width;
        private int _height;

        public virtual int width
        {
            get { return _width; }
            // Unity does not allow a Texture2D's size to be changed this way; here the number
            // changes but the pixel array keeps its old length.
            set { _width = value; }
        }

        public virtual int height
        {
            get { return _height; }
            set { _height = value; }
        }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;

        // A blank placeholder (as loaded for missing art).
        internal Texture2D() : this(1, 1)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            base.width = width;
            base.height = height;
            format = textureFormat;
            // mipChain and linear are ignored, so one level of pixels is kept; Unity builds a mip
            // chain when mipChain is true.
            _pixels = new Color[width * height];
        }

        public TextureFormat format { get; private set; }

        public Color GetPixel(int x, int y)
        {
            return _pixels[Index(x, y)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            _pixels[Index(x, y)] = color;
        }

        // 16-bit single-channel data (R16) goes to the red channel, read as value / 65535.
        public void SetPixelData(Unity.Collections.NativeArray<ushort> data, int mipLevel, int sourceDataStartIndex = 0)
        {
            // mipLevel and the texture's own format are ignored here; Unity lays the data out in
            // the texture's format instead.
            for (int i = 0; i < _pixels.Length && sourceDataStartIndex + i < data.Length; i++)
            {
                _pixels[i] = new Color(data[sourceDataStartIndex + i] / 65535f, 0f, 0f, 1f);
            }
        }

        public void SetPixels(Color[] colors)
        {
            // Colors are copied only as far as both arrays reach; Unity rejects an array smaller
            // than the texture.
            Array.Copy(colors, _pixels, Math.Min(colors.Length, _pixels.Length));
        }

        // Pixels are used where they are kept; there is no GPU copy to update.
        public void Apply()
        {
        }

        // Copies a block of the active render texture into this texture.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int tx = destX + x;
                    int ty = destY + y;
                    if (tx < width && ty < height)
                    {
                        // With no active render texture, this stub writes clear pixels; Unity
                        // reads from the screen instead.
                        _pixels[ty * width + tx] = from == null ? Color.clear : from.Pixel((int)source.x + x, (int)source.y + y);
                    }
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            int w = width;
            int h = height;
            byte[] raw = new byte[h * (w * 4 + 1)];
            for (int row = 0; row < h; row++)
            {
                // PNG rows go top to bottom; texture rows go bottom to top.
                int y = h - 1 - row;
                int offset = row * (w * 4 + 1);
                raw[offset] = 0;
                for (int x = 0; x < w; x++)
                {
                    Color c = _pixels[y * w + x];
                    raw[offset + 1 + x * 4] = ToByte(c.r);
                    raw[offset + 2 + x * 4] = ToByte(c.g);
                    raw[offset + 3 + x * 4] = ToByte(c.b);
                    raw[offset + 4 + x * 4] = ToByte(c.a);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteInt(header, 0, w);
            WriteInt(header, 4, h);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                zlib.Write(raw, 0, raw.Length);
            }
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private int Index(int x, int y)
        {
            return Wrap(y, height) * width + Wrap(x, width);
        }

        private int Wrap(int v, int size)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                return Math.Clamp(v, 0, size - 1);
            }
            int m = v % size;
            return m < 0 ? m + size : m;
        }

        private static byte ToByte(float v)
        {
            return (byte)Math.Clamp((int)Math.Round(v * 255f), 0, 255);
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] length = new byte[4];
            WriteInt(length, 0, data.Length);
            stream.Write(length, 0, 4);
            byte[] typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            stream.Write(typeBytes, 0, 4);
            stream.Write(data, 0, data.Length);
            uint crc = Crc(Crc(0xFFFFFFFFu, typeBytes), data) ^ 0xFFFFFFFFu;
            byte[] crcBytes = new byte[4];
            WriteInt(crcBytes, 0, unchecked((int)crc));
            stream.Write(crcBytes, 0, 4);
        }

        private static uint Crc(uint crc, byte[] data)
        {
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            return crc;
        }
    }

    // A render target. Nothing renders into it here; compute kernels write its red channel
    // (RWTexture2D), which keeps what they write and reads as the format stores it (R16: unsigned
    // normalised, so clamped to 0..1).
    public class RenderTexture : Texture
    {
        private float[] _red;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            base.width = width;
            base.height = height;
            this.depth = depth;
            this.format = format;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool enableRandomWrite { get; set; }
        public bool useMipMap { get; set; }

        public bool Create()
        {
            _red = new float[width * height];
            return true;
        }

        public void Release()
        {
            _red = null;
        }

        // The red channel's row y (empty outside the texture).
        internal Span<float> Row(int y)
        {
            return _red == null || y < 0 || y >= height ? Span<float>.Empty : new Span<float>(_red, y * width, width);
        }

        internal Color Pixel(int x, int y)
        {
            if (_red == null || x < 0 || y < 0 || x >= width || y >= height)
            {
                return Color.clear;
            }
            float r = _red[y * width + x];
            // Only R16 is clamped here, although ARGB32 is also stored normalised in Unity.
            return new Color(format == RenderTextureFormat.R16 ? Math.Clamp(r, 0f, 1f) : r, 0f, 0f, 1f);
        }
    }
}
