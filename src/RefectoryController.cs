/*
 * Lets a character eat at a refectory for a hunger boost. The action is offered only when the
 * controller is free and its conditions hold, and the EVA suit blocks it. PossibleActionByIndex
 * picks a free chair and builds a chain for it: walk to the chair, align with it, then run an
 * enter/loop/exit eating animation. The chair's Reserved flag is held by triggers on each step.
 * While the loop plays, hunger rises and resources are paid each frame, and a vomit check on exit
 * forces a penalty state when meals come too close together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EasyButtons;
using FMODUnity;
using MELRONIA;
using QFSW.QC;
using TMPro;
using MimeRia.Camera;
using MimeRia.Character;
using MimeRia.Engine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization.SmartFormat;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class RefectoryController : ControllerBooster
{   
    public List<RefectoryChair> ChairEntrance;

    /// <summary>
    /// The entrance is always the first chair's transform; the setter just forwards to the base.
    /// </summary>
    public override Transform Entrance
    {
        get { return ChairEntrance[0].transform; }
        protected set { base.Entrance = value; }
    }

    /// <summary>
    /// A character counts as seated when closer than 0.35 units to the chair.
    /// </summary>
    private bool CharacterInChair(ControllerChar character,RefectoryChair chair)
    {
        return Vector3.Distance(chair.transform.position, character.transform.position) < 0.35f;
    }

    /// <summary>
    /// Reads the same balancing key that scales the per-frame hunger gain below.
    /// </summary>
    private float BonusSnack
    {
        get { return EquilibrageManager.Value<float>(BalancingKey.ACTION_REFECTORY_BOOST_POWER); }
    }

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
    }

    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);
    }

    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
    {
        List<ActionButton> actions = new List<ActionButton>();
        if (!IsReserved.Value && ConditionAction.ListCondition(ActionConditions, character))
        {
            actions.Add(new ActionButton(UtilityClass.Translate(Action_BoostName), character, actionTarget,
                () => !character.HasEvaSuite.Value, null, SetStateByIndex(character, 0, true, false), SKILL.NONE,
                IconeManager.Icone(ICON.ICON_ACTION_EAT)).Do((button) =>
                {
                    button.SpecificInfobullConstructor = () =>
                    {
                        if (character.HasEvaSuite.Value)
                        {
                            // The character's name is stored on the controller before the
                            // prerequisite text is translated with this as its source.
                            loc_character_name = character.CharName;
                            Singleton<InfoBulleV2>.Access.DrawOnlyPrerequisite(new List<string>
                            {
                                LocalizationManager.Translate("PREREQUISITE", "NOT_EVA", this)
                            });
                        }
                    };
                })
            );
        }

        return actions;
    }

    public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
    {
        // chairsAvailable is computed before checking index; with no free seat no action is built.
        var chairsAvailable = ChairEntrance.FindAll(c => !c.Reserved);
        // With no free chair, no action is built for any index.
        if (chairsAvailable.Count == 0)
        {
            return new List<CharAction>();
        }
        // Within 10 units of the controller, the free chair whose entry point is nearest is
        // chosen; farther away, a random free one. For example, if chairs 1 and 3 of four are free
        // and the character is far, Random.Range(0, 2) yields 0 or 1, and IndexOf maps that back
        // to chair 1 or 3.
        var entranceNumber = Vector3.Distance(character.transform.position, this.transform.position) < 10
            ? ChairEntrance.IndexOf(chairsAvailable.OrderBy(s => Vector3.Distance(character.transform.position, s.ChairEntrance.position)).First())
            : ChairEntrance.IndexOf(chairsAvailable[Random.Range(0, chairsAvailable.Count())]);
        if (index == 0) //Boost 
        {
            var goToEntrance = character.MoveToSomeWhere(character, ChairEntrance[entranceNumber].ChairEntrance.position, -1, false, 2f);
            // The navigation agent is disabled when aligning starts; it is re-enabled by this
            // step's exit and by the eating step's exit.
            var turnTheChair = AlignToThisInteractable(character, 0.5f, ChairEntrance[entranceNumber].ChairEntrance).WithoutAnimationLayerPose().Do((action) =>
            {
                action.EnterTrigger += () =>
                {
                    character.CharAgent.enabled = false;
                };
            });
            
            // The chair is reserved during the walk and released when the walk ends; each later
            // step re-reserves it on enter.
            goToEntrance.EnterTrigger += () =>
            {
                ChairEntrance[entranceNumber].Reserved = true;
            };
            goToEntrance.ExitTrigger += () =>
            {
                ChairEntrance[entranceNumber].Reserved = false;
            };

            turnTheChair.EnterTrigger += () =>
            {
                if (ChairEntrance[entranceNumber].Reserved)
                {
                    SetStateByIndex(character, 0, true, false);
                }

                ChairEntrance[entranceNumber].Reserved = true;
            };
            turnTheChair.ExitTrigger += () =>
            {
                ChairEntrance[entranceNumber].Reserved = false;
            };
            turnTheChair.ExitTrigger += () =>
            {
                character.CharAgent.enabled = true;
            };

            return new List<CharAction>
            {
               goToEntrance,
               turnTheChair,
               ActionAnimationEnterExit(character, "eat_refectory_start", "eat_refectory_end", "eat_refectory", () => ExitCondition(character), () =>
               {
                   ChairEntrance[entranceNumber].SwitchAnimation(false);
                   MELRONIA.AudioSource.OneShot.Play("event:/Station/StaffRoom/TrayClose", character.transform.position);
               },0.1f,ACTION.BOOST,true).Do((action) =>
               {
                   // The chair's Reserved flag is managed by these triggers, so the action's own
                   // reservation is turned off.
                   action.AutoExitAction = () => ExitCondition(character);
                   action.AutoReservation = false;
                   action.TriggerEachFrame += () =>
                   {
                       if (character.AnimController.CheckAnimatorState("eat_refectory"))
                       {
                           // Gain per second is (100 / Length) * (power / 100), so a full Length
                           // adds exactly the power value. For example, with Length 10 and power
                           // 50, it adds 5 per second and 50 in total.
                           character.AddJaugeValue(Jauge, Time.deltaTime * (100 / Length())*(EquilibrageManager.Value<float>(BalancingKey.ACTION_REFECTORY_BOOST_POWER)/100));
                           // Payment fractions of deltaTime / Length sum to 1 over a full Length;
                           // both gain and payment happen only while the eat_refectory state
                           // plays.
                           RessourceManager.PayEachFrame(Cost(), Time.deltaTime/Length());
                       }
                   };
                   action.Symbol = IconeManager.Icone(ICON.ICON_ACTION_EAT);
                   action.EnterTrigger += () =>
                   {
                       ChairEntrance[entranceNumber].Reserved = true;
                       ChairEntrance[entranceNumber].SwitchAnimation(true);
                       MELRONIA.AudioSource.OneShot.Play("event:/Station/StaffRoom/TrayOpen",
                           character.transform.position);
                       
                       character.EatTiming.Add(Singleton<UI_PreAlphaFPSDisclamer>.Access.SecondEllapsed.Value);
                       character.GetJauge(JAUGE.HUNGER).JaugePreview =()=>
                       {
                           // The preview is the boost length times BonusSnack over Length, capped
                           // at the character's current hunger capacity.
                           var preview = EquilibrageManager.Value<float>(BalancingKey.ACTION_REFECTORY_BOOST_LENGTH) * BonusSnack / Length();
                           if (preview > character.CurrentJaugeCapage(JAUGE.HUNGER))
                           {
                               preview = character.GetJauge(JAUGE.HUNGER).CurrentJaugeCapage();
                           }
                           return new CharacterJauge.CharJauge.SJaugePreview(preview, 2);
                       };
                   };
                   action.ExitTrigger += () =>
                   {
                       ChairEntrance[entranceNumber].Reserved = false;
                       
                       // With at least three recorded meals, the newest is compared with the third
                       // newest. For example, meals at 100, 130 and 150 with a limit of 60 give
                       // 50, which is under the limit, so after a delay of 3 the character leaves
                       // all actions, enters state 10, its timings are cleared and a notification
                       // centers the camera on it.
                       if (character.EatTiming.Count() > 2)
                       {
                           var timing = character.EatTiming[^1] - character.EatTiming[^3];
                           if (timing < Singleton<EquilibrageManager>.Access.GetValue<float>("ACTION_CHARACTER_VOMIT_LIMIT"))
                           { 
                               this.InstructionWithDelay(3f, () =>
                               {
                                   character.ForceExitAllActions();
                                   character.SetStateByIndex(character,10,true).Invoke();
                                   character.EatTiming.Clear();
                                   Singleton<NotificationManager>.Access.NewNotification(10,IconeManager.Icone(ICON.ICONEVENT_VOMITE),null,() => Singleton<CameraController>.Access.CenterCamera(character.transform.position),"",Smart.Format(LocalizationManager.Translate("Description","NOTIF_VOMIT"),character));
                               });

                           }
                       }
                       // The hunger preview is reset to zero once eating ends.
                       character.GetJauge(JAUGE.HUNGER).JaugePreview =()=> new CharacterJauge.CharJauge.SJaugePreview(0,1);
                       character.CharAgent.enabled = true;
                   
                   };
                   // Progress is shown as a percentage of the elapsed Timer over Length.
                   action.JaugeParameter = () => (action.Timer*100)/Length();

               }).WithoutAnimationLayerPose(),
            };
        }

        // Any index other than 0 yields no action.
        return new List<CharAction>();
    }
}
