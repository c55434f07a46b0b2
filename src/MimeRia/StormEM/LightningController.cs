/*
 * Shows a single lightning strike. It finds the ground below a given position, builds a jagged
 * chain of points rising from it, then plays the visual effects and briefly turns on the two
 * lights. Anything not marked as sheltered ground (the parent StormEmManger's layer mask) is
 * ignored: if the downward ray misses, nothing is played.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.VFX;

namespace MimeRia.StormEM
{
    public class LightningController : MonoBehaviour
    {
        [SerializeField] public List<GameObject> LightingPoints;
        [SerializeField] public GameObject LightTop;
        public float Height;
        public float deltaV;
        public float deltaH;

        public float lightDuration = 0.1f;

        [Header("LERP DECAL"),SerializeField] public DecalProjector projector;

        Material _mat;

        [SerializeField] public GameObject LightBottom;
        [SerializeField] public VisualEffect Spark;
        [SerializeField] public VisualEffect Lighting;

        public void Initialize(Vector3 position, bool vertical)
        {
            this.transform.position = position;
            // The ray goes 100 units down. On a miss the object has already been moved, but no
            // effect is played.
            if (!Physics.Raycast(transform.position, Vector3.down, out RaycastHit hit, 100, (int)GetComponentInParent<StormEmManger>().LayerShelted))
                return;

            Vector3 startPos;
            startPos = hit.point;

            // The first point sits at the hit point. Each following point rises Height/(Count-1)
            // and is offset sideways by up to ±deltaV on X and Z, so the last point is Height
            // above the ground. For example, 5 points with Height 20 step up 5 units each.
            for (int i = 0; i < LightingPoints.Count; i++)
            {
                float randomDeltaX = Random.Range(-deltaV, deltaV);
                float randomDeltaZ = Random.Range(-deltaV, deltaV);
                if (i == 0)
                    LightingPoints[i].transform.position = startPos;
                else
                    LightingPoints[i].transform.position = LightingPoints[i - 1].transform.position + new Vector3(randomDeltaX, Height / (LightingPoints.Count - 1), randomDeltaZ);
            }

            Lighting.Play();

            // Each strike gets a random uniform spark scale between 4 and 7.
            float scale = Random.Range(4f, 7f);
            Spark.transform.localScale = new Vector3(scale, scale, scale);
            Spark.Play();

            LightBottom.SetActive(true);

            LightTop.SetActive(true);

            this.GetComponent<VisualEffect>().Play();
            // The lights stay on for only lightDuration seconds, which is 0.1 by default.
            this.InstructionWithDelay(lightDuration, () => {                 
                    LightBottom.SetActive(false);
                    LightTop.SetActive(false);
                });
        }

        [EasyButtons.Button]
        public void DebugShizz()
        {
            StartCoroutine(FadeDecalProjector(_mat, 1, 0, 1.5f));
        }
        
        
        IEnumerator FadeDecalProjector(Material material, float beginingValue, float endValue, float duration)
        {
            float elapsed = 0;
            while (elapsed < duration)
            {
                // Each frame multiplies the current emissive color by the lerp factor, so the
                // factors compound rather than setting an absolute brightness. The color is forced
                // to black at the end.
                material.SetColor("_EmissiveColor", material.GetColor("_EmissiveColor") * Mathf.Lerp(beginingValue, endValue, elapsed / duration));
                elapsed += Time.deltaTime;
                yield return null;
            }

            material.SetColor("_EmissiveColor", material.GetColor("_EmissiveColor") * 0);
        }

        public float maxAlpha = 300;
        public float timeForFade = 15;
    }
}
