/*
 * Shows or hides the listed roof collider objects according to the camera data's DisplayInsideBtn
 * flag. It applies the current value in Start, then follows later changes through an event handler
 * that is registered only while the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using MimeRia.Character;

namespace MimeRia.Camera
{
    public class CameraColliderController : MonoBehaviour
    {
        [SerializeField]
        private List<GameObject> RoofColliders;
        void Start()
        {
            RefreshColliderCamera(Singleton<CameraData>.Access.DisplayInsideBtn.Value);
        }

        private void OnEnable()
        {
            Singleton<CameraData>.Access.DisplayInsideBtn.RegisterEvent(RefreshColliderCamera);
        }

        private void OnDisable()
        {
            Singleton<CameraData>.Access.DisplayInsideBtn.UnRegisterEvent(RefreshColliderCamera);
        }

        /// <summary>
        /// Takes the (new value, old value) shape of the flag's event; each listed object is active
        /// only when showInside is false.
        /// </summary>
        public void RefreshColliderCamera(bool showInside, bool oldValue = true)
        {
            foreach (GameObject g in RoofColliders)
            {
                g.SetActive(!showInside);
            }
        }
    }
}
