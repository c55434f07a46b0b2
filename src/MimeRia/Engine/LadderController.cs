/*
 * Moves a character up or down a ladder between the station interior and its roof, opening and
 * closing a trapdoor found above it. Installation defers the search for that trapdoor, which is a
 * raycast upward, and links it to this ladder and its highlight. The single button becomes move,
 * align, then a coroutine action whose end condition reads _coroutineOn. Entering that action
 * starts Monter, which climbs with the NavMeshAgent off, drives the trapdoor animator, then swaps
 * the character's inside and roof flags and its room before clearing the flag. The UI anchor and
 * the entrance switch with CameraData's DisplayInsideBtn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EasyButtons;
using MimeRia.Camera;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Serialization;

namespace MimeRia.Engine
{
    public class LadderController : ControllerEngine
    {
        /// <summary>
        /// Scales the per-frame slerp factor in RefreshCharacterOrientation.
        /// </summary>
        public float speed = 0.5f;
        
        [SerializeField] Transform UIpositionIN;
        [SerializeField] Transform UIpositionOutRoof;
        [SerializeField] Transform UIpositionTerrain;
        [SerializeField] Transform EntranceIn;
        [SerializeField] Transform EntranceRoof;
        
        public LayerMask Roof;
        /// <summary>
        /// Needs at least three points. Points 0 to 1 form the lower segment and 1 to 2 the upper
        /// one, and point 1 is also the height where the trapdoor opens or closes.
        /// </summary>
        public List<Transform> AnimationLine;

        private LadderTrapController _refTrappe;
        /// <summary>
        /// Swapped between always-true and always-false delegates by Monter. The action condition
        /// wraps it in a lambda so it reads the current delegate each time.
        /// </summary>
        private Func<bool> _coroutineOn = () => false;

        public ControllerChar SelectedChar => GlobalRef.Access.SelectedChar;
        /// <summary>
        /// While DisplayInsideBtn is false, the roof-side anchor and entrance are used.
        /// </summary>
        public override Transform UiTransform => !CameraData.Access.DisplayInsideBtn.Value? UIpositionOutRoof : UIpositionIN;
        public override Transform Entrance => !CameraData.Access.DisplayInsideBtn.Value? EntranceRoof : EntranceIn;

        public override void InstallEngine()
        {
            // The trapdoor link is not made immediately. Monter repeats ConfigureTrappe if the
            // reference is still missing or inactive when a climb starts.
            this.InstructionWithDelay(5, () => { ConfigureTrappe(); });
        }

        private void ConfigureTrappe()
        {
            // Relies on GetLadderTrappe finding a trapdoor within 10 units above this ladder.
            _refTrappe = GetLadderTrappe();
            _refTrappe.InstallLadder(this);
            GetComponent<HighLightInteractable>().AddRenderer(_refTrappe.RefHL);
        }

        [Button]
        public void ClampEntrances()
        {
            // Snaps each entrance onto the nearest NavMesh point within 5 units. If no point is
            // found, that entrance keeps its position.
            if (NavMesh.SamplePosition(this.EntranceIn.transform.position, out NavMeshHit hit, 5, NavMesh.AllAreas))
            {
                EntranceIn.position = hit.position;
            }
            if (NavMesh.SamplePosition(this.EntranceRoof.transform.position, out NavMeshHit hit2, 5, NavMesh.AllAreas))
            {
                EntranceRoof.position = hit2.position;
            }
        }

        public override System.Collections.Generic.List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
        {
            var list = new System.Collections.Generic.List<ActionButton>();
            
            // A character inside the station gets the "up" label, and any other character gets
            // "down".
            var act = new ActionButton(
                character.InsideStation.Value? LocalizationManager.Translate("Action", "LADDER_USE_UP") : LocalizationManager.Translate("Action", "LADDER_USE_DOWN"),
                character, actionTarget, () => !IsReserved.Value, null, SetStateByIndex(character, 0), SKILL.NONE,
                IconeManager.Icone(ICON.ICON_ACTION_USE)
            );
            list.Add(act);

            return list;
        }

        public override System.Collections.Generic.List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
        {
            switch (index)
            {
                case 0:
                    var charAction = CoroutineAction(character, () => _coroutineOn(), ACTION.NONE)
                        .Do(a=>a.Symbol = IconeManager.Icone(ICON.ICON_ACTION_USE))
                        .WithoutSelectionCircle();
                    // The climb starts when this third step is entered, after the move and align
                    // steps in the list.
                    charAction.EnterTrigger += () => StartCoroutine(Monter(character));
                    
                    return new List<CharAction>()
                    {
                        MoveToThisInteractable(character),
                        AlignToThisInteractable(character, 0.5f).WithoutAnimationLayerPose(),
                        charAction.WithoutAnimationLayerPose()
                    };
            }
            
            return new System.Collections.Generic.List<CharAction>();
        }
        
        [Button]
        public void LogCoroutineCB() => Debug.Log(_coroutineOn());

        private IEnumerator Monter(ControllerChar character)
        {
            // Covers a missing link when a climb begins before the delayed configuration or after
            // the trapdoor was disabled.
            if (_refTrappe == null || !_refTrappe.isActiveAndEnabled)
            {
                ConfigureTrappe();
            }
            
            _coroutineOn = () => true;
            // The direction is captured once, because InsideStation is only flipped at the end.
            bool goUp = character.InsideStation.Value;
            // The agent is disabled so it no longer drives the transform while the animation moves
            // the character off the NavMesh.
            character.GetComponent<NavMeshAgent>().enabled = false;
            character.AnimController.CrossFadeOnAnimation(goUp? "Climb ladder up" : "ladder_down_start", .15f);

            if (goUp)
            {
                // Climbing continues until the character is 1.5 below the roof entrance. For
                // example, with the roof entrance at y = 6, the loop ends once y ≥ 4.5.
                while (character.transform.position.y < EntranceRoof.position.y - 1.5f)
                {
                    RefreshCharacterOrientation(character);
                    // The trapdoor opens once the character is within 0.5 below line point 1. The
                    // IsName check stops the open state and its VFX from restarting every frame.
                    if (character.transform.position.y > AnimationLine[1].position.y - .5f)
                    {
                        if (!_refTrappe._animator.GetCurrentAnimatorStateInfo(0).IsName("open"))
                        {
                            _refTrappe._animator.CrossFadeInFixedTime("open", 0);
                            this.InstructionWithDelay(_refTrappe.offsetVFX, ()=>_refTrappe.Depre.Play());
                        }
                    }

                    yield return null;
                }
                
                // The character plays the top exit animation and the coroutine waits for idle
                // before closing the trapdoor behind them.
                character.AnimController.CrossFadeOnAnimation("ladder_up_end", .7f);
                while (!character.AnimController.IsIdle)
                {
                    yield return null;
                }

                _refTrappe._animator.CrossFadeInFixedTime("close", 0);
            }
            else
            {
                // Going down, the trapdoor opens at once, the loop stops 0.3 above the inside
                // entrance, and the trapdoor closes once the character passes 0.5 below line point
                // 1.
                _refTrappe._animator.CrossFadeInFixedTime("open", 0);
                this.InstructionWithDelay(_refTrappe.offsetVFX, ()=>_refTrappe.Depre.Play());
                while (character.transform.position.y > EntranceIn.position.y + .3f)
                {
                    RefreshCharacterOrientation(character);
                    if (character.transform.position.y < AnimationLine[1].position.y - .5f)
                    {
                        if (!_refTrappe._animator.GetCurrentAnimatorStateInfo(0).IsName("close"))
                        {
                            _refTrappe._animator.CrossFadeInFixedTime("close", 0);
                        }
                    }
                    yield return null;
                }
            }

            // Once the climb ends, the agent is re-enabled, InsideStation is reverted, OnRoof is
            // set to its opposite, and RefRoom becomes this ladder's room when inside or the
            // terrain otherwise.
            character.GetComponent<NavMeshAgent>().enabled = true;
            
            character.InsideStation.Revert();
            character.OnRoof.Value = ! character.InsideStation.Value;
            
            character.RefRoom = character.InsideStation.Value? RefRoom : GlobalRef.Access.TerrainRef;
            
            // Makes the coroutine action's condition report that the climb has finished.
            _coroutineOn = () => false;
        }

        private void RefreshCharacterOrientation(ControllerChar character)
        {
            // Uses the lower segment while the character's y plus 1 is still below line point 1,
            // and the upper segment after that.
            var diff = character.transform.position.y + 1 < AnimationLine[1].position.y ? AnimationLine[1].position - AnimationLine[0].position : AnimationLine[2].position - AnimationLine[1].position;
            diff.Normalize();
                
            var rot = Quaternion.FromToRotation(character.transform.up, diff);
            // Blends toward the rotation that maps the current up vector onto the segment,
            // combined with EntranceIn's rotation. At 60 fps with speed 0.5, the factor is about
            // 0.008 per frame, so alignment is gradual.
            character.transform.rotation = Quaternion.Slerp(character.transform.rotation, rot * EntranceIn.rotation, Time.deltaTime * speed);
        }

        [Button]
        public LadderTrapController GetLadderTrappe()
        {
            // Casts upward 10 units against the Roof layers and returns the first hit whose
            // parents hold a LadderTrapController. RaycastAll results are not ordered by distance,
            // and the method returns null when nothing matches.
            var hits = Physics.RaycastAll(transform.position, Vector3.up, 10, Roof);
            foreach (var hit in hits)
            {
                if (hit.collider.GetComponentInParent<LadderTrapController>())
                {
                    return hit.collider.GetComponentInParent<LadderTrapController>();
                }
            }

            return null;
        }
    }
}
