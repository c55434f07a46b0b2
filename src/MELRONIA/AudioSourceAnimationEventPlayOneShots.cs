using UnityEngine;

namespace MELRONIA
{
    public class AudioSourceAnimationEventPlayOneShots : MonoBehaviour
    {
        // Ce script permet de définir le nom de l'event dans chaque fonctions appelées depuis un animation event.
        public void PlayOneShot(string eventPath)
        {
            AudioSource.OneShot.Play(eventPath, transform.position);
        }
    }
}
