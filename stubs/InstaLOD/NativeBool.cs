// Stand-in for the InstaLOD plugin's NativeBool: a one-byte boolean for data handed to native code.
using System;

namespace InstaLOD
{
    [Serializable]
    public struct NativeBool
    {
        private byte value;

        public static implicit operator bool(NativeBool b)
        {
            return b.value != 0;
        }

        public static implicit operator NativeBool(bool b)
        {
            return new NativeBool { value = (byte)(b ? 1 : 0) };
        }
    }
}
