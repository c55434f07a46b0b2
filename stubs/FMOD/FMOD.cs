// Stand-in for the FMOD Core API (namespace FMOD) as the game calls it: result codes, sound
// modes, 3D attributes and the core system's createSound. Audio is a device that is not here:
// a sound is a handle to the file that was asked for, and nothing is heard.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_FILE_NOTFOUND,
        ERR_INVALID_HANDLE,
        ERR_EVENT_NOTFOUND
    }

    [Flags]
    public enum MODE : uint
    {
        DEFAULT = 0x00000000,
        LOOP_NORMAL = 0x00000002,
        CREATECOMPRESSEDSAMPLE = 0x00000200,
        NONBLOCKING = 0x00010000
    }

    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }

    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
    }

    public struct CREATESOUNDEXINFO
    {
    }

    public struct Sound
    {
        private static int nextHandle;

        public IntPtr handle;

        public Sound(IntPtr ptr)
        {
            handle = ptr;
        }

        internal static Sound Open()
        {
            return new Sound(new IntPtr(++nextHandle));
        }

        public RESULT release()
        {
            handle = IntPtr.Zero;
            return RESULT.OK;
        }
    }

    /// <summary>
    /// The core system. A sound can be created from a file that exists; nothing is decoded.
    /// </summary>
    public struct System
    {
        public RESULT createSound(string name, MODE mode, out Sound sound)
        {
            sound = File.Exists(name) ? Sound.Open() : new Sound();
            return sound.handle == IntPtr.Zero ? RESULT.ERR_FILE_NOTFOUND : RESULT.OK;
        }

        public RESULT createSound(IntPtr name_or_data, MODE mode, ref CREATESOUNDEXINFO exinfo, out Sound sound)
        {
            return createSound(Marshal.PtrToStringUTF8(name_or_data), mode, out sound);
        }
    }
}
