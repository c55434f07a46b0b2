/*
 * Chooses and plays the footstep sound for the character this component sits under.
 * PlayOneFootStep casts a ray straight down from one unit above this object against the Audio
 * Triggers layer, trigger colliders included. A texture scanner on the hit object takes
 * precedence, then a FootStepsTriggerData volume, and otherwise a base type chosen by whether the
 * controller is inside the station. The chosen type is sent as the Ground Type parameter of the
 * footstep event at the controller's position.
 */
using FMODUnity;
using System;
using MimeRia.Character;
using UnityEngine;

namespace MELRONIA
{
    public class FootStepsSystem : MonoBehaviour
    {
        private ControllerChar _controller;
        private float rayCastMaxDistance = 4;


        public void PlayOneFootStep_Ladder()
        {
            PlayOneFootStepFMOD(FOOTSTEPS_TYPE.METAL_LADDER);
        }
        public void PlayOneFootStep()
        { 
            RaycastHit hit;
            if (Physics.Raycast(new Ray(transform.position + Vector3.up, -Vector3.up), out hit, rayCastMaxDistance, LayerMask.GetMask("Audio Triggers"), QueryTriggerInteraction.Collide))
            {
                // CONTINUE from the scanner means it found no type at that point, so the next
                // check runs. Any other value has already been played.
                if (TextureSDRayCast(hit) != FOOTSTEPS_TYPE.CONTINUE) return;
                if (FootStepsTriggerRayCast(hit) == true) return;
            }
            PlayOneFootStepFMOD(_controller.InsideStation.Value == true ? FOOTSTEPS_TYPE.BASE_INSIDE_STATION : FOOTSTEPS_TYPE.BASE);
        }

        FOOTSTEPS_TYPE TextureSDRayCast(RaycastHit hit)
        {
            TextureScannerFootStep textureScanner = hit.transform.gameObject.GetComponent<TextureScannerFootStep>();
            if (textureScanner == null) return (FOOTSTEPS_TYPE.CONTINUE);
            FOOTSTEPS_TYPE type = textureScanner.GetFootStep(hit.point);
            if (type == FOOTSTEPS_TYPE.CONTINUE) return (FOOTSTEPS_TYPE.CONTINUE);
            PlayOneFootStepFMOD(type);
            return (type);
        }

        protected void Awake()
        {
            _controller = GetComponentInParent<ControllerChar>();
        }

        bool FootStepsTriggerRayCast(RaycastHit hit)
        {
            FootStepsTriggerData data = hit.transform.gameObject.GetComponent<FootStepsTriggerData>();
            if (data == null) return (false);
            PlayOneFootStepFMOD(data.footStepType);
            return (true);
        }
        void PlayOneFootStepFMOD(FOOTSTEPS_TYPE type)
        {
            AudioSource.OneShot.Play("event:/Characters/Foot Steps", new AudioSource.Parameter("parameter:/Characters/Footsteps/Ground Type", (int)type), _controller.transform.position);
        }
    }
}
