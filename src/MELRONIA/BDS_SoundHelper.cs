/*
 * Small FMOD helpers: a static thunder one-shot, components that start or tune event instances
 * from animation events or camera-data changes, an editor gizmo that draws two spheres, and an
 * audio listener that follows the camera. FMOD_PlayOneShotWithParameter keeps the last instance it
 * created, so later Stop or parameter calls reach only that one.
 */
using FMODUnity;
using UnityEngine;

namespace MELRONIA
{
    public static class AS_Events
    {
        #region Orage
        public static void Thunder(Vector3 position, bool vertical)
        {
			// Only vertical strikes make a sound, played at the given position.
			if (!vertical) return;
			RuntimeManager.PlayOneShot("event:/Environments/IO/Thunder", position);
        }
        #endregion
    }

    public class AS_InteriorExterior : MonoBehaviour
    {
        [EventRef]
        public string enventPath = "";

        private FMOD.Studio.EventInstance _instance;

        private void OnEnable()
        {
            // Subscribes to CameraInsideStation changes; OnDisable removes the same handler.
            Singleton<MimeRia.Camera.CameraData>.Access.CameraInsideStation.RegisterEvent(InStation);
        }

        private void OnDisable()
        {
            Singleton<MimeRia.Camera.CameraData>.Access.CameraInsideStation.UnRegisterEvent(InStation);
        }

        private void Start()
        {
            // Started once and released, so FMOD destroys it when it stops; InStation only changes
            // its volume parameter.
            _instance = RuntimeManager.CreateInstance(enventPath);
            _instance.start();
            _instance.release();
        }

        public void InStation(float newValue,float oldValue)
        {
            // Volume is 1 only when the new value is exactly 1; any other value gives 0.
            _instance.setParameterByName("parameter:/Generic/Volume", (newValue == 1? 1 : 0));
        }
    }

    public class AS_GismoHepler : MonoBehaviour
    {
        [Header("Explications")]
        [Tooltip("Ce script n'a aucun effets et ne sert qu'a trouver les valeurs d'aténuations pour les utiliser dans FMOD")]

        #region GISMOS HELPER
        [Range(0f, 100f)]
        [InspectorName("3D Attenuation")]
        public Vector2 _attenuation = new Vector2(0f, 0f);

        /// <summary>
        /// When selected, the two _attenuation values are drawn as sphere radii: x in magenta, y in
        /// white.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawWireSphere(transform.position, _attenuation.x);
            Gizmos.color = Color.white;
            Gizmos.DrawWireSphere(transform.position, _attenuation.y);
        }

