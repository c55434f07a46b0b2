/*
 * Samples a grayscale texture laid over a BoxCollider's local x/z footprint to turn world hit
 * points into values between 0 and 1. PixelPoint does the world-to-pixel mapping and the read for
 * one point. The protected single-pixel helpers scale or round that value for subclasses.
 * GetCircleScanPosition searches rings of points around a hit for the closest "active" pixels,
 * those brighter than 0.5. Awake must have cached the collider before any scan, because every
 * PixelPoint uses it.
 */
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;

namespace MELRONIA
{
    public class TextureScanner : MonoBehaviour
    {
        public Texture2D sdTexture;
        private BoxCollider _collider;

        /// <summary>
        /// Holds one sample: its world position, its pixel coordinates, the clamped value, and
        /// whether that value counts as active.
        /// </summary>
        public struct PixelPoint
        {
            public readonly Texture2D sdTexture;
            public readonly BoxCollider collider;
            public float angle;
            public int x, y;
            public Vector2 worldPositionV2;
            public Vector3 worldPositionV3;
            public float value;
            public bool active;

            public PixelPoint(Texture2D sdTexture, BoxCollider collider, Vector3 rayCastHit, float angle = 0)
            {
                this.sdTexture = sdTexture;
                this.collider = collider;
                this.angle = angle;

                this.worldPositionV2 = new Vector2(rayCastHit.x, rayCastHit.z);
                this.worldPositionV3 = rayCastHit;

                // Works in the collider's local space so that its rotation, position and scale are
                // taken into account.
                Vector3 localHitPositionPrevious = collider.transform.InverseTransformPoint(rayCastHit);

                // A non-zero angle shifts the sample by one unit toward (sin, cos) on x/z, in both
                // local and world coordinates. For example, 90° adds 1 to x.
                if (angle != 0)
                {
                    float cos = Mathf.Cos(angle * Mathf.Deg2Rad);
                    float sin = Mathf.Sin(angle * Mathf.Deg2Rad);
                    float z = cos;
                    float x = sin;
                    localHitPositionPrevious.x += x;
                    localHitPositionPrevious.z += z;
                    this.worldPositionV2.x += x;
                    this.worldPositionV2.y += z;
                        this.worldPositionV3.x += x;
                        this.worldPositionV3.z += z;
                }

                // Local position becomes a fraction of the box size, then a pixel index. With
                // width 256, size 10 and local x -2.5: -0.25·256 - 128 = -192.
                this.x = Mathf.RoundToInt((localHitPositionPrevious.x / collider.size.x) * sdTexture.width - sdTexture.width / 2);
                this.y = Mathf.RoundToInt((localHitPositionPrevious.z / collider.size.z) * sdTexture.height - sdTexture.height / 2);

                // The pixel is read only when the negated indices fall within 0..width and
                // 0..height. Otherwise the value is 0, and it is then clamped to 0..1.
                this.value = ((-this.x) <= sdTexture.width && (-this.x) >= 0 && (-this.y) <= sdTexture.height && (-this.y) >= 0) ? sdTexture.GetPixel(this.x, this.y).grayscale : 0.0f;
                this.value = (this.value >= 1f) ? 1f : (this.value <= 0f) ? 0f : this.value;

                this.active = this.value > 0.5f;
            }
        }

        protected void Awake()
        {
            _collider = transform.GetComponent<BoxCollider>();
        }

