// Stand-in for the Input System's UnityEngine.InputSystem.Utilities.ReadOnlyArray<T>: a read-only
// view of an array, as the Input System hands out its maps, actions, bindings and controls.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        private readonly TValue[] _array;

        public ReadOnlyArray(TValue[] array)
        {
            _array = array ?? new TValue[0];
        }

        public int Count
        {
            get { return _array.Length; }
        }

        public TValue this[int index]
        {
            get { return _array[index]; }
        }

        public IEnumerator<TValue> GetEnumerator()
        {
            return ((IEnumerable<TValue>)_array).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
