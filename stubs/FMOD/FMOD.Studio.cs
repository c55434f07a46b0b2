// Stand-in for the FMOD Studio API (namespace FMOD.Studio) as the game calls it: global
// parameters, event descriptions and event instances. Audio is a device that is not here: an
// instance keeps what is started, stopped and set on it, and its callbacks fire from the studio
// update (run by FMODUnity.RuntimeManager each frame), as FMOD fires them. No banks are read,
// so every event path resolves and an event plays until it is stopped; an event whose callback
// asks for a programmer sound ends once the sound is given (nothing is decoded, so it has no length).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using FMOD;

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    public enum LOADING_STATE
    {
        UNLOADING,
        UNLOADED,
        LOADING,
        LOADED,
        ERROR
    }

    [Flags]
    public enum EVENT_CALLBACK_TYPE : uint
    {
        DESTROYED = 0x00000002,
        STARTED = 0x00000008,
        RESTARTED = 0x00000010,
        STOPPED = 0x00000020,
        CREATE_PROGRAMMER_SOUND = 0x00000080,
        DESTROY_PROGRAMMER_SOUND = 0x00000100,
        SOUND_PLAYED = 0x00002000,
        ALL = 0xFFFFFFFF
    }

    public delegate RESULT EVENT_CALLBACK(EVENT_CALLBACK_TYPE type, IntPtr _event, IntPtr parameters);

    public struct PROGRAMMER_SOUND_PROPERTIES
    {
        public IntPtr sound;
        public int subsoundIndex;
    }

    public struct SOUND_INFO
    {
        public IntPtr name_or_data;
        public MODE mode;
        public CREATESOUNDEXINFO exinfo;
        public int subsoundindex;
    }

    /// <summary>
    /// The studio system: global parameters keep the value last set. No audio table is loaded,
    /// so no sound key is found.
    /// </summary>
    public struct System
    {
        private static readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT getParameterByName(string name, out float value)
        {
            bool found = parameters.TryGetValue(name, out value);
            return found ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }

        public RESULT getSoundInfo(string key, out SOUND_INFO info)
        {
            info = new SOUND_INFO();
            return RESULT.ERR_EVENT_NOTFOUND;
        }

        /// <summary>The global parameters as last set (the options' volumes among them).</summary>
        internal static Dictionary<string, float> GlobalParameters()
        {
            return new Dictionary<string, float>(parameters);
        }

        internal void update()
        {
            EventInstance.Update();
        }

        /// <summary>Shuts the system down: every instance, parameter and sample load is gone.</summary>
        internal void release()
        {
            parameters.Clear();
            EventInstance.ReleaseAll();
            EventDescription.ReleaseAll();
        }
    }

    /// <summary>
    /// An event as the banks would describe it. No banks are here, so each event has FMOD
    /// Studio's defaults for a new 3D event: a spatializer with a maximum distance of 20.
    /// </summary>
    public struct EventDescription
    {
        private const float DefaultMaximumDistance = 20f;
        private static readonly HashSet<string> sampleDataLoaded = new HashSet<string>();

        private readonly string path;

        internal EventDescription(string path)
        {
            this.path = path;
        }

        internal static void ReleaseAll()
        {
            sampleDataLoaded.Clear();
        }

        public RESULT getMaximumDistance(out float distance)
        {
            distance = DefaultMaximumDistance;
            return RESULT.OK;
        }

        public RESULT is3D(out bool is3D)
        {
            is3D = true;
            return RESULT.OK;
        }

        public RESULT getSampleLoadingState(out LOADING_STATE state)
        {
            state = sampleDataLoaded.Contains(path) ? LOADING_STATE.LOADED : LOADING_STATE.UNLOADED;
            return RESULT.OK;
        }

        public RESULT loadSampleData()
        {
            sampleDataLoaded.Add(path);
            return RESULT.OK;
        }

        public RESULT createInstance(out EventInstance instance)
        {
            instance = EventInstance.Create(path);
            return RESULT.OK;
        }
    }

    /// <summary>
    /// A handle to one playing (or stopped) event. The state lives in the studio system, so
    /// copies of the handle and a handle rebuilt from its pointer reach the same instance.
    /// Calls may come from the garbage collector's thread (the game stops sounds in finalizers),
    /// so the state is locked as FMOD's own API is thread-safe.
    /// </summary>
    public struct EventInstance
    {
        private class State
        {
            public string path;
            public bool playing;
            public bool released;
            public float volume = 1f;
            public ATTRIBUTES_3D attributes;
            public IntPtr userData;
            public EVENT_CALLBACK callback;
            public EVENT_CALLBACK_TYPE callbackMask;
            public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        }

        private static readonly object gate = new object();
        private static readonly Dictionary<IntPtr, State> states = new Dictionary<IntPtr, State>();
        private static readonly List<KeyValuePair<IntPtr, EVENT_CALLBACK_TYPE>> pending = new List<KeyValuePair<IntPtr, EVENT_CALLBACK_TYPE>>();
        private static readonly Dictionary<string, State> lastOfPath = new Dictionary<string, State>();
        private static int nextHandle;

        /// <summary>The path of every event started, in order.</summary>
        internal static readonly List<string> Started = new List<string>();

        public IntPtr handle;

        public EventInstance(IntPtr ptr)
        {
            handle = ptr;
        }

        internal static EventInstance Create(string path)
        {
            lock (gate)
            {
                var instance = new EventInstance(new IntPtr(++nextHandle));
                states[instance.handle] = new State { path = path };
                lastOfPath[path] = states[instance.handle];
                return instance;
            }
        }

        internal static void ReleaseAll()
        {
            lock (gate)
            {
                states.Clear();
                pending.Clear();
                lastOfPath.Clear();
                Started.Clear();
            }
        }

        /// <summary>Each playing instance: its path, volume and parameters.</summary>
        internal static List<(string path, float volume, Dictionary<string, float> parameters)> PlayingEvents()
        {
            lock (gate)
            {
                return states.Values.Where(s => s.playing).Select(s => (s.path, s.volume, new Dictionary<string, float>(s.parameters))).ToList();
            }
        }

        /// <summary>The parameters set on the last instance created for that path (empty if none).</summary>
        internal static Dictionary<string, float> LastParameters(string path)
        {
            lock (gate)
            {
                return lastOfPath.TryGetValue(path, out State state) ? new Dictionary<string, float>(state.parameters) : new Dictionary<string, float>();
            }
        }

        private State Find()
        {
            states.TryGetValue(handle, out State state);
            return state;
        }

        public RESULT start()
        {
            lock (gate)
            {
                State state = Find();
                if (state == null) return RESULT.ERR_INVALID_HANDLE;
                pending.Add(new KeyValuePair<IntPtr, EVENT_CALLBACK_TYPE>(handle, state.playing ? EVENT_CALLBACK_TYPE.RESTARTED : EVENT_CALLBACK_TYPE.STARTED));
                if ((state.callbackMask & EVENT_CALLBACK_TYPE.CREATE_PROGRAMMER_SOUND) != 0)
                    pending.Add(new KeyValuePair<IntPtr, EVENT_CALLBACK_TYPE>(handle, EVENT_CALLBACK_TYPE.CREATE_PROGRAMMER_SOUND));
                state.playing = true;
                Started.Add(state.path);
                return RESULT.OK;
            }
        }

        public RESULT stop(STOP_MODE mode)
        {
            lock (gate)
            {
                State state = Find();
                if (state == null) return RESULT.ERR_INVALID_HANDLE;
                if (state.playing)
                {
                    state.playing = false;
                    pending.Add(new KeyValuePair<IntPtr, EVENT_CALLBACK_TYPE>(handle, EVENT_CALLBACK_TYPE.STOPPED));
                    if (state.released) pending.Add(new KeyValuePair<IntPtr, EVENT_CALLBACK_TYPE>(handle, EVENT_CALLBACK_TYPE.DESTROYED));
                }
                return RESULT.OK;
            }
        }

        /// <summary>
        /// Marks the instance to be destroyed once it has stopped (at once if it is not playing).
        /// </summary>
        public RESULT release()
        {
            lock (gate)
            {
                State state = Find();
                if (state == null || state.released) return RESULT.ERR_INVALID_HANDLE;
                state.released = true;
                if (!state.playing) pending.Add(new KeyValuePair<IntPtr, EVENT_CALLBACK_TYPE>(handle, EVENT_CALLBACK_TYPE.DESTROYED));
                return RESULT.OK;
            }
        }

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            lock (gate)
            {
                State state = Find();
                if (state == null) return RESULT.ERR_INVALID_HANDLE;
                state.parameters[name] = value;
                return RESULT.OK;
            }
        }

        public RESULT setVolume(float volume)
        {
            lock (gate)
            {
                State state = Find();
                if (state == null) return RESULT.ERR_INVALID_HANDLE;
                state.volume = volume;
                return RESULT.OK;
            }
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            lock (gate)
            {
                State state = Find();
                if (state == null) return RESULT.ERR_INVALID_HANDLE;
                state.attributes = attributes;
                return RESULT.OK;
            }
        }

        public RESULT setUserData(IntPtr userdata)
        {
            lock (gate)
            {
                State state = Find();
                if (state == null) return RESULT.ERR_INVALID_HANDLE;
                state.userData = userdata;
                return RESULT.OK;
            }
        }

        public RESULT getUserData(out IntPtr userdata)
        {
            lock (gate)
            {
                State state = Find();
                userdata = state == null ? IntPtr.Zero : state.userData;
                return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
            }
        }

        public RESULT setCallback(EVENT_CALLBACK callback, EVENT_CALLBACK_TYPE callbackmask = EVENT_CALLBACK_TYPE.ALL)
        {
            lock (gate)
            {
                State state = Find();
                if (state == null) return RESULT.ERR_INVALID_HANDLE;
                state.callback = callback;
                state.callbackMask = callbackmask;
                return RESULT.OK;
            }
        }

        public void clearHandle()
        {
            handle = IntPtr.Zero;
        }

        /// <summary>
        /// The studio update: fires the callbacks queued since the last update, in order, and
        /// forgets each instance once its DESTROYED callback has run.
        /// </summary>
        internal static void Update()
        {
            List<KeyValuePair<IntPtr, EVENT_CALLBACK_TYPE>> due;
            lock (gate)
            {
                due = new List<KeyValuePair<IntPtr, EVENT_CALLBACK_TYPE>>(pending);
                pending.Clear();
            }
            foreach (var item in due)
            {
                State state;
                lock (gate)
                {
                    states.TryGetValue(item.Key, out state);
                }
                if (state == null) continue;
                if (item.Value == EVENT_CALLBACK_TYPE.CREATE_PROGRAMMER_SOUND)
                {
                    PlayProgrammerSound(state, item.Key);
                    continue;
                }
                if (state.callback != null && (state.callbackMask & item.Value) != 0)
                    state.callback(item.Value, item.Key, IntPtr.Zero);
                if (item.Value == EVENT_CALLBACK_TYPE.DESTROYED)
                {
                    lock (gate)
                    {
                        states.Remove(item.Key);
                    }
                }
            }
        }

        /// <summary>
        /// An event with a programmer instrument asks its callback for the sound, plays it and
        /// ends. Nothing is decoded here, so a sound has no length: the event stops at once
        /// (after DESTROY_PROGRAMMER_SOUND when a sound was given).
        /// </summary>
        private static void PlayProgrammerSound(State state, IntPtr handle)
        {
            IntPtr properties = Marshal.AllocHGlobal(Marshal.SizeOf<PROGRAMMER_SOUND_PROPERTIES>());
            try
            {
                Marshal.StructureToPtr(new PROGRAMMER_SOUND_PROPERTIES(), properties, false);
                state.callback(EVENT_CALLBACK_TYPE.CREATE_PROGRAMMER_SOUND, handle, properties);
                if (Marshal.PtrToStructure<PROGRAMMER_SOUND_PROPERTIES>(properties).sound != IntPtr.Zero && (state.callbackMask & EVENT_CALLBACK_TYPE.DESTROY_PROGRAMMER_SOUND) != 0)
                    state.callback(EVENT_CALLBACK_TYPE.DESTROY_PROGRAMMER_SOUND, handle, properties);
            }
            finally
            {
                Marshal.FreeHGlobal(properties);
            }
            new EventInstance(handle).stop(STOP_MODE.IMMEDIATE);
        }
    }
}
