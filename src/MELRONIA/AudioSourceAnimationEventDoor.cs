/*
 * Plays a door's opening and closing FMOD events from animation events on this object. Open and
 * Close each start a one-shot copy, and Opened and Closed set Generic/StartEnd to 1 on the
 * instance that source created last. Both sources are initialized non-persistent, so
 * AudioSourceRuntime leaves them alone.
 */
using UnityEngine;

namespace MELRONIA
{
    public class AudioSourceAnimationEventDoor : MonoBehaviour
    {

        public AudioSource audioSourceOpenDoor;
        public AudioSource audioSourceCloseDoor;

        private void Awake()
        {
            audioSourceOpenDoor.Init(this.gameObject, false);
            audioSourceCloseDoor.Init(this.gameObject, false);
        }

        private void OnDrawGizmosSelected()
        {
            audioSourceOpenDoor.GetGizmos(transform.position);
            audioSourceCloseDoor.GetGizmos(transform.position);
        }

        public void Open()
        {
            audioSourceOpenDoor.Play(true);
        }
        public void Opened()
        {
            audioSourceOpenDoor.SetParameter(new AudioSource.Parameter("parameter:/Generic/StartEnd", 1));
        }

        public void Close()
        {
            audioSourceCloseDoor.Play(true);
        }
        public void Closed()
        {
            audioSourceCloseDoor.SetParameter(new AudioSource.Parameter("parameter:/Generic/StartEnd", 1));
        }
    }
}
