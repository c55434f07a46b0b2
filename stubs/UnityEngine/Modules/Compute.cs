// Stand-in for Unity's GPU compute API (UnityEngine.ComputeShader, ComputeBuffer, ComputeBufferType,
// ComputeBufferMode) and a kernel's view of a bound texture (the shader language's
// RWTexture2D<float>). There is no GPU: a buffer keeps the data written to it, a shader is made with
// its kernels' code (the game's own, as the shader asset holds it) and keeps its kernel names and
// bindings, and Dispatch runs that kernel's code on the CPU over what is bound to it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ComputeBufferType
    {
        Default = 0,
        Raw = 1,
        Append = 2,
        Counter = 4,
        Constant = 8,
        Structured = 16,
        IndirectArguments = 256
    }

    public enum ComputeBufferMode
    {
        Immutable = 0,
        Dynamic = 1,
        SubUpdates = 3
    }

    public class ComputeBuffer : IDisposable
    {
        private readonly object[] _data;

        public ComputeBuffer(int count, int stride) : this(count, stride, ComputeBufferType.Default, ComputeBufferMode.Immutable)
        {
        }

        public ComputeBuffer(int count, int stride, ComputeBufferType type, ComputeBufferMode usage)
        {
            this.count = count;
            this.stride = stride;
            _data = new object[count];
        }

        public int count { get; }
        public int stride { get; }

        public void SetData(Array data)
        {
            SetData(data, 0, 0, Math.Min(data.Length, count));
        }

        public void SetData<T>(List<T> data) where T : struct
        {
            SetData(data.ToArray());
        }

        public void SetData(Array data, int managedBufferStartIndex, int computeBufferStartIndex, int count)
        {
            for (int i = 0; i < count; i++)
            {
                _data[computeBufferStartIndex + i] = data.GetValue(managedBufferStartIndex + i);
            }
        }

        private object pendingWrite;

        // The written data lands in the buffer at EndWrite.
        public Unity.Collections.NativeArray<T> BeginWrite<T>(int computeBufferStartIndex, int count) where T : struct
        {
            Unity.Collections.NativeArray<T> array = new Unity.Collections.NativeArray<T>(count, Unity.Collections.Allocator.Temp);
            pendingWrite = array;
            return array;
        }

        public void EndWrite<T>(int countWritten) where T : struct
        {
            T[] items = ((Unity.Collections.NativeArray<T>)pendingWrite).ToArray();
            SetData(items, 0, 0, Math.Min(countWritten, count));
        }

        public void GetData(Array data)
        {
            for (int i = 0; i < Math.Min(data.Length, count); i++)
            {
                if (_data[i] != null)
                {
                    data.SetValue(_data[i], i);
                }
            }
        }

        public void Release()
        {
            Array.Clear(_data, 0, _data.Length);
        }

        public void Dispose()
        {
            Release();
        }
    }

    public class ComputeShader : Object
    {
        private readonly List<string> _kernels = new List<string>();
        private readonly Dictionary<string, object> _bindings = new Dictionary<string, object>();
        private readonly Dictionary<string, Action<Kernel>> _code;

        public ComputeShader(Dictionary<string, Action<Kernel>> code)
        {
            _code = code;
        }

        public int FindKernel(string name)
        {
            if (!_kernels.Contains(name))
            {
                _kernels.Add(name);
            }
            return _kernels.IndexOf(name);
        }

        public void SetTexture(int kernelIndex, string name, Texture texture)
        {
            _bindings[kernelIndex + "/" + name] = texture;
        }

        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer)
        {
            _bindings[kernelIndex + "/" + name] = buffer;
        }

        public void SetFloat(string name, float val)
        {
            _bindings[name] = val;
        }

        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ)
        {
            _code[_kernels[kernelIndex]](new Kernel(this, kernelIndex));
        }

        // What a kernel's code reads and writes: the textures and buffers bound to it, the shader's floats.
        public readonly struct Kernel
        {
            private readonly ComputeShader _shader;
            private readonly int _index;

            internal Kernel(ComputeShader shader, int index)
            {
                _shader = shader;
                _index = index;
            }

            public RWTexture2D Texture(string name)
            {
                return new RWTexture2D((RenderTexture)_shader._bindings[_index + "/" + name]);
            }

            public T[] Buffer<T>(string name) where T : struct
            {
                ComputeBuffer buffer = (ComputeBuffer)_shader._bindings[_index + "/" + name];
                T[] data = new T[buffer.count];
                buffer.GetData(data);
                return data;
            }

            public float Float(string name)
            {
                return (float)_shader._bindings[name];
            }
        }
    }

    // A render texture's red channel as a kernel reads and writes it, texel by texel or a row at a
    // time; writes outside it are dropped.
    public readonly struct RWTexture2D
    {
        private readonly RenderTexture _texture;

        internal RWTexture2D(RenderTexture texture)
        {
            _texture = texture;
        }

        public float this[int x, int y]
        {
            get { return _texture.Pixel(x, y).r; }
            set
            {
                Span<float> row = Row(y);
                if (x >= 0 && x < row.Length)
                {
                    row[x] = value;
                }
            }
        }

        public Span<float> Row(int y)
        {
            return _texture.Row(y);
        }
    }
}
