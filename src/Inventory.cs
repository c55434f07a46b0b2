/*
 * Models a container as a list of typed slots and applies item effects to the character that owns
 * it. AddItem moves one unit per loop pass. It fills partial stacks first, then empty slots of the
 * item's type, then ANY slots, and it removes from the last matching slot. Each unit moved calls
 * OnAdd or OnRemove, and equipment is refreshed once at the end. MoveItemToAnotherInventory swaps
 * two slots' items across inventories and runs the same hooks on both sides. TriggerItemEachFrame
 * feeds OnEachFrame for per-frame consumables such as the oxygen bottle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EasyButtons;
using MimeRia.Character;
using UnityEngine;

using static ItemManager;

[Serializable]
public class InventorySlot
{
    public int Index;
    public ITEM_SLOT Type;
    public Item CurrentItem;
    public bool IsEmpty => CurrentItem.EnumName == ITEM.NONE;

    /// <summary>
    /// Index is not compared, and Item does not override Equals, so two slots match only when they
    /// hold the same Item instance and have the same Type.
    /// </summary>
    public override bool Equals(object obj)
    {
        return obj is InventorySlot slot
            && CurrentItem.Equals(slot.CurrentItem)
            && Type == slot.Type;
    }

    public InventorySlot(int index)
    {
        Index = index;
        Type = ITEM_SLOT.NONE;
        CurrentItem = new();
    }

    /// <summary>
    /// Shares the source's Item instance rather than copying it, so a count change made through
    /// either slot shows in both.
    /// </summary>
    public InventorySlot(InventorySlot inventorySlot)
    {
        Index = inventorySlot.Index;
        Type = inventorySlot.Type;
        CurrentItem = inventorySlot.CurrentItem;
    }

    public InventorySlot(int index, ITEM_SLOT type)
    {
        Index = index;
        Type = type;
        CurrentItem = new();
    }
}

[Serializable]
public class Inventory
{
    public List<InventorySlot> Slots;
    public ControllerInteractable RefInteractable;

    public List<Item> AllItem => Slots.Where(s => !s.IsEmpty).Select(s => s.CurrentItem).ToList();

    /// <summary>
    /// Checks room for the whole quantity: the free room of this item's stacks, then a full stack
    /// in each empty slot of the item's own type or ANY.
    /// </summary>
    public bool CanAddItems(ITEM type, int quantity)
    {
        // Example with a stack size of 5: a slot holding 3 adds 2, and two empty ANY slots add 10,
        // so up to 12 units fit. Max(0, …) ignores overfilled stacks, and Max(1, …) counts at
        // least one unit per empty slot.
        int room = Slots.Where(s => s.CurrentItem.EnumName == type).Sum(s => Mathf.Max(0, s.CurrentItem.RemainingStack)) +
            Slots.Count(s => s.IsEmpty && (s.Type == ItemSlotType(type) || s.Type == ITEM_SLOT.ANY)) * Mathf.Max(1, new Item(type, 1).MaxCount);
        return room >= quantity;
    }


    public int NumberItem(ITEM item)
    {
        return Slots.FindAll(s => s.CurrentItem.EnumName == item).Sum(i => i.CurrentItem.Count);
    }

    public bool HaveItem(ITEM item)
    {
        return Slots.Any(s => s.CurrentItem.EnumName == item);
    }

    public void TriggerItemEachFrame()
    {
        // AllItem builds a new list, so an OnEachFrame call that removes an item does not alter
        // the collection being iterated. The hook runs once per occupied slot, not once per unit.
        AllItem.ForEach(item => OnEachFrame(item.EnumName, RefInteractable));
    }

    [Button]
    public void AddItem(ITEM type, int count)
    {
        // Positive counts add. Zero or negative counts take the remove branch, where zero only
        // triggers the refresh.
        if (count > 0)
        {
            while (count != 0)
            {
                if (Slots.Any(s => s.CurrentItem.EnumName == type && s.CurrentItem.RemainingStack > 0))
                    Slots.Find(s => s.CurrentItem.EnumName == type && s.CurrentItem.RemainingStack > 0).CurrentItem.Count++;
                else if (Slots.Any(s => s.IsEmpty && s.Type == ItemSlotType(type)))
                    Slots.Find(s => s.IsEmpty && s.Type == ItemSlotType(type)).CurrentItem = new(type, 1);
                else if (Slots.Any(s => s.IsEmpty && s.Type == ITEM_SLOT.ANY))
                    Slots.Find(s => s.IsEmpty && s.Type == ITEM_SLOT.ANY).CurrentItem = new(type, 1);
                else
                    break;
                // Counted down and OnAdd fires only when a slot took the unit; a full
                // inventory drops the surplus silently.
                count--;
                OnAdd(type, RefInteractable);
            }
        }
        else // Remove
        {
            while (count != 0)
            {
                // Single-unit stacks are emptied first, then the last larger stack is decremented.
                // With same-item slots holding 3 and 1, removing 2 clears the 1 and leaves the 3
                // at 2.
                if (Slots.Any(s => s.CurrentItem.EnumName == type && s.CurrentItem.Count == 1))
                    Slots.Last(s => s.CurrentItem.EnumName == type && s.CurrentItem.Count == 1).CurrentItem = new();
                else if (Slots.Any(s => s.CurrentItem.EnumName == type && s.CurrentItem.Count > 1))
                    Slots.Last(s => s.CurrentItem.EnumName == type && s.CurrentItem.Count > 1).CurrentItem.Count--;
                else
                    break;

                count++;
                // Runs after the slot has changed, which OnRemove's HaveItem check for the gloves
                // relies on.
                OnRemove(type, RefInteractable);
            }
        }
        RefreshInteractableStuff();
    }

    public void AddItem(InventorySlot item, bool remove = false)
    {
        // With remove set, the slot's whole count becomes a removal of that many units of the
        // item, taken by the normal removal order.
        AddItem(item.CurrentItem.EnumName, remove ? -item.CurrentItem.Count : item.CurrentItem.Count);
    }

    [Button]
    public void InitializeEmptyUnivseralSlot(int number)
    {
        // Discards the current slots directly; no OnRemove hook runs for the items they held.
        Slots.Clear();
        for (int i = 0; i < number; i++)
        {
            Slots.Add(new(i, ITEM_SLOT.ANY));
        }
    }

    public void RefreshInteractableStuff()
    {
        if (RefInteractable as ControllerChar != null)
            RefInteractable.GetComponentInChildren<CharEquipmentManager>()?.RefreshEquipment(RefInteractable as ControllerChar);
    }

    public static void MoveItemToAnotherInventory(Inventory fromInventory, InventorySlot from, Inventory toInventory, InventorySlot to)
    {
        // Slots are fetched by the parameters' Index, so each Index must equal that slot's
        // position in its own inventory's list.
        InventorySlot slotFromInventory = fromInventory.Slots[from.Index];
        InventorySlot slotToInventory = toInventory.Slots[to.Index];
        // fromInventoryItem holds what the destination slot held and is written into the source
        // slot; toInventoryItem travels the other way.
        Item fromInventoryItem = toInventory.Slots[to.Index].CurrentItem;
        Item toInventoryItem = fromInventory.Slots[from.Index].CurrentItem;
        slotFromInventory.CurrentItem = fromInventoryItem;
        slotToInventory.CurrentItem = toInventoryItem;
        // Effects use the moved items, read before the swap.
        toInventory.OnAdd(toInventoryItem.EnumName, toInventory.RefInteractable);
        fromInventory.OnRemove(toInventoryItem.EnumName, fromInventory.RefInteractable);
        // An empty side contributes ITEM.NONE, which neither hook's switch handles, so only the
        // real item's effects change.
        fromInventory.OnAdd(fromInventoryItem.EnumName, fromInventory.RefInteractable);
        toInventory.OnRemove(fromInventoryItem.EnumName, toInventory.RefInteractable);
        fromInventory.RefreshInteractableStuff();
        toInventory.RefreshInteractableStuff();
    }

    public void OnAdd(ITEM item, ControllerInteractable interactable)
    {
        ControllerChar character = interactable as ControllerChar;
        if (character == null) return;

        switch (item)
        {
            case ITEM.IVA_REPAIR_TOOL: character.ModifySkills(SKILL.REPARATION, EquilibrageManager.Value<int>(BalancingKey.ITEM_IVA_REPAIR_TOOL_POWER)); break;
            // The gloves write a single keyed modifier, so several pairs give the same bonus as
            // one; the repair tool adds its power once per unit.
            case ITEM.EXO_GLOVES: character.TaskSpeedModificator["EXO_GLOVES"] = EquilibrageManager.Value<float>(BalancingKey.ITEM_EXO_GLOVES_POWER); break;
        }
    }

    public void OnRemove(ITEM item, ControllerInteractable interactable)
    {
        ControllerChar character = interactable as ControllerChar;
        // The repair tool's effect is reversed for each unit taken out; the gloves' once none is left.
        if (character == null)
            return;

        switch (item)
        {
            case ITEM.IVA_REPAIR_TOOL: character.ModifySkills(SKILL.REPARATION, -EquilibrageManager.Value<int>(BalancingKey.ITEM_IVA_REPAIR_TOOL_POWER)); break;
            case ITEM.EXO_GLOVES: if (!interactable.Inventory.HaveItem(item)) character.TaskSpeedModificator.Remove("EXO_GLOVES"); break;
        }
    }

    public static void OnEachFrame(ITEM item, ControllerInteractable interactable)
    {
        ControllerChar character = interactable as ControllerChar;
        if (character == null || !interactable.Inventory.HaveItem(item))
            return;
        switch (item)
        {
            case ITEM.OXYGEN_BOTTLE:
                // Below 5 oxygen, one bottle refills both the suit and the gauge to 100. The
                // bottle is then consumed through AddItem, which also runs OnRemove.
                if (character.GetJauge(JAUGE.OXYGEN).Jauge.Value < 5)
                {
                    character.EvaOxygen.Value = 100;
                    character.GetJauge(JAUGE.OXYGEN).Jauge.Value = 100;
                    character.Inventory.AddItem(ITEM.OXYGEN_BOTTLE, -1);
                }
                break;
        }
    }
}
