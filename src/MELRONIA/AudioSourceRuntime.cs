/*
 * Drives every persistent AudioSource each frame: it starts 3D sources that came into camera
 * range, stops playing ones that left it, and eases following sources toward their targets. The
 * three queries are built once in Awake but are deferred LINQ, so each foreach in Update
 * re-filters the current contents of the shared list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MELRONIA
{
    public class AudioSourceRuntime : MonoBehaviour
    {
        IEnumerable<AudioSource> AS_StoppedInRange;
        IEnumerable<AudioSource> AS_PlayingOutOfRange;
        IEnumerable<AudioSource> AS_NeedToMove;

        private void Awake()
        {
            AS_StoppedInRange = AudioSource.audioSources.Where(x => !x.IsPlaying() && x.is3D && x.InRange());
            AS_PlayingOutOfRange = AudioSource.audioSources.Where(x => x.IsPlaying() && x.is3D && x.OutOfRange());
            AS_NeedToMove = AudioSource.audioSources.Where(x => x.NeedToMove());
        }
        private void OnDestroy()
        {
            // Empties the shared static list, which otherwise outlives this component. The nulled
            // queries make Update skip its loops.
            AudioSource.audioSources.Clear();
            AS_StoppedInRange = null;
            AS_PlayingOutOfRange = null;
            AS_NeedToMove = null;
        }

        private void Update()
        {
            // A source whose object is destroyed is stopped and dropped: the list keeps it from
            // ever being collected, so its finalizer would not run.
            AudioSource.audioSources.FindAll(x => x.attachedObject == null).ForEach(x => { x.Stop(); AudioSource.audioSources.Remove(x); });
            // A source started in this pass is in range, so the stop pass that follows in the same
            // frame does not stop it.
            if (AS_StoppedInRange != null)
                foreach (AudioSource audioSource in AS_StoppedInRange)
                    audioSource.Play();
            if (AS_PlayingOutOfRange != null)
                foreach (AudioSource audioSource in AS_PlayingOutOfRange)
                    audioSource.Stop();
            if (AS_NeedToMove != null)
                foreach (AudioSource audioSource in AS_NeedToMove)
                    audioSource.MoveAttachedObject();
            
        }
    }
}
