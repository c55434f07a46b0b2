// Stand-in for the InstaLOD plugin's NativeBool: a one-byte boolean for data handed to native code.
using System;

namespace InstaLOD
{
    [Serializable]
    public struct NativeBool
    {
    }
}
