/*
 * A click selects the character, and when the selected character enters the station the camera's
 * inside button is shown. The station handler is registered in Start and removed in OnDisable.
 */
using UnityEngine;

namespace MimeRia.Character
{

    [RequireComponent(typeof(ControllerChar))]
    public class CharacterListener : MonoBehaviour
    {
        [Header("References")]
        public ControllerChar ControllerChar;
        public CharacterViewer CharViewer;
        public CharacterManager CharSelection => Singleton<CharacterManager>.Access;
        
        private void Start()
        {
            this.ControllerChar.InsideStation.RegisterEvent(SwitchCharInOut);
        }

        private void OnDisable()
        {
            this.ControllerChar.InsideStation.UnRegisterEvent(SwitchCharInOut);
        }

        /// <summary>
        /// This only ever turns the button on; leaving the station, or an unselected character
        /// entering it, changes nothing.
        /// </summary>
        public void SwitchCharInOut(bool charInside, bool oldValue = false)
        {
            if (CharSelection.GetSelectedCharacter() == this.ControllerChar && charInside)
            {
                Singleton<MimeRia.Camera.CameraData>.Access.DisplayInsideBtn.Value = true;
            }
        }
        
        public void OnMouseDown()
        {   
            this.CharSelection.SetPlayerSelected(this.ControllerChar);

        }
    }
}
