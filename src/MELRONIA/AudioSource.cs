/*
 * Wraps one FMOD Studio event as a serializable, inspector-editable sound tied to a GameObject,
 * and adds a static OneShot helper for fire-and-forget events. Init must run before any other
 * call. It stores the object, caches the event description, reads the event's maximum distance and
 * 3D flag, and starts loading sample data. Play creates an instance attached to the object and
 * Stop tears it down, with isPlaying keeping a tracked sound from being started again while it
 * plays. Persistent sources go into the shared static audioSources list, which AudioSourceRuntime
 * scans every frame to start, stop and move them by their distance to the camera.
 */
using EasyButtons;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MELRONIA
{
    /// <summary>
    /// Inside namespace MELRONIA this name resolves to this class rather than
    /// UnityEngine.AudioSource, because types of the enclosing namespace take precedence over using
    /// directives.
    /// </summary>
    [Serializable] public class AudioSource
    {
        /// <summary>
        /// Init overwrites this from the event description. AudioSourceRuntime only auto-starts and
        /// auto-stops 3D sources, and only 3D sources draw gizmos.
        /// </summary>
        [HideInInspector] public bool is3D = true;
        /// <summary>
        /// Set by each Play call. SetParameter, SetVolume and Stop act on whichever instance Play
        /// created last.
        /// </summary>
        private FMOD.Studio.EventInstance instance;
        private FMOD.Studio.EventDescription description;
        /// <summary>
        /// Added to the event's maximum distance in every range check. With a maximum distance of
        /// 20, a source counts as out of range only beyond 22 units from the camera.
        /// </summary>
        private const float maxDistanceMargin = 2;
        [FMODUnity.EventRef] public string eventPath;
        [HideInInspector] public bool followingTarget;
        [HideInInspector] public bool persistent;
        /// <summary>
        /// Init reads this from the event description; it stays 0 until then.
        /// </summary>
        [HideInInspector] public float maxDistance;
        [HideInInspector] public bool isPlaying;
        /// <summary>
        /// MoveAttachedObject eases the object toward this point when followingTarget is set. Init
        /// seeds it with the object's current position, so nothing moves until it is changed.
        /// </summary>
        [HideInInspector] public Vector3 targetPosition;
        [HideInInspector] public GameObject attachedObject;

        /// <summary>
        /// Shared by every instance and read each frame by AudioSourceRuntime. Init adds each
        /// persistent source once, and the finalizer and AudioSourceRuntime remove them.
        /// </summary>
        public static List<AudioSource> audioSources = new List<AudioSource>();

        /// <summary>
        /// A name/value pair handed to FMOD setParameterByName, where path is the full parameter
        /// name such as parameter:/Generic/Volume.
        /// </summary>
        public struct Parameter
        {
            public string path;
            public float value;

            public Parameter(string path, float value)
            {
                this.path = path;
                this.value = value;
            }
        }

        

        public bool IsPlaying()
        {
            return (isPlaying);
        }
         
        public bool InRange()
        {   
            return (!OutOfRange());
        }

        /// <summary>
        /// Measures from the camera data's SphCam position to the attached object, so Init must
        /// have set attachedObject before the first call.
        /// </summary>
        public bool OutOfRange()
        {      
            return (Vector3.Distance(MimeRia.Camera.CameraData.Access.SphCam.Value, GetPosition()) > maxDistance + maxDistanceMargin);
        }

        /// <summary>
        /// True only when followingTarget is set and the object is more than 0.2 units from
        /// targetPosition. The distance is computed before followingTarget is tested, so
        /// attachedObject is read in every case.
        /// </summary>
        public bool NeedToMove()
        {
            return (Vector3.Distance(targetPosition, attachedObject.transform.position) > 0.2f && followingTarget);
        }

        public void MoveAttachedObject()
        {
            // Each call covers 10% of the remaining gap, so a gap of 1 unit becomes 0.9, then
            // 0.81. Called once per frame, the object closes in until NeedToMove's 0.2 threshold
            // stops the calls.
            attachedObject.transform.position = Vector3.Lerp(attachedObject.transform.position, targetPosition, 0.1f);
        }

        public void SetCustomVolume(float value)
        {
            instance.setParameterByName("parameter:/Generic/Volume", value);
        }

        public void SetVolume(float value)
        {
            instance.setVolume(value);
        }

        public void SetParameter(Parameter parameter)
        {
            instance.setParameterByName(parameter.path, parameter.value);
        }

        /// <summary>
        /// Parameters are applied in list order, so if a path appears twice the last value wins.
        /// </summary>
        public void SetParameter(List<Parameter> parameters)
        {
            foreach (Parameter parameter in parameters)
                SetParameter(parameter);
        }

        public Vector3 GetPosition()
        {
            return attachedObject.transform.position;
        }

        //Must be initialized in Awake
        public void Init(GameObject attachedObject, bool persistent = true)
        {
            // The object is stored first because every range, movement and playback call reads it.
            this.persistent = persistent;
            this.attachedObject = attachedObject;
            targetPosition = attachedObject.transform.position;
            isPlaying = false;
            // The Contains check keeps a source from being listed twice if Init runs again.
            if (persistent && !audioSources.Contains(this))
                audioSources.Add(this);

            // The description is kept so that each Play can create a fresh instance from it
            // without another lookup.
            description = FMODUnity.RuntimeManager.GetEventDescription(eventPath);
            // maxDistance and is3D come from the event as authored in FMOD Studio and replace any
            // serialized values.
            description.getMaximumDistance(out maxDistance);
            description.is3D(out is3D);
            FMOD.Studio.LOADING_STATE loadingState;
            description.getSampleLoadingState(out loadingState);
            // Sample data is requested only when it is not already loaded, so a later Play does
            // not have to wait for it.
            if (loadingState != FMOD.Studio.LOADING_STATE.LOADED)
            {
                description.loadSampleData();
            }
        }

        public void Play(bool playOneShot = false)
        {
            // Skips the call beyond maxDistance plus the margin, or while a tracked sound is
            // already playing. One-shot calls ignore isPlaying, so copies can overlap.
            if (OutOfRange() || (IsPlaying() && !playOneShot)) return;
            description.createInstance(out instance);
            // Passing the Rigidbody lets FMOD take the object's velocity as well as its transform.
            // Without one, only the transform is followed.
            if (attachedObject.GetComponent<Rigidbody>() != null)
                FMODUnity.RuntimeManager.AttachInstanceToGameObject(instance, attachedObject.GetComponent<Transform>(), attachedObject.GetComponent<Rigidbody>());
            else
                FMODUnity.RuntimeManager.AttachInstanceToGameObject(instance, attachedObject.GetComponent<Transform>());
            instance.start();
            // A one-shot instance is released right after start, so FMOD frees it when it ends and
            // isPlaying stays false. A tracked instance keeps its handle for Stop.
            if (!playOneShot)
                isPlaying = true;
            else
                instance.release();
        }

        public void Stop()
        {
            // Only Play(false) sets isPlaying, so sounds started as one-shots are not stopped
            // here.
            if (IsPlaying())
            {
                // IMMEDIATE cuts the sound without letting it fade out. The release and
                // clearHandle calls that follow then drop the handle.
                instance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                instance.release();
                instance.clearHandle();
                isPlaying = false;
            }
        }

        /// <summary>
        /// Draws only while a 3D source is playing: a solid yellow marker, a yellow wire sphere at
        /// the event's maximum distance, and a gray one at the out-of-range threshold.
        /// </summary>
        public void GetGizmos(Vector3 position)
        {
            if (is3D && IsPlaying())
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawSphere(position, 1.5f);
                Gizmos.DrawWireSphere(position, maxDistance);
                Gizmos.color = Color.gray;
                Gizmos.DrawWireSphere(position, maxDistance + maxDistanceMargin);
            }
                
        }

        /// <summary>
        /// Stops any tracked sound and removes a persistent source from the shared list before the
        /// object is collected.
        /// </summary>
        ~AudioSource()
        {
            Stop();
            if (persistent && audioSources.Contains(this))
                audioSources.Remove(this);
        }




        /// <summary>
        /// Fire-and-forget playback that needs no Init. Each call looks up the event, applies the
        /// same camera distance check, creates an instance, sets its parameters, starts it and
        /// releases it at once, so FMOD frees it when it ends.
        /// </summary>
        public static class OneShot
        {
            /// <summary>
            /// Looks up the description on every call to read the event's maximum distance, then
            /// adds the same maxDistanceMargin that tracked sources use.
            /// </summary>
            public static bool OutOfRange(string eventPath, Vector3 position)
            {
                FMOD.Studio.EventDescription description = FMODUnity.RuntimeManager.GetEventDescription(eventPath);
                description.getMaximumDistance(out float maxDistance);
                return (Vector3.Distance(MimeRia.Camera.CameraData.Access.SphCam.Value, position) > maxDistance + maxDistanceMargin);
            }

            public static void Play(string path, Vector3 position)
            {
                // An empty list, so every overload funnels into the list version.
                List<Parameter> list = new List<Parameter>();
                Play(path, list, position);
            }

            public static void Play(string path, Parameter parameter, Vector3 position)
            {
                List<Parameter> list = new List<Parameter>();
                list.Add(parameter);
                Play(path, list, position);
            }
            public static void Play(string path, List<Parameter> parameters, Vector3 position)
            {
                if (OutOfRange(path, position)) return;
                FMOD.Studio.EventInstance instance = FMODUnity.RuntimeManager.CreateInstance(path);
                // This overload places the sound once at a fixed point; it does not follow
                // anything afterwards.
                instance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(position));
                foreach (Parameter parameter in parameters)
                    instance.setParameterByName(parameter.path, parameter.value);

                // Parameters are set before start, so the sound begins with them already applied.
                instance.start();
                instance.release();
                instance.clearHandle();
            }

            public static void Play(string path, GameObject gameObj)
            {
                List<Parameter> list = new List<Parameter>();
                Play(path, list, gameObj);
            }

            public static void Play(string path, Parameter parameter, GameObject gameObj)
            {
                List<Parameter> list = new List<Parameter>();
                list.Add(parameter);
                Play(path, list, gameObj);
            }
            /// <summary>
            /// Unlike the position overload, this one attaches the instance to gameObj, so it
            /// follows the object while it lasts. The range check uses the object's position at the
            /// moment of the call.
            /// </summary>
            public static void Play(string path, List<Parameter> parameters, GameObject gameObj)
            {
                if (OutOfRange(path, gameObj.transform.position)) return;
                FMOD.Studio.EventInstance instance = FMODUnity.RuntimeManager.CreateInstance(path);
                if (gameObj.GetComponent<Rigidbody>() != null)
                    FMODUnity.RuntimeManager.AttachInstanceToGameObject(instance, gameObj.GetComponent<Transform>(), gameObj.GetComponent<Rigidbody>());
                else
                    FMODUnity.RuntimeManager.AttachInstanceToGameObject(instance, gameObj.GetComponent<Transform>());
                foreach (Parameter parameter in parameters)
                    instance.setParameterByName(parameter.path, parameter.value);

                instance.start();
                instance.release();
                instance.clearHandle();
            }
        }
    }
}
