/*
 * Refills a character's EVA oxygen. The button's tooltip lists an EVA-suit prerequisite when the
 * character has no suit. Index 0 becomes move, align and a boost action that fills EvaOxygen each
 * frame and shows a full oxygen preview while active. Both the align and boost steps lower the
 * pipes on enter, and the boost exit raises them. StartDownPipe stops running coroutines before
 * starting a new blend, so only the latest direction animates.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using EasyButtons;
using QFSW.QC;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.Serialization;

namespace MimeRia.Engine
{
    public class StationRechargeO2 : ControllerBooster
    {
        public SkinnedMeshRenderer Tuyau1;
        public SkinnedMeshRenderer Tuyau2;
        
        public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
        {
            var actionButtons = new List<ActionButton>();

            actionButtons.Add(
                new ActionButton(
                    UtilityClass.Translate(Action_BoostName), character, actionTarget,
                    () => BoostAvailable(character), null,
                    SetStateByIndex(character, 0),
                    SKILL.NONE, IconeManager.Icone(ICON.ICON_ACTION_OXYGEN))
                .Do(button => button.SpecificInfobullConstructor = () => {
                    List<string> prerequisites = new List<string>();
                
                    if (!character.HasEvaSuite.Value)
                    {
                        // loc_character_name is assigned just before Translate receives this
                        // object.
                        loc_character_name = character.CharName;
                        prerequisites.Add(LocalizationManager.Translate("PREREQUISITE", "EVA", this));
                    } 
            
                    // The prerequisite-only tooltip is drawn only when at least one requirement is
                    // missing.
                    if(prerequisites.Count() > 0){
                        InfoBulleV2.Access.DrawOnlyPrerequisite(prerequisites);
                    }
                }));

            return actionButtons;
        }

        public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
        {
            switch (index)
            {
                case 0:

                    var deliverOxygenCharAction = AlignToThisInteractable(character, 0.5f).WithoutAnimationLayerPose();
                    // Lowering the pipes already on the align step starts the animation before the
                    // refill begins.
                    deliverOxygenCharAction.EnterTrigger += () => StartDownPipe(true);
                    return new List<CharAction>
                    {
                        MoveToThisInteractable(character),
                        deliverOxygenCharAction,
                        new CharAction(
                            character, this,
                            () => {
                                StartDownPipe(true);
                                // Notifies LoadOxygen listeners, if any, and unlocks the SUIT
                                // tutorial entry without triggering it.
                                GoalManager.Access.LoadOxygen?.Invoke();
                                IAController.Access.UnlockWithoutTrigger(IAController.TUTO.SUIT);
                            },
                            () =>
                            {
                                StartDownPipe(false);
                            },
                            () => {
                                // Adds 100/Length() per second plus the gauge's decrease, with
                                // bounds 0 and 100. For example, Length() = 20 and a decrease of 1
                                // give 6 per second, so an empty tank fills in about 16.7 seconds.
                                character.EvaOxygen.AddWithBorn(Time.deltaTime * (100 / this.Length() + character.GetDecreaseJaugePerSec(Jauge)), 0, 100);
                            },
                            () => {
                                // The end of the action is left to the base class's ExitCondition
                                // for this character.
                                return ExitCondition(character);
                            },
                            null,
                            null,
                            "",
                            true,
                            IconeManager.Icone(ICON.ICON_ACTION_OXYGEN),
                            () => character.GetJaugeValue(Jauge).Value,
                            animWhenEntering: true,
                            action: ACTION.BOOST
                        )
                        .Do(a => a.EnterTrigger += () => {
                            // Shows a preview of 100 with mode value 2 while refilling, and exit
                            // restores (0, 1).
                            character.GetJauge(JAUGE.OXYGEN).JaugePreview = () => new CharacterJauge.CharJauge.SJaugePreview(100, 2); 
                        })
                        .Do(a => a.ExitTrigger += () => {
                            character.GetJauge(JAUGE.OXYGEN).JaugePreview = () => new CharacterJauge.CharJauge.SJaugePreview(0, 1); 
                        })
                        .WithoutAnimationLayerPose()
                    };
            }

            return new List<CharAction>();
        }
        
        [Button]
        public void StartDownPipe(bool value)
        {
            // Stops every coroutine on this component, not only a pipe blend, so a reversal
            // interrupts the previous direction cleanly.
            StopAllCoroutines();
            StartCoroutine(DownPipes(value));
        }

        IEnumerator DownPipes(bool value) 
        {
            // Blend shape 0 goes from 0 to 45 when lowering and back when raising.
            float start = value?  0 : 45;
            float target = value? 45 : 0;
            
            float totalTime = 0;

            // totalTime is in seconds and Lerp clamps it, so the weight lands exactly on the
            // target after one second and the inequality loop ends.
            while (Tuyau1.GetBlendShapeWeight(0) != target) 
            {
                totalTime += Time.deltaTime;
                float lerp = Mathf.Lerp(start, target, totalTime);
                Tuyau1.SetBlendShapeWeight(0, lerp);
                // Both pipes always share the same weight.
                Tuyau2.SetBlendShapeWeight(0, lerp);
                yield return null;
            }

            yield return null;
        }
    }
}
