/*
 * Offers two sport actions on an engine. Index 0 runs on a treadmill: on enter it applies a
 * tiredness effect, hand constraints, animation and carpet scrolling, and on exit it undoes them.
 * Each frame it adds mental health, which is also summed in the blackboard for the log. Index 1 is
 * a bench action at EntranceBancMuscu. Either action can grant an IN_SHAPE buff scaled by its
 * duration. Balancing values are read on each property access.
 */
using System.Collections.Generic;
using DG.Tweening;
using MimeRia.Character;
using static MimeRia.Character.CharacterJauge;
using MimeRia.Engine;
using UnityEngine;
using UnityEngine.Events;

public class SportEngineController : ControllerEngine
{
   
   public Transform RightTarget;
   public Transform LeftTarget;

  

   private SKILL SkillDoingSport => EquilibrageManager.Value<SKILL>(BalancingKey.ACTION_SPORT_ENGINE_SPORT_SKILL);
   private float SportBonus => EquilibrageManager.Value<float>(BalancingKey.ACTION_SPORT_ENGINE_SPORT_POWER);
   private float SportMalus => EquilibrageManager.Value<float>(BalancingKey.ACTION_SPORT_ENGINE_SPORT_EFFECT);

   public float centerTranslatePower = 1f;

   public MeshRenderer carpetMat;
   
   public Transform EntranceBancMuscu;

   public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
   {
       var button = base.AvailableButton(character, actionTarget);

       button.Add(new ActionButton(Singleton<LocalizationManager>.Access.GetLocalizedText("Action", "SPORT"), character, this, null, null,new UnityAction(() =>  SetStateByIndex(character, 0).Invoke()), SkillDoingSport, IconeManager.Icone(ICON.ICON_ACTION_ATHLETICS)));

       return button;
   }

   public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
   {
      switch (index)
      {
         case 0:
            List<CharAction> action = new CharAction(character,this,() =>
            {
                // A named key lets the exit trigger remove exactly this tiredness modifier.
                character.GetJauge(JAUGE.TIREDNESS).AutoDecreaseBonus["action sport malus"] = SportMalus;
                var equipmentManager = character.GetComponentInChildren<CharEquipmentManager>();
                equipmentManager.AddHandConstraint(LeftTarget, true);
                equipmentManager.AddHandConstraint(RightTarget, false);
                character.AnimController.CrossFadeOnAnimation("Running_treadmill");
                carpetMat.material.DOFloat(-1, "_OffsetSpeed", 2f).Play();
                // ApplyRMToChar is disabled so the running animation does not move the character
                // off the treadmill; the exit trigger re-enables it.
                character.GetComponentInChildren<MimeRia.Character.ApplyRMToChar>(true).enabled = false;
            }
            ,
               () =>
               {
                   character.GetComponentInChildren<CharEquipmentManager>().DestroyConstraints();
                   character.AnimController.CrossFadeOnAnimation("Idle");
                   character.GetJauge(JAUGE.TIREDNESS).AutoDecreaseBonus.Remove("action sport malus");
                   carpetMat.material.DOFloat(0, "_OffsetSpeed", .5f).Play();
                   character.GetComponentInChildren<MimeRia.Character.ApplyRMToChar>(true).enabled = true;
               }, () =>
               {
                   // The gain is SportBonus per minute; for example, a SportBonus of 6 adds 0.1
                   // per second.
                   character.AddJaugeValue(JAUGE.MENTAL_HEALTH, Time.deltaTime * SportBonus / 60);
                  // Pulls the character toward Entrance at centerTranslatePower units per second
                  // to keep it centred on the treadmill.
                  character.transform.position = Vector3.MoveTowards(character.transform.position,Entrance.position,centerTranslatePower * Time.deltaTime);
               }
               , () => character.IsJaugeFull(JAUGE.MENTAL_HEALTH),
               symbol: IconeManager.Icone(ICON.ICON_ACTION_ATHLETICS),
               skill: SkillDoingSport,
               action: ACTION.SPORT)
               .Do(a => a.EnterTrigger += () => a.SetBB("TotalMentalHealth", 0f))
               .Do(a => a.TriggerEachFrame += () => a.IncreamentBBFloat("TotalMentalHealth",Time.deltaTime * SportBonus / 60))
               .Do(a=> a.ExitTrigger += () =>
               {
                   character.AddLogMentalHealth(a.GetBB<float>("TotalMentalHealth"),"ACTION_SPORT_ENGINE");
               })
               .Do(a => a.ExitTrigger += () =>
               {
                   character.GetJauge(JAUGE.MENTAL_HEALTH).JaugePreview =
                       () => new CharJauge.SJaugePreview(0, 1);
               })
               .Do(a => a.EnterTrigger += () => character.GetJauge(JAUGE.MENTAL_HEALTH).JaugePreview = () => new CharJauge.SJaugePreview(character.CurrentJaugeCapage(JAUGE.MENTAL_HEALTH),1))
               .Do(a => a.ExitTrigger += () => character.GetJauge(JAUGE.TIREDNESS).JaugePreview = () => new CharJauge.SJaugePreview(0,2))
               .Do(a => a.EnterTrigger += () => character.GetJauge(JAUGE.TIREDNESS).JaugePreview = () => new CharJauge.SJaugePreview(0, 1))
               .Do(a =>  a.ExitTrigger += () =>
               {        
                   // The buff requires an installed ENHANCED_PROTECTION upgrade and more than 5
                   // seconds of running. Its length scales with time; for example, a balancing
                   // length of 10 and a timer of 120 give 20. JaugeAmount falls from 1 to 0 over
                   // that length.
                   if (Upgrades.Exists(u => u.Type == UPGRADE.ENHANCED_PROTECTION && u.Installed) && a.Timer > 5f)
                   {
                       float length = EquilibrageManager.Value<float>("BUFF_IN_SHAPE_LENGTH") * a.Timer / 60;
                       character.AddNewBuff(BUFFNAME.IN_SHAPE, character,false,false)
                           .Do(b =>
                           {
                               b.Length = length;
                               b.RemainingLength = () => length - b.Timer;
                               b.JaugeAmount = () => (1- b.Timer /length);
                           });
                   }
                  
               }).AddMoveToAndAlignTo();

            return action;
         case 1:
            CharAction actionMuscu = ActionAnimationEnterExit(character,"","","",()=> false, null,0.1f,actionID:ACTION.SPORT_MUSCU, alignRotation:true).Do(a =>
            {
               a.Skill = SkillDoingSport;
               a.ExitTrigger += () =>
               {
                  // Unlike the treadmill, the bench needs no upgrade but needs more than 30
                  // seconds.
                  if (a.Timer > 30f)
                  {
                     float length = EquilibrageManager.Value<float>("BUFF_IN_SHAPE_LENGTH") * a.Timer / 60;
                     character.AddNewBuff(BUFFNAME.IN_SHAPE, character,false,false)
                       .Do(b =>
                       {
                        b.Length = length;
                        b.RemainingLength = () => length - b.Timer;
                        b.JaugeAmount = () => (1- b.Timer /length);
                       });
                  }
               };
            });
            
            // Moves to the bench entrance, aligns within 0.5 seconds to it, then runs the bench
            // action.
            return new List<CharAction>() {character.MoveToSomeWhere(character, EntranceBancMuscu.position),AlignToThisInteractable(character,0.5f,EntranceBancMuscu), actionMuscu };
         default:
            return new List<CharAction>();
      }
   }
}
