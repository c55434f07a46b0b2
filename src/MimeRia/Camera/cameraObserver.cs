/*
 * Keeps the controller's follow target on the selected character: set at Start, then re-run on
 * each IndexCharSelected change until destroyed. A character inside a station turns
 * DisplayInsideBtn on and one on a roof turns it off, the roof check winning when both hold.
 * Re-selecting the same index while the camera is unlocked glides it to that character.
 */
using MimeRia.Character;
using UnityEngine;

namespace MimeRia.Camera
{
    public class CameraObserver : MonoBehaviour
    {
        private CharacterManager CharacterSelection { get => CharacterManager.Access; }
        private CameraController _camController;
        /// <summary>
        /// Looks up the CameraController on the same object.
        /// </summary>
        private CameraController CamController 
        {
            get => 
                _camController==null?
                    GetComponent<CameraController>()
                    :_camController; 
        }

        private void Start()
        {
            CamController.TargetToCenter = CharacterSelection.GetSelectedCharacter().transform;

            CharacterSelection.IndexCharSelected.RegisterEvent(CenterOnCurrentCharacter);

        }
        private void OnDestroy()
        {
            CharacterSelection.IndexCharSelected.UnRegisterEvent(CenterOnCurrentCharacter);
        }
        private void OnEnable()
        {

        }

        private void OnDisable()
        {

        }


        public void CenterOnCurrentCharacter(int newValue, int oldValue)
        {
            ControllerChar character = CharacterSelection.GetSelectedCharacter();
            CamController.TargetToCenter = character.transform;

            if (character.InsideStation.Value) { CameraData.Access.DisplayInsideBtn.Value = true; }
            if (character.OnRoof.Value) { CameraData.Access.DisplayInsideBtn.Value = false; }

            if (newValue == oldValue && CameraData.Access.CameraLocked.Value == false)
            {
                CamController.CenterCamera(character.transform.position);
            }
        }
    }
}
