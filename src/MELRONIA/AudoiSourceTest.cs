/*
 * Holds an inspector-editable AudioSource; Start is empty, so nothing here initializes or plays
 * it.
 */
using EasyButtons;
using UnityEngine;
using QFSW.QC;

namespace MELRONIA
{
    public class AudoiSourceTest : MonoBehaviour
    {
        public AudioSource audioSource;

        void Start()
        {
        }
    }
}
