/*
 * Makes a resource seam drillable. On a new game it rolls the seam's remaining quantity, and it
 * offers a drill button to characters wearing an EVA suit. Choosing that button's index 0 builds a
 * walk, a turn and a looped drilling animation. On each frame of the loop, resource moves from the
 * seam into the shared stock until the character leaves, the stock fills or the seam is empty. An
 * empty seam unregisters from SeamManager and destroys its GameObject, and two inspector buttons
 * drop the seam onto the ground below it.
 */
using EasyButtons;
using FMODUnity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using MimeRia.Character;
using MimeRia.Engine;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public class SeamController : ControllerInteractable
{
    /// <summary>
    /// Ressource picks the balance keys read here (RESSOURCE_{Ressource}_SEAMS_QT and
    /// RESSOURCE_{Ressource}_RECOLT_SPEED) and the stock that receives the drilled amount.
    /// </summary>
    public RESSOURCES    Ressource;
    public CustomFloat Quantity;

    /// <summary>
    /// Both fields are set just before a Translate call that is passed this controller, so the
    /// prerequisite text sees the current resource and tool names.
    /// </summary>
    public string loc_ressource_name;
    public string loc_equipement;

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);

        // Only a new game rolls Quantity; in any other case this method leaves it untouched.
        if (newGame)
            Quantity.Value = EquilibrageManager.RandomInt($"RESSOURCE_{Ressource}_SEAMS_QT");
    }


    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
    {
        List<ActionButton> list = new List<ActionButton>();

        // Without an EVA suit the character gets no button at all, not a disabled one.
        if (!character.HasEvaSuite.Value)
            return list;

        // The button is usable only when the character carries a manual drill and the stock for
        // Ressource still has room; the prerequisite tooltip checks the same two conditions, and
        // state index 0 is the only index PossibleActionByIndex builds actions for.
        list.Add(new ActionButton(LocalizationManager.Translate("Action", "DRILL"), character, this,

                                  () => character.Inventory.HaveItem(ITEM.MANUAL_DRILL) && !RessourceManager.Access.StockageFull(Ressource),

                                  () => InfobullConstruction(character),

                                  SetStateByIndex(character, 0), 
                                  SKILL.DRILLING,
                                  IconeManager.Icone(ICON.ICON_ACTION_COLLECT))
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


                                      // The prerequisite panel is drawn only when at least one
                                      // requirement is unmet.
                                      if (l.Count() > 0)
                                          InfoBulleV2.Access.DrawOnlyPrerequisite(l);
                                  })) ;


        return list;
    }

    public string InfobullConstruction(ControllerChar character)
    {
        // Adds one line per unmet requirement, so the result is an empty string when the drill is
        // carried and the stock has room.
        StringBuilder toReturn = new StringBuilder();

        if (!character.Inventory.HaveItem(ITEM.MANUAL_DRILL))
            toReturn.AppendLine(LocalizationManager.Translate("Action", "DRILL_TOOLTIPS"));

        if (RessourceManager.Access.StockageFull(Ressource))
            toReturn.AppendLine(LocalizationManager.Translate("Action", "STOCK_FULL"));

        return toReturn.ToString();
    }

    public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
    {
        List<CharAction> outputList = new List<CharAction>();



        if (index == 0)
        {
            // Takes the nearest NavMesh point within 10 units of the seam in any area (mask -1),
            // so the character walks to reachable ground rather than to the seam itself.
            NavMesh.SamplePosition(this.transform.position, out NavMeshHit myNavHit, 10, -1);
            CharAction Action1 = character.MoveToSomeWhere(character, myNavHit.position, 3.0f);

            CharAction Action2 = character.RotateToSomebody(character, this, 0.5f);

            // The loop ends as soon as the character is asked to exit, the seam reaches zero or
            // the stock fills; its gauge is StockagePerOne scaled by 100, so for example 0.45
            // shows as 45.
            CharAction Action3 = ActionAnimationEnterExit(character, "anim_forage_character_entry", "anim_forage_character_exit", "anim_forage_character_loop",
                                                        () => character.ExitActionAsap.Value || Quantity.Value == 0 || RessourceManager.Access.StockageFull(Ressource))
                                                        .Do((action) => action.TriggerEachFrame += () =>
                                                        {
                                                            // Extraction counts only while the loop animation
                                                            // plays, so the entry and exit animations move
                                                            // nothing.
                                                            if (!character.AnimController.CheckAnimatorState("anim_forage_character_loop"))
                                                                return;

                                                            float toRemove = Time.deltaTime * EquilibrageManager.Value<float>($"RESSOURCE_{Ressource}_RECOLT_SPEED");

                                                            // The clamp keeps the seam from going negative:
                                                            // speed 2 at deltaTime 0.02 gives 0.04, but with
                                                            // only 0.03 left just 0.03 moves, and Quantity
                                                            // reaches 0, which triggers removal here and ends
                                                            // the action through the exit condition.
                                                            if (toRemove > Quantity.Value)
                                                                toRemove = Quantity.Value;

                                                            RessourceManager.Access.AddRessource(Ressource, toRemove);
                                                            Quantity.Value -= toRemove;

                                                            if (Quantity.Value == 0)
                                                            {
                                                                // The seam unregisters before it is destroyed, so
                                                                // the manager keeps no entry for the destroyed
                                                                // object.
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

        // Any index other than 0 yields an empty list.
        return outputList;
    }



    /// <summary>
    /// This editor button turns off the seam's own collider so the ray cast from 100 units above
    /// cannot hit it. It then snaps the seam to the first surface below and gives it a random
    /// rotation; with no hit, the seam stays put.
    /// </summary>
    [Button]
    public void RandomizeAtThisEmplacment()
    {
        GetComponent<Collider>().enabled = false;
        if (Physics.Raycast(this.transform.position + new Vector3(0, 100, 0), Vector3.down, out RaycastHit hit))
        {
            this.transform.position = hit.point;
            this.transform.rotation = UnityEngine.Random.rotation;
        }
        GetComponent<Collider>().enabled = true;
    }

    /// <summary>
    /// Does the same ground snap as RandomizeAtThisEmplacment but keeps the current rotation.
    /// </summary>
    [Button]
    public void ClampPosition()
    {
        GetComponent<Collider>().enabled = false;
        if (Physics.Raycast(this.transform.position + new Vector3(0, 100, 0), Vector3.down, out RaycastHit hit))
            this.transform.position = hit.point;
        GetComponent<Collider>().enabled = true;
    }
}
