/*
 * Fades an aurora mesh in and out by driving the "_Alpha" float on its material over timeForFade
 * seconds. The object is switched on before fading in and switched off after fading out.
 */
using System.Collections;
using UnityEngine;

namespace MimeRia.StormEM
{
    public class AuroraBorealis : MonoBehaviour
    {
        public Material mat;
        public float maxAlpha = 300;
        public float timeForFade = 15;

        void Awake()
        {
            SkinnedMeshRenderer auroreRendMeshCache = GetComponent<SkinnedMeshRenderer>();
            // Reading Renderer.material gives this renderer its own material instance, so changing
            // the alpha does not affect other meshes that share the asset.
            mat = auroreRendMeshCache.material;
            auroreRendMeshCache.material = mat;
        }

        public void Enable()
        {
            // Enabling is ignored while the object is already active, so repeated calls do not
            // start competing fades.
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
                StartCoroutine(AlphaSmoothAurore(mat, 0, maxAlpha, timeForFade));
            }
        }

        public void Disable()
        {
            // The object is deactivated once it has faded out, so a later Enable can show it
            // again.
            if (gameObject.activeSelf)
            {
                StartCoroutine(AlphaSmoothAurore(mat, maxAlpha, 0, timeForFade));
            }
        }


        IEnumerator AlphaSmoothAurore(Material aurore, float beginingValue, float endValue, float duration)
        {
            float elapsed = 0;
            while (elapsed < duration)
            {
                aurore.SetFloat("_Alpha", Mathf.Lerp(beginingValue, endValue, elapsed / duration));
                elapsed += Time.deltaTime;
                yield return null;
            }

            // The end value is set exactly once the loop finishes, because the last lerp step
            // stops short of 1.
            aurore.SetFloat("_Alpha", endValue);
            if (endValue == 0)
                gameObject.SetActive(false);
        }
    }
}
