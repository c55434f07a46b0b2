// Stand-in for FMOD for Unity's FMODUnity.RuntimeManager: the component that owns the studio
// system. Like the real one it lives on a hidden GameObject kept across scenes, created on first
// use; each frame it moves attached instances with their transforms and runs the studio update
// (which fires event callbacks); destroyed (a new run of the host), it releases the system and
// all it kept. Banks are only names here: loading one makes it loaded at once.
// Played, Playing, PlayingEvents, Parameters and GlobalParameters are the stand-in's own read-outs of what the device was asked
// to play.
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public class RuntimeManager : MonoBehaviour
    {
        private class Attachment
        {
            public EventInstance instance;
            public Transform transform;
        }

        private static RuntimeManager current;
        private static readonly HashSet<string> loadedBanks = new HashSet<string>();
        private readonly List<Attachment> attachments = new List<Attachment>();

        private static RuntimeManager Instance
        {
            get
            {
                if (current == null)
                {
                    var go = new GameObject("FMOD.UnityIntegration.RuntimeManager");
                    DontDestroyOnLoad(go);
                    current = go.AddComponent<RuntimeManager>();
                }
                return current;
            }
        }

        public static FMOD.Studio.System StudioSystem
        {
            get
            {
                return Instance.studioSystem;
            }
        }

        public static FMOD.System CoreSystem
        {
            get
            {
                return Instance.coreSystem;
            }
        }

        /// <summary>The path of every event started, in order (stand-in only).</summary>
        public static IReadOnlyList<string> Played
        {
            get
            {
                return EventInstance.Started;
            }
        }

        /// <summary>The paths of the events playing now (stand-in only).</summary>
        public static List<string> Playing
        {
            get
            {
                return EventInstance.PlayingEvents().ConvertAll(e => e.path);
            }
        }

        /// <summary>The events playing now, each with its volume and parameters (stand-in only).</summary>
        public static List<(string path, float volume, Dictionary<string, float> parameters)> PlayingEvents
        {
            get
            {
                return EventInstance.PlayingEvents();
            }
        }

        /// <summary>The global parameters, the options' volumes among them (stand-in only).</summary>
        public static Dictionary<string, float> GlobalParameters
        {
            get
            {
                return FMOD.Studio.System.GlobalParameters();
            }
        }

        /// <summary>The parameters set on the last instance of that event (stand-in only).</summary>
        public static Dictionary<string, float> Parameters(string path)
        {
            return EventInstance.LastParameters(path);
        }

        private FMOD.Studio.System studioSystem;
        private FMOD.System coreSystem;

        public static EventDescription GetEventDescription(string path)
        {
            return new EventDescription(path);
        }

        public static EventInstance CreateInstance(string path)
        {
            GetEventDescription(path).createInstance(out EventInstance newInstance);
            return newInstance;
        }

        public static void PlayOneShot(string path, Vector3 position = new Vector3())
        {
            EventInstance oneShot = CreateInstance(path);
            oneShot.set3DAttributes(RuntimeUtils.To3DAttributes(position));
            oneShot.start();
            oneShot.release();
        }

        public static void PlayOneShotAttached(string path, GameObject gameObject)
        {
            EventInstance oneShot = CreateInstance(path);
            AttachInstanceToGameObject(oneShot, gameObject.transform);
            oneShot.start();
            oneShot.release();
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform)
        {
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform.position));
            Instance.attachments.Add(new Attachment { instance = instance, transform = transform });
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody rigidBody)
        {
            AttachInstanceToGameObject(instance, transform);
        }

        public static bool HasBankLoaded(string loadedBank)
        {
            return loadedBanks.Contains(loadedBank);
        }

        public static void LoadBank(string bankName, bool loadSamples = false)
        {
            loadedBanks.Add(bankName);
        }

        public static void UnloadBank(string bank)
        {
            loadedBanks.Remove(bank);
        }

        public static bool AnyBankLoading()
        {
            return false;
        }

        private void Update()
        {
            // An attachment ends when its object is destroyed or its instance is gone.
            attachments.RemoveAll(a => a.transform == null || a.instance.set3DAttributes(RuntimeUtils.To3DAttributes(a.transform.position)) != FMOD.RESULT.OK);
            studioSystem.update();
        }

        private void OnDestroy()
        {
            loadedBanks.Clear();
            studioSystem.release();
        }
    }
}
