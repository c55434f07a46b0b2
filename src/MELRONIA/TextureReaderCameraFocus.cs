/*
 * Lets a moving object, typically the camera focus, drive TextureScannerCircle components below
 * it. A throttled downward raycast finds audio trigger volumes, and each scanner hit is asked to
 * reposition its sound.
 */
using FMODUnity;
using UnityEngine;

namespace MELRONIA {
    public class TextureReaderCameraFocus : MonoBehaviour
    {
        private float updateInterval = 0.15f;
        private float updateReminder = 1f;
        private Vector3 lastPosition;

        public void Update()
        {
            // The countdown only advances on frames where the object moved, so a stationary object
            // never scans.
            if (lastPosition == transform.position) return;

            lastPosition = transform.position;

            // Unscaled time keeps the throttle independent of game speed. The first scan comes
            // after about one second of movement, then one every 0.15 seconds of movement.
            updateReminder -= Time.unscaledDeltaTime;
            if (updateReminder > 0f) return;
            updateReminder = updateInterval;

            // The ray starts one unit above the object, points down without a length limit, and
            // also hits trigger colliders on the Audio Triggers layer.
            RaycastHit[] hits = Physics.RaycastAll(new Ray(transform.position + Vector3.up, Vector3.down), Mathf.Infinity, LayerMask.GetMask("Audio Triggers"), QueryTriggerInteraction.Collide);
            foreach (var hit in hits) GetTextureScannerEnvironment(hit);
        }
        private void GetTextureScannerEnvironment(RaycastHit hit)
        {
            TextureScannerCircle TextureScanner = hit.transform.GetComponent<TextureScannerCircle>();
            if (TextureScanner == null) return;
            TextureScanner.Actualise(hit.point, transform.position.y);
        }
    }
}
