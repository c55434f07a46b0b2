/*
 * Shows an Inventory's slots as InventoryItem views cloned from ItemPrefab under Content, where
 * view i is bound to slot index i. Initialize must run first: it stores the root parent and the
 * drag and double-click callbacks that every later view creation reuses. It then builds one view
 * per existing slot, or creates MaxItemEmpty empty slots if there are none. Additions go through
 * Inventory and are followed by UpdateAll, which refreshes each view and then raises
 * OnUpdateUIEvent.
 */
using EasyButtons;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class InventoryStorage : MonoBehaviour
{
    public Transform Content;
    public GameObject ItemPrefab;
    public UnityEvent OnUpdateUIEvent;
    public List<InventoryItem> Items = new List<InventoryItem>();
    public List<InventoryItem> TmpItems = new List<InventoryItem>();
    public Inventory Inventory;

    private int MaxItemEmpty;
    private int EmptySpaceMin;
    private Transform RootParent;
    private UnityAction<InventoryItem> _onBeginDragEvent;
    private UnityAction<InventoryItem> _onDoubleClick;
    private UnityAction _onEndDragEvent;


    public void Initialize(Inventory inventory, int maxItemEmpty, int emptySpaceMin, Transform rootParent, UnityAction<InventoryItem> onBeginDragEvent, UnityAction onEndDragEvent, UnityAction<InventoryItem> onDoubleClick)
    {
        _onBeginDragEvent = onBeginDragEvent;
        _onEndDragEvent = onEndDragEvent;
        _onDoubleClick = onDoubleClick;
        RootParent = rootParent;
        MaxItemEmpty = maxItemEmpty;
        EmptySpaceMin = emptySpaceMin;

        Inventory = inventory;
        if (Inventory.Slots.Count == 0)
        {
            GenerateBaseEmpty();
        }
        else
        {
            for (int i = 0; i < Inventory.Slots.Count; i++)
            {
                var item = Instantiate(ItemPrefab, Content).GetComponent<InventoryItem>();
                Items.Add(item);
                item.Initialize(Inventory, i, RootParent, this, onBeginDragEvent, onEndDragEvent, onDoubleClick);
            }
        }
        UpdateAll();
    }
    private void OnDestroy()
    {
        // RemoveAllListeners drops only listeners added at runtime, not ones set in the Inspector.
        OnUpdateUIEvent.RemoveAllListeners();
    }
    /// <summary>
    /// True only when the number of empty slots is strictly above EmptySpaceMin: with EmptySpaceMin
    /// 3, exactly three empty slots give false. A null Slots list also gives false, because the
    /// lifted comparison against null is false.
    /// </summary>
    private bool HasEmptySpace()
    {
        return Inventory.Slots?.FindAll(i => i.IsEmpty)?.Count() > EmptySpaceMin;
    }
    /// <summary>
    /// Appends to Slots and Items together so both lists grow by the same count, and each new view
    /// points at the slot of type ANY just added for it.
    /// </summary>
    public void AddEmpty(int count)
    {
        for (int i = 0; i < count; i++)
        {
            var item = Instantiate(ItemPrefab, Content).GetComponent<InventoryItem>();
            // Each new slot takes its position in Slots as its index.
            int index = Inventory.Slots.Count;
            InventorySlot inventorySlot = new InventorySlot(index);
            inventorySlot.Type = ITEM_SLOT.ANY;
            Inventory.Slots.Add(inventorySlot);
            Items.Add(item);
            item.Initialize(Inventory, index, RootParent, this, _onBeginDragEvent, _onEndDragEvent, _onDoubleClick);
        }
    }
    /// <summary>
    /// Adds views without adding slots, binding them to indices 0 to count-1, so they show slots
    /// that already exist at those positions.
    /// </summary>
    public void AddFakeEmpty(int count)
    {
        for (int i = 0; i < count; i++)
        {
            var item = Instantiate(ItemPrefab, Content).GetComponent<InventoryItem>();
            Items.Add(item);
            item.Initialize(Inventory, i, RootParent, this, _onBeginDragEvent, _onEndDragEvent, _onDoubleClick);
        }
    }
    [Button]
    public void GenerateBaseEmpty()
    {
        AddEmpty(MaxItemEmpty);
    }
    [Button]
    public void UpdateAll()
    {
        for (int i = 0; i < Items.Count; i++)
        {
            Items[i].UpdateUI();
        }
        OnUpdateUIEvent?.Invoke();
    }
    [Button]
    public void RemoveAll()
    {
        Items.ForEach(i => Destroy(i.gameObject));
        Items.Clear();
    }
    public void AddItem(ITEM type, int count)
    {
        Inventory.AddItem(type, count);
        UpdateAll();
    }
    public void AddItem(List<InventorySlot> item)
    {
        item.ForEach(i => AddItem(i));
    }
    /// <summary>
    /// Grows the list by EmptySpaceMin new empty slots whenever empty slots do not exceed
    /// EmptySpaceMin, so the grid keeps free room as it fills.
    /// </summary>
    public void AddItem(InventorySlot item)
    {
        if (HasEmptySpace() == false)
        {
            AddEmpty(EmptySpaceMin);
        }
        Inventory.AddItem(item, false);
        UpdateAll();
    }
    public enum SortingType
    {
        Module,
        Consumable,
        Main,
        All
    }
    /// <summary>
    /// The int is cast to SortingType: 0 Module, 1 Consumable, 2 Main, 3 All. All views are
    /// destroyed and rebuilt one per slot first, so disabled flags from an earlier sort do not
    /// carry over.
    /// </summary>
    public void SortItems(int type)
    {
        Items.ForEach(a => Destroy(a.gameObject));
        Items.Clear();
        for (int i = 0; i < Inventory.Slots.Count(); i++)
        {
            var item = Instantiate(ItemPrefab, Content).GetComponent<InventoryItem>();
            Items.Add(item);
            item.Initialize(Inventory, i, RootParent, this, _onBeginDragEvent, _onEndDragEvent, _onDoubleClick);
        }

        // For All no case matches and the list stays empty, but the disabling loop below is
        // skipped.
        List<InventorySlot> everythingButType = new List<InventorySlot>();
        switch ((SortingType)type)
        {
            case SortingType.Module:
                everythingButType = Inventory.Slots.Where(s => s.CurrentItem.Type == ITEM_SLOT.IVA_MODULE || s.CurrentItem.Type == ITEM_SLOT.EVA_MODULE).ToList();
                break;
            case SortingType.Consumable:
                everythingButType = Inventory.Slots.Where(s => s.CurrentItem.Type == ITEM_SLOT.IVA_CONSO || s.CurrentItem.Type == ITEM_SLOT.EVA_CONSO).ToList();
                break;
            case SortingType.Main:
                everythingButType = Inventory.Slots.Where(s => s.CurrentItem.Type == ITEM_SLOT.IVA_MAIN || s.CurrentItem.Type == ITEM_SLOT.EVA_MAIN).ToList();
                break;
        }

        if ((SortingType)type is not SortingType.All)
        {
            for (int i = 0; i < Items.Count(); i++)
            {
                // A view is disabled when its slot is outside the matching list and not empty. If
                // no slot matches, TrueForAll on an empty list is true without testing the
                // predicate, so every view is disabled, empty ones included.
                if (everythingButType.TrueForAll(it => it != Items[i].CurrentSlot && Items[i].CurrentSlot.IsEmpty == false))
                {
                    Items[i].DisableItem = true;
                }
            }
        }

        UpdateAll();
    }
}
