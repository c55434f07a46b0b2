/*
 * Runs an airlock door between its own room and an outside room, letting oxygen flow between them
 * whenever the door is not fully shut. DoorAutomaticBehaviour picks the mode. When it is false,
 * Update keeps reopening the door. When it is true, Update closes an open door, which then opens
 * only through InstructionToOpen; ClosedDoorOnPath calls that for approaching characters.
 * SwitchDoor plays the animation and holds _coroutineOn until the idle state is reached, plus
 * three seconds after opening, so Update starts no second switch meanwhile. RaycastRooms finds
 * both rooms and is run again when OutsideRoom is missing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EasyButtons;
using MimeRia.Character;
using MimeRia.Room;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Localization;

namespace MimeRia.Engine
{
    public class ControllerSAS : ControllerEngine
    {
        public CustomBool DoorAutomaticBehaviour;
        [SerializeField] LayerMask StationMask;
        /// <summary>
        /// Cap, per second, on the oxygen gap that TransfertOxygen moves before dividing by room
        /// size.
        /// </summary>
        private float OxygenMaxTransit = 20f;

        public Transform EntranceInside, EntranceOutside;
        [SerializeField] private RoomController OutsideRoom;
        [SerializeField] private LocalizedString ForceOpenning;
        [SerializeField] private LocalizedString AutomaticBehaviour;

        private float _difference;
        private float _sens;
        private float _tickflux;

        [SerializeField] private bool _coroutineOn;

        public bool IsOpen => AnimatorRef.GetCurrentAnimatorStateInfo(0).IsName("open doors idle");
        public bool IsClose => AnimatorRef.GetCurrentAnimatorStateInfo(0).IsName("close doors idle");

        public UnityEngine.VFX.VisualEffect depreInsideDir;
        public UnityEngine.VFX.VisualEffect depreOutsideDir;

        public override void OnShutDown(bool powerValue, bool oldValue = false)
        {
            base.OnShutDown(powerValue, oldValue);
            // Power is copied straight into the mode, and losing power starts a close.
            DoorAutomaticBehaviour.Value = powerValue;
            if (!powerValue)
            {
                StartCoroutine(SwitchDoor(false));
            }
        }

        public void InstructionToOpen()
        {
            // Ignored during a switch, in forced-open mode, or unless the door rests in closed
            // idle.
            if (!_coroutineOn && DoorAutomaticBehaviour.Value && IsClose)
            {
                StartCoroutine(SwitchDoor(true));
            }
        }

        public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
        {
            List<ActionButton> actionButtons = new List<ActionButton>();

            // With reactor power, the button toggles the mode: it reads AutomaticBehaviour while
            // forced open and ForceOpenning while automatic. Without power, it is offered only on
            // a closed door. Both lead to index 0.
            if (StationManager.Access.RefReactor.Power.Value)
            {
                actionButtons.Add(new ActionButton(!DoorAutomaticBehaviour.Value ? AutomaticBehaviour.Translate() : ForceOpenning.Translate(),
                    character, actionTarget, null, null,
                    SetStateByIndex(character, 0), SKILL.NONE, IconeManager.Icone(ICON.ICON_ACTION_USE)));
            }
            else if(!StationManager.Access.RefReactor.Power.Value && IsClose)
            {
                actionButtons.Add(new ActionButton(LocalizationManager.Translate("Action", "FORCE_DOOR"),
                    character, actionTarget, null, null,
                    SetStateByIndex(character, 0), SKILL.NONE));
            }
            return actionButtons;
        }

        public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
        {
            switch (index)
            {
                case 0:
                {
                    // Walk to the door, face it, then a one-unit trigger that flips
                    // DoorAutomaticBehaviour; Update then moves the door to match the new mode.
                    return new List<CharAction>
                    {
                        MoveToThisInteractable(character),
                        AlignToThisInteractable(character),
                        TriggerAction(character, 1, () =>
                        {
                            DoorAutomaticBehaviour.Revert();
                        }, IconeManager.Icone(ICON.ICON_ACTION_USE))
                            .Do(a => { a.JaugeParameter = () => -1f; })
                    };
                }
                default:
                    return new List<CharAction>();
            }
        }

        public override void Initialization(bool newGame, DataManager dataManager)
        {
            base.Initialization(newGame, dataManager);
            RaycastRooms();
            _coroutineOn = false;
            if (newGame)
            {
                // A new game jumps straight to the idle pose for the mode, skipping the animation.
                AnimatorRef.CrossFade(!DoorAutomaticBehaviour.Value ? ("open doors idle") : ("close doors idle"), 0f);
            }
            else
            {
                // On load, the rooms are looked up again after a delay of 60, besides the
                // immediate lookup above.
                this.InstructionWithDelay(60, () => { RaycastRooms(); });
            }
        }

        private void Update()
        {
            // The two mode checks exclude each other, and both wait for any running switch to end.
            if (!DoorAutomaticBehaviour.Value && !IsOpen && !_coroutineOn)
            {
                StartCoroutine(SwitchDoor(true));
            }

            if (!_coroutineOn && DoorAutomaticBehaviour.Value && IsOpen)
            {
                StartCoroutine(SwitchDoor(false));
            }

            // Oxygen flows while the door is open or still moving, since IsClose holds only in
            // closed idle.
            if (!IsClose)
            {
                TransfertOxygen();
            }
        }

        void TransfertOxygen()
        {
            if (OutsideRoom == null)
            {
                RaycastRooms();
                return;
            }
            
            // Example: inside 80, outside 20, deltaTime 0.02. The gap of 60 is capped at 20,
            // giving a flux of 0.4, so inside loses 0.4 / RefRoom.Size and outside gains 0.4 /
            // OutsideRoom.Size. Gaps under 0.01 stop the flow.
            _difference = Mathf.Abs(RefRoom.Oxygen.Value - OutsideRoom.Oxygen.Value);
                
            if (_difference < 0.01) return;
                
            _sens = Mathf.Sign(RefRoom.Oxygen.Value - OutsideRoom.Oxygen.Value);
            _tickflux = Mathf.Min(_difference, OxygenMaxTransit) * Time.deltaTime;
            RefRoom.Oxygen.Value -= _sens * _tickflux / RefRoom.Size;
            OutsideRoom.Oxygen.Value += _sens * _tickflux / OutsideRoom.Size;
        }

        private void OnTriggerExit(Collider other)
        {
            ControllerChar character = other.GetComponent<ControllerChar>();
            if (character == null) return;
            // A character leaving the trigger is given the room whose entrance is nearer, and its
            // speed is refreshed for that room.
            character.RefRoom = Vector3.Distance(character.transform.position, EntranceInside.position) <
                                Vector3.Distance(character.transform.position, EntranceOutside.position)
                ? RefRoom
                : OutsideRoom;

            character.AnimController.RefreshCharSpeed();
        }

        IEnumerator SwitchDoor(bool open)
        {
            // Without an OutsideRoom, the coroutine does nothing and leaves _coroutineOn
            // unchanged.
            if (OutsideRoom != null)
            {
                _coroutineOn = true;
                AnimatorRef.CrossFade(open ? "open doors" : "close doors", 0f);

                // The effect shows only for gaps over 30: the inside direction when the outside
                // room holds more oxygen, the outside direction otherwise.
                if (open && Mathf.Abs(OutsideRoom.Oxygen.Value - RefRoom.Oxygen.Value) > 30f)
                {
                    if (OutsideRoom.Oxygen.Value - RefRoom.Oxygen.Value > 0f)
                    {
                        depreInsideDir.Play();
                    }
                    else depreOutsideDir.Play();
                }
                
                while (AnimatorRef.GetCurrentAnimatorStateInfo(0).shortNameHash !=
                       Animator.StringToHash(open ? "open doors idle" : "close doors idle"))
                    yield return null;

                if (open)
                {
                    // An opened door stays open at least three seconds before an automatic close
                    // can start.
                    yield return new WaitForSeconds(3f);
                }
                _coroutineOn = false;
            }
        }

        public override Transform Entrance
        {
            get
            {
                // Returns the entrance the selected character can reach, as judged by
                // GetClosestValidDestination. If neither matches, an error is logged and the base
                // entrance is returned.
                AnimCharController anim = CharacterManager.Access.GetSelectedCharacter().AnimController;
                Vector3 bestEntrance = anim.GetClosestValidDestination(new List<Vector3>
                    { EntranceInside.position, EntranceOutside.position });
                if (EntranceInside.position == bestEntrance)
                {
                    return EntranceInside;
                }
                else if (EntranceOutside.position == bestEntrance)
                {
                    return EntranceOutside;
                }

                Debug.LogError("Aucun chemin valide");

                return base.Entrance;
            }
            protected set => base.Entrance = value;
        }
        
        [Button]
        public void ClampSASEntrance()
        {
            // Snaps each entrance to the nearest NavMesh point within 5 units; the Button
            // attribute exposes this in the inspector.
            if (NavMesh.SamplePosition(EntranceInside.transform.position, out NavMeshHit hit1, 5f, NavMesh.AllAreas))
            {
                EntranceInside.position = hit1.position;
            }
            if (NavMesh.SamplePosition(EntranceOutside.transform.position, out NavMeshHit hit2, 5f, NavMesh.AllAreas))
            {
                EntranceOutside.position = hit2.position;
            }
        }

        [Button]
        public void RaycastRooms()
        {
            // Only fills what is missing. RefRoom comes from a parent RoomController. OutsideRoom
            // comes from the first StationMask hit straight below EntranceOutside, taking the
            // component on the hit object or its parents.
            if (RefRoom == null)
            {
                RefRoom = GetComponentInParent<RoomController>();
            }
            if (OutsideRoom == null)
            {
                if (Physics.Raycast(EntranceOutside.position, Vector3.down, out RaycastHit hit,
                        Mathf.Infinity, StationMask))
                {
                    OutsideRoom = hit.transform.GetComponent<RoomController>() ??
                                  hit.transform.GetComponentInParent<RoomController>();
                }
            }
        }

        /// <summary>
        /// Walks the path corner by corner, linecasting each segment against the "Station inside"
        /// and "selection" layers. An airlock hit adds the distance to the hit point; the door is
        /// asked to open if the total is under 5, and true is returned if the total is under 3 (4
        /// while running) and the door is not open. Example: a walker with a 2-unit first segment,
        /// whose second segment hits a closed airlock 0.5 in, reaches 2.5, so the door is told to
        /// open and true is returned.
        /// </summary>
        public static bool ClosedDoorOnPath(NavMeshPath p, ControllerChar character)
        {
            float dtcsOpen() => 5f;
            float distFromPlayer = 0;

            var belowRealDistance = character.AnimController.IsRunning.Value ? 4 : 3;
            
            for (int i = 1; i < p.corners.Count(); i++)
            {
                if (Physics.Linecast(p.corners[i - 1], p.corners[i], out RaycastHit hit,
                        LayerMask.GetMask("Station inside", "selection")))
                {
                    ControllerSAS SAS = hit.collider.gameObject.GetComponent<ControllerSAS>();

                    if (SAS != null)
                    {
                        distFromPlayer += Vector3.Distance(p.corners[i - 1], hit.point);
                        if (distFromPlayer < dtcsOpen())
                        {
                            SAS.InstructionToOpen();
                        }

                        if (distFromPlayer < belowRealDistance && !SAS.IsOpen)
                        {
                            return true;
                        }
                    }
                }

                // The full segment length is added after any hit distance, and the walk stops once
                // the total passes 5.
                distFromPlayer += Vector3.Distance(p.corners[i - 1], p.corners[i]);
                if (distFromPlayer > dtcsOpen()) return false;
            }

            return false;
        }
    }
}
