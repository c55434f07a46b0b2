/*
 * Gives this GameObject one persistent AudioSource, which AudioSourceRuntime starts and stops by
 * camera distance, and draws its range when the object is selected.
 */
using UnityEngine;
using MELRONIA;

namespace MELRONIA
{
    public class AudioSourceBase : MonoBehaviour
    {
        public AudioSource audioSource;

        private void Awake()
        {
            audioSource.Init(gameObject);
        }

        private void OnDrawGizmosSelected()
        {
            audioSource.GetGizmos(transform.position);
        }
    }
}
