using MimeRia.Camera;
using UnityEngine;

namespace MELRONIA
{
    public class UI : Singleton<UI>
    {
        private void OnEnable()
        {
            CameraData.Access.DisplayInsideBtn.RegisterEvent(OnCamChangeInOut);
        }

        private void OnDisable()
        {
            CameraData.Access.DisplayInsideBtn.UnRegisterEvent(OnCamChangeInOut);
        }

        //Optimisation ne pas lancer le système si pas besoin vue que cela met plusieurs fois
        public void OnCamChangeInOut(bool newValue, bool oldValue)
        {
            // A click plays only on a real change. True plays FloorUp and false plays FloorDown.
            if (newValue != oldValue) FMODUnity.RuntimeManager.PlayOneShot(newValue ? "event:/UI/Mouse/FloorUp" : "event:/UI/Mouse/FloorDown");
        }

    }
}