        private void OnDrawGizmos()
        {
            Gizmos.DrawIcon(transform.position, "FMOD/FMODEmitter.tiff");
        }
        #endregion
    }

    public class AS_PlayFromAnimationEvent : MonoBehaviour
    {
        [Header("Options de debugage (dans la console)")]
        public bool _debugMode;

        public FMOD_PlayOneShotWithParameter _instance;
        public void Play()
        {
            // Each call creates a new instance attached to this transform.
            _instance.Play(transform);

            if (_debugMode)
                Debug.Log("AS_PlayFromAnimationEvent.Play();");
        }
    }

    public class AS_PlayFromAnimationEventDoor : MonoBehaviour
    {
        [Header("Options de debugage (dans la console)")]
        public bool _debugMode;

        public FMOD_PlayOneShotWithParameter _instanceOpenDoor;
        public FMOD_PlayOneShotWithParameter _instanceCloseDoor;
        public void Open()
        {
            _instanceOpenDoor.Play(transform);

            if (_debugMode)
                Debug.Log("AS_PlayFromAnimationEventDoor.Open();");
        }
        public void Opened()
        {
            // Acts on the instance from the latest Open, so Opened has to follow Open.
            _instanceOpenDoor.setParameterByName("parameter:/Generic/StartEnd", 1);

            if (_debugMode)
                Debug.Log("AS_PlayFromAnimationEventDoor.Opened();");
        }
        public void Close()
        {
            _instanceCloseDoor.Play(transform);

            if (_debugMode)
                Debug.Log("AS_PlayFromAnimationEventDoor.Close();");
        }
        public void Closed()
        {
            // Acts on the instance from the latest Close, so Closed has to follow Close.
            _instanceCloseDoor.setParameterByName("parameter:/Generic/StartEnd", 1f);

            if (_debugMode)
                Debug.Log("AS_PlayFromAnimationEventDoor.Closed();");
        }
    }

    public class AS_PlayFromAnimationEventPlayOneShots : MonoBehaviour
    {
        [Header("Options de debugage (dans la console)")]
        public bool _debug;
        [CenteredHeader("Explications")]
        // Ce script permet de définir le nom de l'event dans chaque fonctions appelées depuis un animation event.
        public void PlayOneShot(string eventPath)
        {
            if (_debug)
                Debug.Log("AS_PlayFromAnimationEventPlayOneShots.PlayOneShot('" + eventPath + "');");

            RuntimeManager.PlayOneShot(eventPath);
        }

        public void PlayOneShotAttached(string eventPath)
        {
            if (_debug)
                Debug.Log("AS_PlayFromAnimationEventPlayOneShots.PlayOneShotAttached('" + eventPath + "');");

            // The sound is attached to this GameObject, unlike PlayOneShot above.
            RuntimeManager.PlayOneShotAttached(eventPath, gameObject);
        }
    }

    [System.Serializable]
    public class FMOD_PlayOneShotWithParameter
    {
        [EventRef]
        public string _eventPath;

        /// <summary>
        /// Only the latest instance is kept; Stop and setParameterByName reach that one, and
        /// earlier instances play on untouched.
        /// </summary>
        FMOD.Studio.EventInstance _instance;
        public void Play(Transform transform)
        {
            _instance = RuntimeManager.CreateInstance(_eventPath);
            RuntimeManager.AttachInstanceToGameObject(_instance, transform);
            _instance.start();
            // Released right after start, so FMOD frees it once it ends, while the handle stays
            // stored for later calls.
            _instance.release();
        }
        public void Stop()
        {
            _instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }

        public void setParameterByName(string parameter,float value)
        {
            _instance.setParameterByName(parameter, value);
        }

        /// <summary>
        /// Runs when the garbage collector finalizes this object and fades out the last instance.
        /// </summary>
        ~FMOD_PlayOneShotWithParameter() 
        {
            _instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
    }

    public class ListenerController : MonoBehaviour
    {
        /// <summary>
        /// CameraData singleton fetched in Awake, before OnEnable uses it.
        /// </summary>
        private MimeRia.Camera.CameraData ModelCam;

        #region Listener Behaviour
        private void Awake()
        {
            ModelCam = Singleton<MimeRia.Camera.CameraData>.Access;
        }
        private void OnEnable()
        {
            // Position follows SphCam, and rotation copies Camera.main's whenever Phi or Theta
            // changes.
            ModelCam.SphCam.RegisterEvent(RefreshListener);
            ModelCam.Phi.RegisterEvent(RefreshRotation);
            ModelCam.Theta.RegisterEvent(RefreshRotation);
        }

        private void OnDisable()
        {
            ModelCam.SphCam.UnRegisterEvent(RefreshListener);
        }

        private void OnDestroy()
        {
            ModelCam.SphCam.UnRegisterEvent(RefreshListener);
            ModelCam.Phi.UnRegisterEvent(RefreshRotation);
            ModelCam.Theta.UnRegisterEvent(RefreshRotation);
        }

        private void RefreshListener(Vector3 newValue, Vector3 oldValue)
        {
            // Reads SphCam.Value rather than the newValue argument.
            transform.position = ModelCam.SphCam.Value;
        }

        private void RefreshRotation(float value, float old = 0f)
        {
            transform.rotation = Camera.main.transform.rotation;
        }

        [EasyButtons.Button]
        public void ActivateCameraCollider(bool value)
        {
            transform.GetChild(0).gameObject.SetActive(true);
        }
        #endregion
    }

}
