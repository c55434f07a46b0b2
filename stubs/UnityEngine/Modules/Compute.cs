// Stand-in for Unity's GPU compute API (UnityEngine.ComputeShader, ComputeBuffer, ComputeBufferType,
// ComputeBufferMode). There is no GPU and the kernels' shader code is not part of the game's
// scripts: a buffer keeps the data written to it, a shader keeps its kernel names and bindings, and
// Dispatch runs nothing.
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
        }
    }
}
