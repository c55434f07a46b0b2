/*
 * Moves a child sound emitter to the nearest active texture area around a raycast hit. It uses the
 * inherited circle scan with the configured radii.
 */
using UnityEngine;

namespace MELRONIA{
    public class TextureScannerCircle:TextureScanner
    {
        public int[] scansRadius;
        private Transform soundEmitter;
        private AudioSourceBase audioSourceBase;

        public void Start()
        {
            soundEmitter = transform.Find("Emitter");
            // Start requires a child named "Emitter" with an AudioSourceBase, and switches it to
            // following a target position.
            audioSourceBase = soundEmitter.GetComponent<AudioSourceBase>();
            audioSourceBase.audioSource.followingTarget = true;
        }

        public void Actualise(Vector3 rayCastHit, float offset_y)
        {
            Vector3 soundPosition=Vector3.zero;
            // When the scan finds nothing, the emitter's target is left where it was. When it
            // succeeds, the height comes from the caller.
            if (GetCircleScanPosition(rayCastHit, scansRadius, ref soundPosition))
            {
                soundPosition.y = offset_y;
                audioSourceBase.audioSource.targetPosition = soundPosition;
            }
        }
    }
}
