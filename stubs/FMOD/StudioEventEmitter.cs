// Stand-in for FMOD for Unity's FMODUnity.StudioEventEmitter (with EmitterGameEvent and
// ParamRef) and FMODUnity.StudioParameterTrigger: the emitter component plays its event on the
// game event chosen as PlayEvent and stops it on StopEvent, with its parameters set at play.
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public enum EmitterGameEvent
    {
        None,
        ObjectStart,
        ObjectDestroy
    }

    [System.Serializable]
    public class ParamRef
    {
        public string Name;
        public float Value;
    }

    public class StudioEventEmitter : MonoBehaviour
    {
        public string Event = "";
        public EmitterGameEvent PlayEvent = EmitterGameEvent.None;
        public EmitterGameEvent StopEvent = EmitterGameEvent.None;
        public ParamRef[] Params = new ParamRef[0];

        private EventInstance instance;

        private void Start()
        {
            HandleGameEvent(EmitterGameEvent.ObjectStart);
        }

        private void OnDestroy()
        {
            HandleGameEvent(EmitterGameEvent.ObjectDestroy);
        }

        private void HandleGameEvent(EmitterGameEvent gameEvent)
        {
            if (PlayEvent == gameEvent) Play();
            if (StopEvent == gameEvent) Stop();
        }

        private void Play()
        {
            if (string.IsNullOrEmpty(Event)) return;
            instance = RuntimeManager.CreateInstance(Event);
            foreach (ParamRef param in Params)
                instance.setParameterByName(param.Name, param.Value);
            RuntimeManager.AttachInstanceToGameObject(instance, transform);
            instance.start();
        }

        private void Stop()
        {
            instance.stop(STOP_MODE.ALLOWFADEOUT);
            instance.release();
            instance.clearHandle();
        }
    }

    public class StudioParameterTrigger : MonoBehaviour
    {
    }
}
