/*
 * Runs a drilling well. On install, a coroutine lowers the slot's drill collar from its initial
 * height to the terrain and keeps CubeForrage2 on it. After initialization, a repeating check
 * every second sets the "convoyage" animator flag. The single harvest button becomes move, align,
 * and a harvesting action that collects each frame and plays the VFX while it is active.
 */
using System.Collections;
using System.Collections.Generic;
using QFSW.QC;
using MimeRia.Character;
using MimeRia.Slot;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;
using UnityEngine.VFX;
using UnityEngine.VFX.Utility;

namespace MimeRia.Engine
{
    public class PuitForrage : ControllerProductor
    {
        public Transform CubeForrage2;
        public VisualEffect VFX;
        
        public override void InstallEngine()
        {
            base.InstallEngine();
            StartCoroutine(InitializeSlot());
        }

        public override void Initialization(bool newGame, DataManager dataManager)
        {
            base.Initialization(newGame, dataManager);

            this.InstructionWithDelayRepeating(1, () =>
            {
                // Each second the flag is true when the AUTOMATIC_RECOLT upgrade is not installed
                // and Stock() minus RessourceAmount is under 0.99. For example, Stock() = 10 and
                // an amount of 9.5 gives 0.5, so the flag is true.
                this._animatorRef.SetBool("convoyage", !Upgrades.Find(upg=>upg.Type is UPGRADE.AUTOMATIC_RECOLT).Installed && Stock() - RessourceAmount.Value <  0.99f);
            }, false);
        }

        IEnumerator InitializeSlot()
        {
            // time advances by 0.3 per second, so the loop runs for about 10 seconds. Lerp clamps
            // its factor to 1, so the collar reaches the terrain height after about 3.3 seconds
            // and then stays there.
            float time = 0;
            var slot = GetComponentInParent<ForageSlot>();
            var terrainHeight = slot.GetTerrainHeight().y;
            while (time < 3)
            {
                slot.Collier.localPosition = new Vector3(0, Mathf.Lerp(slot.initialPosition, terrainHeight, time), 0);
                // CubeForrage2 follows the collar's world position each frame.
                CubeForrage2.position = slot.Collier.position;
                time += Time.deltaTime * 0.3f;
                yield return null;
            }
        }

        public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
        {
            var actionButtons = new List<ActionButton>();

            // The button is gated only by RecoltAvailable and shows the resource's symbol and the
            // harvest skill.
            actionButtons.Add(
                new ActionButton(
                    this.RecoltName,
                    character, actionTarget, () => RecoltAvailable(), null,
                    SetStateByIndex(character, 0), this.RecoltSkill,
                    RessourceManager.Access.RessourceSymbol(Ressource))
            );

            return actionButtons;
        }

        public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
        {
            switch (index)
            {
                case 0:
                    var chrActions = new List<CharAction>();
                    chrActions.Add(MoveToThisInteractable(character));

                    chrActions.Add(
                        AlignToThisInteractable(character, 0.5f)
                    );

                    chrActions.Add(
                        new CharAction(
                            character,
                            this,
                            () => { AnimatorRef.SetBool("convoyage", true); },
                            () => { AnimatorRef.SetBool("convoyage", false); },
                            () => { Recolt(character); },
                            () => RessourceAmount.Value == 0 || RessourceManager.Access.StockageFull(Ressource),
                            null,
                            null,
                            "",
                            true,
                            RessourceManager.Access.RessourceSymbol(Ressource),
                            () => (1 - StockRemainingPerOne) * 100,
                            animWhenEntering: true,
                            skill: this.RecoltSkill,
                            action: ACTION.RECOLT
                        ).Do(a =>
                        {
                            a.EnterTrigger += () =>
                            {
                                // The drilling VFX plays only between entering and exiting the
                                // harvest action.
                                VFX.Play();
                            };
                            a.ExitTrigger += () =>
                            {
                                VFX.Stop();
                            };
                        })
                    );
                    
                    return chrActions;
            }

            return new List<CharAction>();
        }
    }
}
