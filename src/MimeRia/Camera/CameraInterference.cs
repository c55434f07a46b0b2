/*
 * While EnableInterference is set, each frame finds the tracked relay transform nearest the camera
 * focus and publishes its position to CameraData.ClosestVisualRelay. It turns the horizontal
 * distance into a 0..1 intensity that shows the glitch image and sets its material's
 * EffectTransparency. Relays are added or removed by callers, and a dying character's transform is
 * dropped through CharacterDieEvent while this component is enabled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MimeRia.Camera
{
    [RequireComponent(typeof(CameraController))]
    public class CameraInterference : Singleton<CameraInterference>
    {

        public RawImage ImgGlitch;
        public float _interferenceIntensity;

        private List<Transform> _viewPosition = new List<Transform>();

        public bool EnableInterference = false;

        public Character.CharacterManager CharSelection { get => Singleton<Character.CharacterManager>.Access; }

        [CenteredHeader("GAME DESIGN")]
        public float BeginDistance;
        public float EndDistance;
        private Transform _closestPoint;

        #region METHODS
        public void AddBalise(List<Transform> balises)
        {
            _viewPosition.AddRange(balises.Select(s => s.transform));
        }

        public void AddBalise(Transform balise)
        {
            _viewPosition.Add(balise.transform);
        }

        public void RemoveBalise(Transform balise)
        {
            _viewPosition.Remove(balise.transform);
        }
        #endregion

        private void Update()
        {
            if (EnableInterference == false) { return; }
            OnCameraMoove(CameraData.Access.SphCam.Value, Vector3.zero);
        }

        public void Desactivate()
        {
            EnableInterference = false;
            ImgGlitch.enabled = false;
        }

        #region AddedMethods

        private void OnEnable()
        {
           CharSelection.CharacterDieEvent += OnCharDie;
        }

        private void OnDisable()
        {
            CharSelection.CharacterDieEvent -= OnCharDie;
        }

        public void OnCharDie(Character.ControllerChar character)
        {
            _viewPosition.Remove(character.transform);
        }

        /// <summary>
        /// Both parameters go unused; the focus is read from CameraData. At least one relay must be
        /// tracked, since Aggregate without a seed throws on an empty list.
        /// </summary>
        public void OnCameraMoove(Vector3 newValue, Vector3 oldValue)
        {
            Vector3 origin = Camera.CameraData.Access.SphCam.Value;

            _closestPoint = _viewPosition.Aggregate((s1, s2) => Vector3.Distance(s1.position, origin) < Vector3.Distance(s2.position, origin) ? s1 : s2);

            Camera.CameraData.Access.ClosestVisualRelay = _closestPoint.position;
            // Linear from BeginDistance to EndDistance: with 20 and 60, a relay 40 away gives 0.5;
            // 20 or closer gives 0 and hides the image.
            float r = (Vector2.Distance(new Vector2(_closestPoint.position.x, _closestPoint.position.z), new Vector2(origin.x, origin.z)) - BeginDistance) / (EndDistance - BeginDistance);
            _interferenceIntensity = Mathf.Clamp(r, 0, 1);
            
            ImgGlitch.enabled = (_interferenceIntensity == 0 )? false : true;
            if(_interferenceIntensity != 0)
            {
                ImgGlitch.material.SetFloat("EffectTransparency", _interferenceIntensity);
            }
        }

        /// <summary>
        /// Leaves the effect at 0 when the application quits.
        /// </summary>
        private void OnApplicationQuit()
        {
            ImgGlitch.material.SetFloat("EffectTransparency", 0);
        }
        #endregion
    }
}
