/*
 * Plays an FMOD event at this object's position whenever the VisualEffect fires an output event,
 * in the editor as well. With distanceFilter set, the sound goes through AudioSource.OneShot,
 * which drops it beyond the event's maximum distance plus the margin; otherwise FMOD plays it with
 * no check.
 */
using UnityEngine;
using UnityEngine.VFX.Utility;
using UnityEngine.VFX;

namespace MELRONIA
{
    [RequireComponent(typeof(VisualEffect))]
    public class AudioSourceVFXOutputEvent : VFXOutputEventAbstractHandler
    {
        [FMODUnity.EventRef] public string eventPath;
        [Tooltip("S'il est trop loin, le son ne sera pas joué.")] public bool distanceFilter = true;

        public override bool canExecuteInEditor => true;

        public override void OnVFXOutputEvent(VFXEventAttribute eventAttribute)
        {
            if (distanceFilter)
            {
                AudioSource.OneShot.Play(eventPath, transform.position);
                return;
            }
            FMODUnity.RuntimeManager.PlayOneShot(eventPath, transform.position);
                return;
        }
    }
}
