// Stand-in for Unity's Unity.Collections.NativeArray<T>, Allocator and ReadOnlyAttribute, and
// Unity.Collections.LowLevel.Unsafe.UnsafeUtility: here the array's storage is a managed array.
// Copies of a NativeArray share its storage, as copies of the real struct share its memory.
using System;

namespace Unity.Collections
{
    public enum Allocator
    {
        Invalid = 0,
        None = 1,
        Temp = 2,
        TempJob = 3,
        Persistent = 4
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute
    {
    }

    public struct NativeArray<T> where T : struct
    {
        private T[] _items;

        public NativeArray(int length, Allocator allocator)
        {
            _items = new T[length];
        }

        public NativeArray(T[] array, Allocator allocator)
        {
            _items = (T[])array.Clone();
        }

        public int Length
        {
            get { return _items.Length; }
        }

        public T this[int index]
        {
            get { return _items[index]; }
            set { _items[index] = value; }
        }

        public static void Copy(NativeArray<T> src, int srcIndex, NativeArray<T> dst, int dstIndex, int length)
        {
            Array.Copy(src._items, srcIndex, dst._items, dstIndex, length);
        }

        public T[] ToArray()
        {
            return (T[])_items.Clone();
        }
    }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    public static class UnsafeUtility
    {
        public static int SizeOf<T>() where T : struct
        {
            return System.Runtime.CompilerServices.Unsafe.SizeOf<T>();
        }
    }
}
