/*
 * Runs an elevator cabin that carries characters between the station interior and the terrain.
 * Buttons from AvailableButton map to action chains in PossibleActionByIndex. These walk a
 * character to its near waiting spot, call the cabin over if needed, put the character in a cabin
 * spot and start ChangeLevel. ChangeLevel is the only code that moves the cabin: it closes the
 * doors, slides CabineMaster between two local heights with the riders, reopens, then flips each
 * rider's side and room. _coroutineOn stays true for the whole ride, and _cabineInsideStation
 * records which side the cabin rests on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Localization;

namespace MimeRia.Engine
{
    public class AscenssorController : ControllerEngine
    {
        [SerializeField] private GameObject CabineMaster;
        /// <summary>
        /// Local y of CabineMaster at the station side (goUp true) and at the terrain side;
        /// ChangeLevel always targets x and z of zero.
        /// </summary>
        [SerializeField] private float PositionUp;
        [SerializeField] private float PositionDown;
        [SerializeField] private LocalizedString GoInsideStation;
        [SerializeField] private LocalizedString GoOutsideStation;
        [SerializeField] private LocalizedString EnterToAscensor;
        /// <summary>
        /// While true, AvailableButton returns no buttons and walkToInsideElevator cannot begin.
        /// </summary>
        private bool _coroutineOn;
        [SerializeField] private Animator _animator;
        /// <summary>
        /// ChangeLevel is always started with the negation of this flag, so each ride sends the
        /// cabin to the other side.
        /// </summary>
        private bool _cabineInsideStation;
        private FMOD.Studio.EventInstance _soundGas;

        public Transform WaitingStation;
        public Transform WaitingTerrain;
        public LayerMask StationInsideLayer;
        public LayerMask TerrainLayer;
        public UtilityClass.VoidEvent CharGoUpStation;
        /// <summary>
        /// Inverse of the ride time in seconds: the lerp factor is elapsed seconds times this
        /// value, so 0.25 gives a four second ride. It must be positive for the cabin to ever
        /// arrive.
        /// </summary>
        public float TranslationLength;
        public UnityEngine.VFX.VisualEffect depressurisationVFX;

        public List<Transform> SpotInsideElevator;

        public Collider CabineCollider;

        /// <summary>
        /// Tests only the character's pivot against the collider's world axis-aligned bounds.
        /// </summary>
        bool CharInsideElevator(ControllerChar character)
        {
            return CabineCollider.bounds.Contains(character.transform.position);
        }

        /// <summary>
        /// Recomputed on every access from all living characters; ChangeLevel takes one snapshot so
        /// the rider list stays fixed for the trip.
        /// </summary>
        List<ControllerChar> CharsInsideElevator => CharacterManager.Access.GetAllCharAlive().FindAll(c =>
            CharInsideElevator(c)).ToList();

        public override void Initialization(bool newGame, DataManager dataManager)
        {
            base.Initialization(newGame, dataManager);
            depressurisationVFX.Stop();
            _cabineInsideStation = true;
            _coroutineOn = false;

            // A new game starts a ride down at once, so it begins with the cabin at the terrain.
            if (newGame)
            {
                StartCoroutine(ChangeLevel(false));
            }
        }

        public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
        {
            // Opening this menu unlocks the SAS tutorial even when no buttons are returned.
            IAController.Access.Unlock(IAController.TUTO.SAS);

            List<ActionButton> actionButtons = new List<ActionButton>();

            if (_coroutineOn || IsReserved.Value) return actionButtons;

            // The main button is labelled for the side opposite the character's InsideStation and
            // leads to index 0, the full trip.
            actionButtons.Add(new ActionButton(
                !character.InsideStation.Value ? GoInsideStation.Translate() : GoOutsideStation.Translate(),
                character, actionTarget, null, null, SetStateByIndex(character, 0),
                SKILL.NONE, IconeManager.Icone(ICON.ICON_ACTION_USE)));

            // Index 1 only boards the cabin, so it is offered only to characters outside it.
            if (!CharInsideElevator(character))
            {
                actionButtons.Add(new ActionButton(EnterToAscensor.Translate(),
                    character, actionTarget, null, null, SetStateByIndex(character, 1),
                    SKILL.NONE));
            }

            return actionButtons;
        }

        public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
        {
            Transform currentOutSpot = character.InsideStation.Value ? WaitingStation : WaitingTerrain;
            Transform destinationSpot = !character.InsideStation.Value ? WaitingStation : WaitingTerrain;

            CharAction walkToOutsideElevator = character.MoveToSomeWhere(character, currentOutSpot.position)
                .Do(s => { s.ActionTarget = this; });

            // Picks a cabin spot from the current rider count: 0, 1 or 2 riders give spots 0, 1 or
            // 2, and 3 or more give count minus one, e.g. 5 riders give spot 4, capped at the last
            // spot. The position is fixed when this list is built.
            Vector3 desination = SpotInsideElevator[Mathf.Min(CharsInsideElevator.Count < 3 ? CharsInsideElevator.Count : CharsInsideElevator.Count - 1, SpotInsideElevator.Count - 1)].position;
            
            // Walks to that spot at the character's own height and ends as soon as the pivot is
            // inside the cabin bounds.
            CharAction walkToInsideElevator = character
                .MoveToSomeWhere(character, () => new Vector3(desination.x, character.transform.position.y, desination.z), 1f)
                .Do(a => { a.AutoExitAction = () => CharInsideElevator(character); })
                .Do(s => { s.CanEnterAction = () => !_coroutineOn; })
                .Do(s => { s.ActionTarget = this; });

            CharAction walkToInsideStation = character.MoveToSomeWhere(character, destinationSpot.position)
                .Do(s => { s.ActionTarget = this; });

            // Fetches the cabin from the other side before boarding, with AutoReservation turned
            // off for this step.
            CharAction changingLevel = CoroutineAction(character, () => _coroutineOn, ACTION.NONE)
                .Do(s => { s.ActionTarget = this; })
                .Do(s => { s.EnterTrigger += () => StartCoroutine(ChangeLevel(!_cabineInsideStation)); })
                .Do(s => { s.AutoReservation = false; });

            CharAction insideChangingLevel = CoroutineAction(character, () => _coroutineOn, ACTION.NONE)
                .Do(s => { s.EnterTrigger += () => StartCoroutine(ChangeLevel(!_cabineInsideStation)); });
            
            switch (index)
            {
                case 0:
                {
                    // A character outside gets the walk, a cabin call if the cabin is on the other
                    // side, boarding and the ride. A character already in the cabin only rides.
                    if (!CharInsideElevator(character))
                    {
                        return _cabineInsideStation != character.InsideStation.Value
                            ? new List<CharAction> { walkToOutsideElevator, changingLevel, walkToInsideElevator, insideChangingLevel }
                            : new List<CharAction> { walkToOutsideElevator, walkToInsideElevator, insideChangingLevel };
                        
                    }
                    else
                    {
                        return new List<CharAction> { insideChangingLevel };
                    }
                }
                // Same as index 0 without the final ride, which leaves the character standing in
                // the cabin.
                case 1:
                {
                    return _cabineInsideStation != character.InsideStation.Value
                        ? new List<CharAction> { walkToOutsideElevator, changingLevel, walkToInsideElevator }
                        : new List<CharAction> { walkToOutsideElevator, walkToInsideElevator };
                }
                case 2:
                {
                    return new List<CharAction> { walkToInsideStation };
                }
            }

            return new List<CharAction>();
        }

        /// <summary>
        /// goUp true carries riders to the station and false to the terrain.
        /// </summary>
        IEnumerator ChangeLevel(bool goUp)
        {
            _coroutineOn = true;

            var characters = CharsInsideElevator;
            characters.ForEach(c =>
            {
                // Disabling the agent lets the rider's transform be moved with the cabin; any
                // current action aimed at this elevator is removed with RemoveState(0).
                c.CharAgent.enabled = false;
                if (c.CurrentAction.ActionTarget == this) c.RemoveState(0);
            });
            
            MELRONIA.AudioSource.OneShot.Play("event:/Station/Elevator/DoorClose", Entrance.transform.position);
            string closeAnimation = goUp ? "Exterior close" : "Interior close";
            _animator.CrossFade(closeAnimation, 0f);
            // Waits until the close state is current and has played through at least once.
            while (!_animator.GetCurrentAnimatorStateInfo(0).IsName(closeAnimation) ||
                   _animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
                yield return null;
            
            // Only rides down to the terrain show the depressurisation effect and pause 1.5
            // seconds first.
            if (!goUp)
            {
                _soundGas = FMODUnity.RuntimeManager.CreateInstance("event:/VFX/GasWeak");
                _soundGas.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(Entrance.transform.position));
                depressurisationVFX.Play();
                yield return new WaitForSeconds(1.5f);
            }
            
            Vector3 StartPosition = CabineMaster.transform.localPosition;
            Vector3 Target = new Vector3(0, goUp ? PositionUp : PositionDown, 0);
            float lerp = 0;
            MELRONIA.AudioSource.OneShot.Play("event:/Station/Elevator/Move", Entrance.transform.position);
            // Ends only when the cabin sits exactly on Target, which the snap at lerp *
            // TranslationLength >= 1 guarantees. With 0.5, the cabin is halfway after one second
            // and arrives after two.
            while (Vector3.Distance(CabineMaster.transform.localPosition, Target) > 0f)
            {
                lerp += Time.deltaTime;
                CabineMaster.transform.localPosition = lerp * TranslationLength >= 1f ? Target : Vector3.Lerp(StartPosition, Target, lerp * TranslationLength);

                // Riders follow the cabin in height only, each at the height of the spot with its
                // index; riders beyond SpotInsideElevator.Count share the last spot's height.
                for (int i = 0; i < characters.Count(); i++)
                {
                    characters[i].transform.position = new Vector3(characters[i].transform.position.x,
                        SpotInsideElevator[Mathf.Min(i, SpotInsideElevator.Count - 1)].transform.position.y, characters[i].transform.position.z);
                }

                yield return null;
            }

            if(goUp) CharGoUpStation?.Invoke();
            
            for (int i = 0; i < characters.Count(); i++)
            {
                characters[i].SwitchInteriorLighting(goUp);
            }
            
            depressurisationVFX.Stop();
            _soundGas.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            _soundGas.release();
            _soundGas.clearHandle();
            
            MELRONIA.AudioSource.OneShot.Play("event:/Station/Elevator/DoorOpen", Entrance.transform.position);
            string openAnimation = goUp ? "Interior open" : "Exterior open";
            _animator.CrossFade(openAnimation, 0f);
            // Either idle state ends the wait, so each open animation must lead into one of them.
            while (!_animator.GetCurrentAnimatorStateInfo(0).IsName("Interior idle") &&
                   !_animator.GetCurrentAnimatorStateInfo(0).IsName("Exterior idle"))
                yield return null;

            foreach (var character in characters)
            {
                character.CharAgent.enabled = true;
                // InsideStation still holds the departure side: riders leaving the station unlock
                // SUIT, MINING and EVA1, and riders arriving there unlock GENERATOR.
                if (character.InsideStation.Value)
                {
                    IAController.Access.Unlock(IAController.TUTO.SUIT);
                    IAController.Access.Unlock(IAController.TUTO.MINING);
                    IAController.Access.UnlockWithoutTrigger(IAController.TUTO.EVA1);
                }
                else
                {
                    IAController.Access.Unlock(IAController.TUTO.GENERATOR);
                }

                // After the flip, RefRoom and the waiting spot follow the new side, so a rider who
                // left the station gets the terrain room and WaitingTerrain.
                character.InsideStation.Revert();
                character.RefRoom = character.InsideStation.Value
                    ? RefRoom
                    : GlobalRef.Access.TerrainRef;
                character.AnimController.RefreshCharSpeed();
                character.SetMoveTo(character, character.InsideStation.Value
                    ? WaitingStation.position
                    : WaitingTerrain.position, true, false);
            }

            // Cleared last, so buttons reappear only after every rider has been sent toward its
            // waiting spot.
            _cabineInsideStation = goUp;
            _coroutineOn = false;
        }

        public void ClampEntrances()
        {
            // Snaps each waiting spot to the nearest NavMesh point within 5 units; a spot with no
            // mesh that close is left unchanged.
            if (NavMesh.SamplePosition(WaitingStation.transform.position, out NavMeshHit hit1, 5f, NavMesh.AllAreas))
            {
                WaitingStation.position = hit1.position;
            }
            if (NavMesh.SamplePosition(WaitingTerrain.transform.position, out NavMeshHit hit2, 5f, NavMesh.AllAreas))
            {
                WaitingTerrain.position = hit2.position;
            }
        }
    }
}
