/*
 * Runs a timed crafting batch at a table that turns station resources into inventory items.
 * AvailableButton offers a start button while idle, or resume and cancel buttons while a batch is
 * running, and stores the character in CurrentChar. NewCraft deducts the resources for the whole
 * batch and sends CurrentChar into the resume action. That action counts ItemLengthTime down every
 * frame and adds one item to the station inventory each time the timer runs out. StopCraft ends
 * the batch and refunds only the items not yet made.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Character;
using MimeRia.Engine;
using MimeRia.Room;
using MimeRia.Slot;
using UnityEngine.Events;

public class CraftTableController : ControllerEngine
{
    public CustomFloat ItemLengthTime;
    private float ItemLengthMax;
    public CustomInt NbItemToCraft;
    public ITEM CraftedItem;
    public CustomBool IsCrafting = new CustomBool(false);
    public CustomBool IsPaused = new CustomBool(false);
    public ControllerChar CurrentChar;
    public Action EndCraftCallback;

    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);
        this.SaveProperty(CraftedItem, "craftedItem");;
    }

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        if (!newGame)
        {
            CraftedItem = this.LoadProperty<ITEM>("craftedItem");
        }
    }

    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
    {
        List<ActionButton> buttons = base.AvailableButton(character, actionTarget);
        // Stored so that NewCraft can later start the resume action for this same character.
        CurrentChar = character;

        // The indexes passed to SetStateByIndex pick cases in PossibleActionByIndex: 0 opens the
        // armory panel, 2 resumes and 1 cancels.
        if (!IsCrafting.Value)
        {
            buttons.Add(new ActionButton(LocalizationManager.Translate("Action", "CRAFTER"), character, this, null, null, () => { SetStateByIndex(character, 0)(); }, SKILL.CRAFTING, IconeManager.Icone(ICON.ICON_ACTION_CRAFT)));
        }
        else
        {
            buttons.Add(new ActionButton(LocalizationManager.Translate("Action", "RESUME"), character, this, null, null, () => { SetStateByIndex(character, 2)(); }, SKILL.CRAFTING, IconeManager.Icone(ICON.ICON_ACTION_CRAFT)));
            buttons.Add(new ActionButton(LocalizationManager.Translate("Action", "ACTION_CANCEL"), character, this, null, null, () => { SetStateByIndex(character, 1)(); }, SKILL.NONE, IconeManager.Icone(ICON.ICON_ACTION_CANCEL)));
        }

        return buttons;
    }

    public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
    {
        switch (index)
        {
            case 0:
                return new List<CharAction>
                {
                    new CharAction(character, this).Do(a => a.EnterTrigger += () =>
                    {
                        Singleton<PannelManager>.Access.OpenArmoryPanel(character, this);
                    }) 
                };
            case 1:
                return new CharAction(character, this)
                    .Do(a => a.EnterTrigger += () => { StopCraft(); }).ToList();
            case 2:
                return new CharAction(character, this, null, null, null, null, null, null,"", true, IconeManager.Icone(ICON.ICON_SKILL_CRAFTING), null, true, SKILL.CRAFTING)
                    .Do(a => a.EnterTrigger += () =>
                    {
                        Debug.Log("Reprendre");
                        // After a load ItemLengthMax is still 0, and the gauge divides by it, so
                        // it is recovered from the item's craft length.
                        if (ItemLengthMax <= 0)
                        {
                            ItemLengthMax = new Item(CraftedItem, 1).Craftable.CraftLength;
                        }
                    })
                    .Do(a => a.TriggerEachFrame += () =>
                    {
                        // Pow(0, skill) is 1 at skill 0 and 0 for positive skill, so an unskilled
                        // character gets a divisor of 1 and a craftTime of 5, and ItemLengthTime
                        // drops by one unit every 5 seconds. With skill 4 and an impact of 0.5 the
                        // divisor is 2, so craftTime is 2.5.
                        float craftTime = 5f / (Mathf.Pow(0, character.GetCharacterSkill(SKILL.CRAFTING)) + character.GetCharacterSkill(SKILL.CRAFTING) * EquilibrageManager.Value<float>(BalancingKey.ACTION_CRAFT_TABLE_CRAFT_SKILL_IMPACT));
                        ItemLengthTime.Value -= Time.deltaTime / craftTime;
                        // Each time the timer expires one item is produced and the timer restarts,
                        // so a batch of 3 with length 10 at a craftTime of 5 takes 150 seconds.
                        if (ItemLengthTime.Value <= 0)
                        {
                            NbItemToCraft.Value -= 1;
                            ItemLengthTime.Value = ItemLengthMax;
                            Singleton<StationManager>.Access.Inventory.AddItem(CraftedItem, 1);

                            // The test is for exactly 0, so the batch ends when its last item is
                            // added.
                            if (NbItemToCraft.Value == 0)
                            {
                                IsCrafting.Value = false;

                                EndCraftCallback?.Invoke();
                            }
                        }
                    })
                    .Do(a => a.AutoExitAction = () => !IsCrafting.Value)
                    .Do(a => a.JaugeParameter = () => (1 - ItemLengthTime.Value / ItemLengthMax) * 100)
                    .AddMoveToAndAlignTo();
            default:
                return new List<CharAction>();
        }
    }

    public void NewCraft(ITEM type, float lengthCraft, int numberItem)
    {
        ItemLengthTime.Value = lengthCraft;
        // ItemLengthMax is not saved; after loading, resuming takes it from the crafted item's length.
        ItemLengthMax = lengthCraft;
        NbItemToCraft.Value = numberItem;
        CraftedItem = type;
        IsCrafting.Value = true;
        // The whole batch is paid up front: 3 items that each cost 2 of a resource remove 6 units
        // of it.
        new Item(CraftedItem, 1).Craftable.Resources.ForEach(r => Singleton<RessourceManager>.Access.AddRessource(r.Resource, -(NbItemToCraft.Value * r.Cost)));

        // CurrentChar comes from the last AvailableButton call, and the trailing () runs the state
        // change at once.
        SetStateByIndex(CurrentChar, 2)();
    }

    public void StopCraft()
    {
        IsCrafting.Value = false;
        StopAllCoroutines();
        // Only the unmade remainder is refunded: for 3 items costing 2 each, after one is made 2
        // remain and 4 units come back.
        new Item(CraftedItem, 1).Craftable.Resources.ForEach(r => Singleton<RessourceManager>.Access.AddRessource(r.Resource, (NbItemToCraft.Value * r.Cost)));
    }
}
