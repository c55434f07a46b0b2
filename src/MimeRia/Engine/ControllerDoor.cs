/*
 * Drives a door that opens automatically when registered characters come near and closes after the
 * last one has gone. Characters register through AddController. Each Update sets the Animator's
 * "openDoorBool" when one of them is close, and drops characters who are far once the "openDoors"
 * animation is past _doorOpenATime. SetEntranceFrom separately chooses which side's switch and
 * repair spot are used.
 */
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

namespace MimeRia.Engine
{
    public class ControllerDoor : ControllerEngine
    {
        [Header("Room connexion")]
        [SerializeField] private DoorDirection _doorDirection;
        
        public bool NeedTerminalOn=false;

        private enum DoorDirection
        {
            x,
            z
        }

        #region building analisys

        private Transform repairSpotFront, repairStopBack;
        private Animator interrupteurFront, interrupteurBack, currentInterrupteur;

        public void SetEntranceFrom(Vector3 position)
        {
            // A positive signed angle around the vertical, between the position-to-door vector and
            // the door's forward, selects the front switch and spot.
            bool isFront = Vector3.SignedAngle(transform.position - position, transform.forward, Vector3.up) > 0;

            if (isFront)
            {
                currentInterrupteur = interrupteurFront;
                Entrance = repairSpotFront;
            }
            else
            {
                currentInterrupteur = interrupteurBack;
                Entrance = repairStopBack;
            }
        }

        public void InterrupteurPorteActivate()
        {
            // currentInterrupteur is null until SetEntranceFrom has run.
            currentInterrupteur.SetTrigger("Activate");
        }

        protected new void Awake()
        {
            // Children are found by name; a missing switch child leaves its Animator null.
            interrupteurFront = transform.Find("interrupteurPorteFront")?.GetComponent<Animator>();
            interrupteurBack = transform.Find("interrupteurPorteBack")?.GetComponent<Animator>();
            repairSpotFront = transform.Find("__repairSpotFront__");
            repairStopBack = transform.Find("__repairSpotBack__");
        }

        #endregion

        #region auto open door

        [Header("auto open system")]
        [SerializeField] private float _distanceInteract = 2.8f;
        [SerializeField] private float _minDistanceStop = 1f;
        [SerializeField] private float _doorOpenATime = 0.7f;
        /// <summary>
        /// Holds at most one entry per character, because AddController skips duplicates.
        /// </summary>
        private List<RegisteredController> _controller = new List<RegisteredController>();
        
        [System.Serializable]
        class RegisteredController
        {
            public readonly ControllerChar Controller;
            public Vector3 TargetPosition;
            public RegisteredController(ControllerChar controllerChar)
            {
                Controller = controllerChar;
            }
        }

        public void AddController(ControllerChar controller)
        {
            // Only a door at exactly 100 repair accepts characters.
            if(Reparation.Value != 100f) return;
            if (_controller.Any(t => t.Controller == controller)) return;

            _controller.Add(new RegisteredController(controller));
        }

        void Update()
        {
            for (int i = 0; i < _controller.Count; i++)
            {
                ControllerChar character = _controller[i].Controller;
                bool isWalking = character.AnimController.IsCharMoving;
                float distanceFromCharacter = Vector3.Distance(character.transform.position, transform.position);
                
                if (distanceFromCharacter <= _minDistanceStop)
                {
                    RefreshCharacterRoom(character);
                }

                // A far character is dropped only once the door is open enough, so it holds the
                // door open until then. The early return skips the remaining characters for this
                // frame.
                if (distanceFromCharacter >= _distanceInteract && IsDoorEnougthOpen())
                {
                    RemoveController(_controller[i]);
                    return;
                }

                // Any tracked character closer than _distanceInteract opens the door, and the bool
                // stays set until the list empties.
                if (!AnimatorRef.GetBool("openDoorBool") && distanceFromCharacter < _distanceInteract)
                {
                    AnimatorRef.SetBool("openDoorBool", true);
                }
            }
        }

        bool IsDoorEnougthOpen()
        {
            var currentAnimationState = AnimatorRef.GetCurrentAnimatorStateInfo(0);
            // With the default 0.7, the door counts as open once "openDoors" is past 70% of its
            // length.
            return currentAnimationState.IsName("openDoors") && currentAnimationState.normalizedTime > _doorOpenATime;
        }

        void RemoveController(RegisteredController character)
        {
            _controller.Remove(character);
            if (_controller.Count == 0)
            {
                AnimatorRef.SetBool("openDoorBool", false);
            }
        }

        void RefreshCharacterRoom(ControllerChar character)
        {
        }

        #endregion
    }
}
