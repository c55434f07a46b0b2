/*
 * Lets a character sleep on this booster to refill a gauge. A single sleep button is offered while
 * the booster is unreserved and its action conditions pass, and index 0 becomes an enter, idle and
 * exit animation sequence that moves the character to the bed first. Gauge is gained only while
 * the idle animation is playing. Entering the action sets a tiredness preview, and exiting resets
 * it.
 */
using System.Collections.Generic;
using EasyButtons;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.AI;

namespace MimeRia.Engine
{
    public class ControllerCouchette : ControllerBooster
    {
        /// <summary>
        /// Stays inactive until InstallEngine enables it.
        /// </summary>
        public GameObject PhysiqueCollider;

        public override void InstallEngine()
        {
            base.InstallEngine();
            // The collider is switched on only after the base booster installation has run.
            PhysiqueCollider.SetActive(true);
        }

        public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
        {
            var actionButtons = new List<ActionButton>();

            // The button is built only when the booster is free and ConditionAction accepts the
            // character. The lambda passed below repeats the reservation check together with
            // BoostAvailable, so availability can be evaluated again after the list exists.
            if (!IsReserved.Value && ConditionAction.ListCondition(ActionConditions, character))
            {
                actionButtons.Add(
                    new ActionButton(
                        UtilityClass.Translate(Action_BoostName), character, actionTarget,
                        () => BoostAvailable(character) && !IsReserved.Value, null,
                        SetStateByIndex(character, 0),
                        SKILL.NONE, IconeManager.Icone(ICON.ICON_ACTION_SLEEP)));
            }

            return actionButtons;
        }

        public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
        {
            switch (index)
            {
                case 0:
                    // Index 0 is the only defined action. Its end condition is the gauge being
                    // full, so sleeping stops by itself once IsJaugeFull returns true.
                    return ActionAnimationEnterExit(character,
                        "sleep_in_bed_start",
                        "sleep_in_bed_end",
                        "sleep_in_bed_idle",
                        () => character.IsJaugeFull(Jauge),
                        null,
                        0.1f,
                        ACTION.BOOST,
                        true)
                        .Do(a =>
                        {
                            a.TriggerEachFrame += () =>
                            {
                                // The start and end animations give nothing; only frames spent in
                                // the idle state count.
                                if (character.AnimController.CheckAnimatorState("sleep_in_bed_idle"))
                                {
                                    // Each frame adds 100/Length() per second plus the gauge's
                                    // per-second decrease. For example, with Length() = 50 and a
                                    // decrease of 0.5, the gain is 2 + 0.5 = 2.5 points per
                                    // second.
                                    character.AddJaugeValue(Jauge, Time.deltaTime * 100 / Length() +
                                                                   Time.deltaTime *
                                                                   character.GetDecreaseJaugePerSec(Jauge));
                                }
                            };
                            a.Symbol = IconeManager.Icone(ICON.ICON_ACTION_SLEEP);
                            a.JaugeParameter = () => character.GetJaugeValue(Jauge).Value;
                        })
                        .Do(a =>
                        {
                            a.EnterTrigger += () =>
                            {
                                // This always targets the TIREDNESS gauge, whatever Jauge holds,
                                // and previews CurrentJaugeCapage(Jauge) with mode value 2.
                                character.GetJauge(JAUGE.TIREDNESS).JaugePreview =
                                    () => new CharacterJauge.CharJauge.SJaugePreview(
                                        character.CurrentJaugeCapage(Jauge),
                                        2);
                            };
                        })
                        .Do(a =>
                        {
                            a.ExitTrigger += () =>
                            {
                                // Restores the neutral preview (0, 1). The oxygen station uses the
                                // same pair on exit.
                                character.GetJauge(JAUGE.TIREDNESS).JaugePreview =
                                    () => new CharacterJauge.CharJauge.SJaugePreview(0, 1);
                            };
                        })
                        .WithoutAnimationLayerPose()
                        .AddMoveToAndAlignToWithoutPose();
            }

            // Any index other than 0 produces no actions.
            return new List<CharAction>();
        }
    }
}