        //Méthode 1: Récupère la valeur d'un pixel unique: premier pixel à l'intersection du rayon du collider.
        protected bool GetPixelValueToBool(Vector3 rayCastHit) { return GetPixelValue(rayCastHit) >= 0.5f; }
        /// <summary>
        /// Scaling happens before rounding, so a value of 0.6 with multiplier 4 gives 2.4, which
        /// becomes 2.
        /// </summary>
        protected float GetPixelScaledValue(Vector3 rayCastHit, int multiplier) { return Mathf.Round(GetPixelValue(rayCastHit) * multiplier); }
        protected float GetPixelRoundedValue(Vector3 rayCastHit) { return Mathf.Round(GetPixelValue(rayCastHit)); }
        protected int GetPixelScaledValueToInt(Vector3 rayCastHit, int multiplier) { return Mathf.RoundToInt(GetPixelValue(rayCastHit) * multiplier); }
        protected int GetPixelValueToInt(Vector3 rayCastHit) { return Mathf.RoundToInt(GetPixelValue(rayCastHit)); }
        /// <summary>
        /// Every helper above builds a fresh unrotated PixelPoint, reading a single pixel at the
        /// hit.
        /// </summary>
        protected float GetPixelValue(Vector3 rayCastHit) { return new PixelPoint(sdTexture, _collider, rayCastHit).value; }


        //Méthode 2: Récupère à l'entour de l'endroit réèl de l'intersection de rayon du collider un cercle(s) défini par son ou ses rayon(s): trouve le(s) pixel(s) non nul(s) le(s) plus à proxi dans le cercle défini.
        public bool GetCircleScanPosition(Vector3 rayCastHit, int[] scansRadius, ref Vector3 result)
        {
            List<PixelPoint> results = new List<PixelPoint>();

            PixelPoint scan;

            // The hit point itself is tested first. Its world position is left in result even when
            // the method returns false.
            scan = new PixelPoint(sdTexture, _collider, rayCastHit);
            result = scan.worldPositionV3;
            if (scan.active) return true;

            if (scansRadius.Length > 0)
            {
                // Radii are tried in array order. The first radius with at least one active ring
                // point returns the average of those points. Results never carry over, because a
                // later radius is reached only while the list is empty.
                foreach (int radius in scansRadius)
                {
                    foreach (Vector3 point in SetCirclePoints(radius))
                    {
                        scan = new PixelPoint(sdTexture, _collider, rayCastHit + point);
                        if (scan.active) results.Add(scan);
                    }

                    if (results.Count > 0)
                    {
                        result = GetAverage(results);
                        return true;
                    }
                }
            }

            return false;
        }
        private Vector3 GetAverage(List<PixelPoint> pixelPoints)
        {
            Vector3 sum = Vector3.zero;
            foreach (var px in pixelPoints) sum += px.worldPositionV3;
            return sum / pixelPoints.Count;
        }
        private Vector3[] SetCirclePoints(float radius, int definition = -1)
        {
            // Without an explicit count, radius 8 or less gets 8 points. A larger radius gets
            // floor(8 + radius/6), for example 12 points for radius 24.
            if (definition < 8) definition = radius > 8f ? Mathf.FloorToInt(8 + radius / 6f) : 8;
            // This is integer division, so 12 points give 30° steps.
            float angle_deg = 360 / definition;
            Vector3[] circle = new Vector3[definition];

            for (int i = 0; i < definition; i++)
            {
                // Points start at (0, radius) and are offset by half of 360/radius degrees, for
                // example -45° for radius 4.
                circle[i] = RotateVector(Vector2.up * radius, angle_deg * i - ((360f / radius) / 2f) );
            }

            return circle;
        }
        /// <summary>
        /// Rotates a 2D vector and places its components on x and z. For (0, r) it yields (-r·sin,
        /// 0, r·cos).
        /// </summary>
        private Vector3 RotateVector(Vector2 point, float angle)
        {
            float cos = Mathf.Cos(angle * Mathf.Deg2Rad);
            float sin = Mathf.Sin(angle * Mathf.Deg2Rad);
            float z = point.x * cos - point.y * sin;
            float x = point.x * sin + point.y * cos;
            return new Vector3(z, 0, x);
        }


        /*DEBUG*/

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.yellow;
            // Uses the object's transform so the wire cube follows its rotation and scale and
            // shows the collider's size.
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(Vector3.zero, transform.GetComponent<BoxCollider>().size);
        }
    }
}
