/*
 * Runs a cabin where a character hands over or takes back an EVA suit, with the module and the
 * character each holding a flag for the suit. Initialization sets the cabin's look from HasEva,
 * the button is enabled only when those two flags differ, and action index 0 walks the character
 * to the module and then starts ActionEquipEva. That coroutine plays doors, walking in, window
 * tint, SwitchEVA and walking out in a fixed order. While it runs, _coroutineOn returns true.
 * SwitchEVA swaps both flags together and moves the oxygen level between the character and
 * OxygenLevel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EasyButtons;
using MELRONIA;
using MimeRia.Character;
using MimeRia.Slot;
using UnityEngine;
using MimeRia.Engine;


public  class ControllerModuleEVA : ControllerEngine
{
   [Space(20)]
   public CustomBool HasEva;

   public CustomFloat OxygenLevel;

   public float EquipLength;


   public MELRONIA.AudioSource audioSourceOpenDoor;
   
   public MELRONIA.AudioSource audioSourceCloseDoor;

   public Collider ColliderMoveStop;

   public Transform EntranceInside;

   public List<Renderer> Vitres;

   public Renderer VitreDessus;

   public Sprite SwitchEvaSActionSymbol;

   public List<GameObject> EvaPart;
   
   public GameObject CabineUnFusionned;
   public GameObject Openfusion;
   public GameObject ClosedFusion;
   
   public Transform LeftDoor;
   
   public Transform RightDoor;
   
   public string character_name;
   
   public string loc_jauge_name;

   /// <summary>
   /// Each installed EXTEND_O2 upgrade takes the balancing bonus percent off 1; for example, two
   /// installed upgrades with a bonus of 10 give 1 - 2 * 0.1 = 0.8.
   /// </summary>
   public float OxygenBoost => 1 - Upgrades.Count(u => u.Type == UPGRADE.EXTEND_O2 && u.Installed) * (EquilibrageManager.Value<float>(BalancingKey.UPG_EVA_SUIT_EXTEND_O2_BONUS) / 100);

   public override void Initialization(bool newGame, DataManager dataManager)
   {
      base.Initialization(newGame,dataManager);
      
      WindowsOpaque(false);

      audioSourceOpenDoor.Init(gameObject);
      audioSourceCloseDoor.Init(gameObject);
      
      // On a new game, a room slot that has a NewGameInstalledPrefab starts with an empty module.
      if (newGame && GetComponentInParent<RoomSlot>().NewGameInstalledPrefab != null)
      {
         HasEva.Value = false;
      }
      
      foreach (var VARIABLE in EvaPart)
      {
         VARIABLE.SetActive(HasEva.Value);
      }
      
      // The unfused cabin is shown only during the equip sequence; otherwise Openfusion marks an
      // empty module and ClosedFusion marks one that holds the suit.
      CabineUnFusionned.SetActive(false);
      Openfusion.SetActive(!HasEva.Value);
      ClosedFusion.SetActive(HasEva.Value);
      
   }

   /// <summary>
   /// The action's condition wraps this field in a lambda, so it reads whatever delegate the
   /// coroutine has assigned at each call rather than the one present when the action was built.
   /// </summary>
   private System.Func<bool> _coroutineOn = () => false;
   public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
   {
      
      List<ActionButton> buttons = new List<ActionButton>();

      // Enabled when exactly one side holds the suit and the module is not reserved; for example,
      // module true and character false differ, so the character can take the suit.
      buttons.Add(new ActionButton(LocalizationManager.Translate("Action", "EQUIP_EVA", this), character, actionTarget,
         () => character.HasEvaSuite.Value != HasEva.Value && !IsReserved.Value, null, SetStateByIndex(character, 0),
         symbol: IconeManager.Icone(ICON.ICON_ACTION_USE)).Do(button =>
      {
         button.SpecificInfobullConstructor = () =>
         {
            
            var prerequisites = new List<string>();

            // A prerequisite is listed only when both flags are equal and the module is free:
            // NOT_EVA when both hold a suit, EVA when neither does. Nothing is listed when the
            // module is reserved.
            if (character.HasEvaSuite.Value == HasEva.Value &&
                !IsReserved.Value)
            {
               character_name = character.CharName;       
               prerequisites.Add(LocalizationManager.Translate("PREREQUISITE", character.HasEvaSuite.Value ? "NOT_EVA" : "EVA", this));
            }


           

            if (prerequisites.Count() > 0)
            {
               Singleton<InfoBulleV2>.Access.DrawOnlyPrerequisite(prerequisites);
            }
            
         };
      }));

      return buttons;

   }

   public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
   {
      if (index == 0)
      {
         CharAction equipEvaAction = CoroutineAction(character,() => _coroutineOn.Invoke())
            .Do(a =>
         {
          
            // The goal manager's UnEquipEVA event is raised before the sequence coroutine starts
            // on this component.
            a.EnterTrigger += () => //equip EVA
            {
               Singleton<GoalManager>.Access.UnEquipEVA?.Invoke();
               StartCoroutine(ActionEquipEva(character));
             
             
            };
            a.Symbol = SwitchEvaSActionSymbol;
         }).WithoutSelectionCircle();
         return new List<CharAction>()
         {
            MoveToThisInteractable(character),
            equipEvaAction
         };
      }

      return new List<CharAction>();
   }
   
   /// <summary>
   /// Closed doors sit at local z 0; open doors sit at +100 on the right and -100 on the left.
   /// </summary>
   public void PositionDoors(bool close)
   {
      RightDoor.localPosition = new Vector3(0, 0, close ? 0 : 100);
      LeftDoor.localPosition = new Vector3(0, 0, close ? 0 : -100);
   }

   /// <summary>
   /// Both door tweens are joined and run for 1 second, scaled by time scale; the sound starts on
   /// start and gets its StartEnd parameter set to 1 on completion.
   /// </summary>
   public Sequence AnimateDoors(bool open)
   {
      if (open)
      {
          return DOTween.Sequence().Prepend(DOTween.To(() => RightDoor.localPosition.z, x => RightDoor.localPosition = new Vector3(0, 0, x),100, 1)).Join(DOTween.To(() => LeftDoor.localPosition.z, x => LeftDoor.localPosition = new Vector3(0, 0, x),-100, 1)).SetUpdate(false).OnStart(()=> audioSourceOpenDoor.Play(true)).OnComplete(()=>audioSourceOpenDoor.SetParameter(new MELRONIA.AudioSource.Parameter("parameter:/Generic/StartEnd",1)));

      }
      
     return DOTween.Sequence().Prepend(DOTween.To(() => RightDoor.localPosition.z, x => RightDoor.localPosition = new Vector3(0, 0, x),0, 1)).Join(DOTween.To(() => LeftDoor.localPosition.z, x => LeftDoor.localPosition = new Vector3(0, 0, x),0, 1)).SetUpdate(false).OnStart(()=> audioSourceCloseDoor.Play(true)).OnComplete(()=>audioSourceCloseDoor.SetParameter(new MELRONIA.AudioSource.Parameter("parameter:/Generic/StartEnd",1)));
   }

   /// <summary>
   /// Swaps the suit between the module and the character. When the module receives it, it stores
   /// the character's oxygen. When the character takes it, oxygen becomes 100 if an AUTO_RELOAD
   /// upgrade is installed, otherwise the stored OxygenLevel.
   /// </summary>
   public void SwitchEVA(ControllerChar character)
   {
      HasEva.Revert();
      character.HasEvaSuite.Revert();

      foreach (var VARIABLE in EvaPart)
      {
         VARIABLE.SetActive(HasEva.Value);
      }
      
      
      if (HasEva.Value)
      {
         OxygenLevel.Value = character.EvaOxygen.Value;
      }
      else
      {
         character.EvaOxygen.Value = Upgrades.Exists(u => u.Type == UPGRADE.AUTO_RELOAD && u.Installed) ? 100f : OxygenLevel.Value;
      }
      character.AnimController.RefreshCharSpeed();
      if (HasEva.Value)
      {
         Singleton<IAController>.Access.Unlock(IAController.TUTO.SUIT);
      }
      character.RefCharView.EquipEvaCombinaison(character.HasEvaSuite.Value);

   }

   [Button()]
   public void WindowsOpaque(bool value)
   {
      foreach (var renderer in Vitres)
      {
         DOTween.To(() => renderer.materials[1].GetFloat("_SmoothnessRemapMax"), x => renderer.materials[1].SetFloat("_SmoothnessRemapMax",x),
            value ? 0.403485f : 1f, 0.5f).Play();
         DOTween.To(() => renderer.materials[1].GetFloat("_SmoothnessRemapMin"), x => renderer.materials[1].SetFloat("_SmoothnessRemapMin",x),
            value ? 0.1938626f : 0.7f, 0.5f).Play();

      }
      DOTween.To(()=> VitreDessus.materials[2].GetFloat("_SmoothnessRemapMax"), x=> VitreDessus.materials[2].SetFloat("_SmoothnessRemapMax",x),
         value ? 0.403485f : 1f, 0.5f).Play();
      DOTween.To(()=> VitreDessus.materials[2].GetFloat("_SmoothnessRemapMin"), x=> VitreDessus.materials[2].SetFloat("_SmoothnessRemapMin",x),
         value ? 0.1938626f : 0.7f, 0.5f).Play();

   }
   IEnumerator ActionEquipEva(ControllerChar character)
   {
      _coroutineOn = () => true;
      CabineUnFusionned.SetActive(true);
      Openfusion.SetActive(false);
      ClosedFusion.SetActive(false);
      // If the module holds the suit, the doors snap closed and then animate open; otherwise they
      // are simply placed open.
      PositionDoors(HasEva.Value);
      if (HasEva.Value)
      {
         var opendoors = AnimateDoors(true).Play();
         yield return opendoors.WaitForCompletion();
         opendoors.Kill();
      }
     
      
      character.AnimController.SetNewPath(EntranceInside.position);
      character.AnimController.StartMove();
      
      // Movement is advanced by hand each frame until the character is inside the stop collider's
      // bounds.
      while (!ColliderMoveStop.bounds.Contains(character.transform.position))
      {
         Debug.Log("EVA");
         character.AnimController.MoveUpdate();
         yield return new WaitForEndOfFrame();
      }
      
      character.AnimController.MoveStop();
      character.AnimController.CrossFadeOnIdle(0.2f);
      yield return new WaitForSeconds(2f);
      
      var closeDoor = AnimateDoors(false).Play();
      yield return closeDoor.WaitForCompletion();
      closeDoor.Kill();
      // The windows turn opaque while the doors are closed, so the swap below happens out of view.
      WindowsOpaque(true);
      yield return new WaitForSeconds(3f);

      SwitchEVA(character);
      character.SwitchInteriorLighting(true);
      yield return new WaitForSeconds(3f);

      WindowsOpaque(false);
      var opendoors2 = AnimateDoors(true).Play();
      yield return opendoors2.WaitForCompletion();
      opendoors2.Kill();
      
      // After the swap, the character walks back out to the inherited Entrance point.
      character.AnimController.SetNewPath(Entrance.position);
      character.AnimController.StartMove();
      
      while (!character.AnimController.CharReachDestination(character.transform, Entrance.position))
      {
         character.AnimController.MoveUpdate();
         yield return new WaitForEndOfFrame();
      }
      character.AnimController.MoveStop();
      // The doors are closed again only if the module now holds the suit.
      if (HasEva.Value)
      {
         var doors = AnimateDoors(false).Play();
         yield return doors.WaitForCompletion();
         doors.Kill();
      }
     
      
      // The fused cabin variant is restored to match the new HasEva state before the flag is
      // released.
      CabineUnFusionned.SetActive(false);
      Openfusion.SetActive(!HasEva.Value);
      ClosedFusion.SetActive(HasEva.Value);
      character.Inventory.RefreshInteractableStuff();
      
      _coroutineOn = () => false;
      yield return null;
   }
}
