// Stand-in for Unity's UnityEngine.Rendering.AsyncGPUReadback and AsyncGPUReadbackRequest: reads a
// render texture's pixels back to the CPU. There is no GPU here, so the read completes at once and
// the callback runs before Request returns. The data is laid out as the texture's format stores it
// (R16: one 16-bit unsigned normalised red value per pixel; other formats: 8-bit RGBA).
using System;
using System.Runtime.InteropServices;
using Unity.Collections;

namespace UnityEngine.Rendering
{
    public static class AsyncGPUReadback
    {
        public static AsyncGPUReadbackRequest Request(Texture src, int mipIndex, Action<AsyncGPUReadbackRequest> callback)
        {
            AsyncGPUReadbackRequest request = new AsyncGPUReadbackRequest(Read(src as RenderTexture));
            callback?.Invoke(request);
            return request;
        }

        private static byte[] Read(RenderTexture texture)
        {
            if (texture == null)
            {
                return new byte[0];
            }
            int width = texture.width;
            if (texture.format == RenderTextureFormat.R16)
            {
                ushort[] texels = new ushort[width * texture.height];
                for (int y = 0; y < texture.height; y++)
                {
                    Span<float> row = texture.Row(y);
                    for (int x = 0; x < row.Length; x++)
                    {
                        texels[y * width + x] = (ushort)(Math.Clamp(row[x], 0f, 1f) * 65535f + 0.5f);
                    }
                }
                return MemoryMarshal.AsBytes(texels.AsSpan()).ToArray();
            }
            byte[] bytes = new byte[width * texture.height * 4];
            for (int y = 0; y < texture.height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color c = texture.Pixel(x, y);
                    int i = (y * width + x) * 4;
                    bytes[i] = (byte)Mathf.Round(Mathf.Clamp01(c.r) * 255f);
                    bytes[i + 1] = (byte)Mathf.Round(Mathf.Clamp01(c.g) * 255f);
                    bytes[i + 2] = (byte)Mathf.Round(Mathf.Clamp01(c.b) * 255f);
                    bytes[i + 3] = (byte)Mathf.Round(Mathf.Clamp01(c.a) * 255f);
                }
            }
            return bytes;
        }
    }

    public struct AsyncGPUReadbackRequest
    {
        private readonly byte[] _data;

        internal AsyncGPUReadbackRequest(byte[] data)
        {
            _data = data;
        }

        public NativeArray<T> GetData<T>(int layer = 0) where T : struct
        {
            return new NativeArray<T>(MemoryMarshal.Cast<byte, T>(_data).ToArray(), Allocator.Temp);
        }
    }
}
