/*
 * Gives sulphur wells the seam drilling flow without the EVA suit check. Their extraction rate
 * depends on a SistemicElement on the same GameObject, which is cached during Initialization. Each
 * harvest frame picks one of two balance rates by whether that element is active. The prerequisite
 * tooltip, clamped extraction and self-removal once empty work as in the base seam.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Character;
using MimeRia.Engine;
using UnityEngine;

public class SulfureWell : SeamController
{
    /// <summary>
    /// The harvest reads this field on every frame, so Initialization must have run before drilling
    /// starts.
    /// </summary>
    SistemicElement _refSistemicElement;


    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        _refSistemicElement = GetComponent<SistemicElement>();
    }


    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
    {
        List<ActionButton> list = new List<ActionButton>();

        // Unlike the base seam, this button has no suit check, passes null instead of tooltip text
        // and has no icon argument.
        list.Add(new ActionButton(LocalizationManager.Translate("Action", "DRILL"), character, this,

                                  () => character.Inventory.HaveItem(ITEM.MANUAL_DRILL) && !RessourceManager.Access.StockageFull(Ressource),

                                  null,

                                  SetStateByIndex(character, 0), 
                                  SKILL.DRILLING)
                                  .Do((button) => button.SpecificInfobullConstructor = () =>
                                  {
                                      List<string> l = new List<string>();

                                      if (RessourceManager.Access.StockageFull(Ressource))
                                      {
                                          loc_ressource_name = RessourceManager.Access.RessourceName(Ressource);
                                          l.Add(LocalizationManager.Translate("PREREQUISITE", "GENERIC_STOCKAGE", this));
                                      }



                                      if (!character.Inventory.HaveItem(ITEM.MANUAL_DRILL))
                                      {
                                          loc_equipement = ItemManager.ItemName(ITEM.MANUAL_DRILL);
                                          l.Add(LocalizationManager.Translate("PREREQUISITE", "HAVE_ITEM", this));
                                      }


                                      if (l.Count() > 0)
                                          InfoBulleV2.Access.DrawOnlyPrerequisite(l);
                                  })) ;


        return list;
    }

    public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
    {
        List<CharAction> outputList = new List<CharAction>();

        if (index == 0)
        {
            // The character walks straight to the well's position rather than to a sampled NavMesh
            // point, with 4.0f in place of 3.0f; the last two arguments go to MoveToSomeWhere as
            // given.
            CharAction Action1 = character.MoveToSomeWhere(character, this.transform.position, 4.0f, false, 10f);

            CharAction Action2 = character.RotateToSomebody(character, this, 0.5f);

            CharAction Action3 = ActionAnimationEnterExit(character, "anim_forage_character_entry", "anim_forage_character_exit", "anim_forage_character_loop",
                                                        () => character.ExitActionAsap.Value || Quantity.Value == 0 || RessourceManager.Access.StockageFull(Ressource))
                                                        .Do((action) => action.TriggerEachFrame += () =>
                                                        {
                                                            if (!character.AnimController.CheckAnimatorState("anim_forage_character_loop"))
                                                                return;

                                                            // The key holds two rates: Item1 is used while the
                                                            // well is inactive and Item2 while it is active.
                                                            Tuple<float, float> recoltes = EquilibrageManager.TwoValues<float, float>($"RESSOURCE_{Ressource}_RECOLT_SPEED");

                                                            // For example, rates (0.5, 3) at deltaTime 0.02 move
                                                            // 0.01 per frame while inactive and 0.06 while
                                                            // active.
                                                            float toRemove = Time.deltaTime * (_refSistemicElement.IsActif ? recoltes.Item2 : recoltes.Item1);

                                                            // The clamp keeps Quantity at zero or above and lets
                                                            // it reach 0, which both ends the loop and removes
                                                            // the well.
                                                            if (toRemove > Quantity.Value)
                                                                toRemove = Quantity.Value;

                                                            RessourceManager.Access.AddRessource(Ressource, toRemove);
                                                            Quantity.Value -= toRemove;

                                                            if (Quantity.Value == 0)
                                                            {
                                                                // The well is removed through SeamManager, so it is
                                                                // tracked with the other seams.
                                                                SeamManager.Access.RemoveElement(this);
                                                                Destroy(this.gameObject);
                                                            }
                                                        })
                                                        .Do((a) => a.Skill = SKILL.DRILLING)
                                                        .Do((a) => a.JaugeParameter = () => 100 * RessourceManager.Access.RessourceByType(Ressource).StockagePerOne)
                                                        .Do((a) => a.Symbol = RessourceManager.Access.RessourceSymbol(Ressource));


                



            outputList.Add(Action1);
            outputList.Add(Action2);
            outputList.Add(Action3);

        }

        // Only index 0 produces actions.
        return outputList;
    }
}
