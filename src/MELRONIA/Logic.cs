/*
 * Connects the game clock and the camera to the FMOD Studio global parameters. While the singleton
 * is enabled, it forwards game speed changes and camera inside/outside changes as parameter
 * values.
 */
using DG.Tweening;
using MeshLib;
using MimeRia.Camera;
using MimeRia.Clock;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MELRONIA
{
    public class Logic : Singleton<Logic>
    {
        /// <summary>
        /// Construction runs FootStepFloorTypeList.Init, so it happens when the instance is created
        /// rather than waiting for Awake.
        /// </summary>
        public Logic() { FootStepFloorTypeList.Init(); }


        public override void Awake() {base.Awake();}

        private void Start() { }

        /*
         * Methods
         */

        private void OnEnable()
        {
            // Each subscription is undone in OnDisable, so a disabled Logic receives no further
            // changes; handlers receive the new and previous values.
            ClockController.Access.GameSpeed.RegisterEvent(OnGameSpeedChange);
            CameraData.Access.CameraInsideStation.RegisterEvent(CheckCameraInsideStation);
        }

        private void OnDisable()
        {
            ClockController.Access.GameSpeed.UnRegisterEvent(OnGameSpeedChange);
            CameraData.Access.CameraInsideStation.UnRegisterEvent(CheckCameraInsideStation);
        }

        private void CheckCameraInsideStation(float newValue, float oldValue)
        {
            // The threshold is 0.5. For example, 0.7 sets Station to 1 and Outdoors to 0, so the
            // two zone parameters are always set as opposites.
            bool insiden = newValue > 0.5f;

            FMODUnity.RuntimeManager.StudioSystem.setParameterByName("parameter:/Logic/Zones/Station", insiden ? 1 : 0);
            FMODUnity.RuntimeManager.StudioSystem.setParameterByName("parameter:/Logic/Zones/Outdoors", insiden ? 0 : 1);

            // Out-of-range values such as -0.2 have already been applied as outdoors before this
            // error is logged.
            if (newValue > 1 || newValue < 0) Debug.LogError("Mauvaise valeur utilisée: " + newValue.ToString() + " : Pour debug Max à effacer quand CameraData.CameraInsideStation n'a plus de valeur negative");
        }

        /// <summary>
        /// Speed is clamped to 0..3 and then rounded, so 2.4 sends 2, 5 sends 3, and -1 sends 0.
        /// </summary>
        private void OnGameSpeedChange(float newSpeed, float oldSpeed) { FMODUnity.RuntimeManager.StudioSystem.setParameterByName("parameter:/Logic/Game Speed", Mathf.Round(Mathf.Clamp(newSpeed, 0, 3))); }

    }
}
