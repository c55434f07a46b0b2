/*
 * Drives the armory screen. It sorts every craftable item into three collapsible category tabs,
 * based on whether the item's prerequisites are met and whether it is craftable, and re-sorts
 * whenever one of its resource amounts changes. The tabs open and close as an accordion. It also
 * gives the station storage and character equipment panels the same drag and double-click
 * handlers, so items move between the station inventory and the character. Initialize must supply
 * the controller and craft table before Start runs, because Start reads both.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Character;
using MimeRia.Room;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ArmoryPanelManager : Singleton<ArmoryPanelManager>
{
    public StationStorageManager StationStorage;
    public CharacterEquipmentManager CharacterEquipment;
    public List<Item> CraftableItems;
    public List<Item> CraftablePrefab;
    public List<Item> UncraftablePrefabs;
    public List<Item> PrerequisitePrefabs;

    public ArmoryCategoryPrefab Craftable;
    public ArmoryCategoryPrefab Uncraftable;
    public ArmoryCategoryPrefab Prerequisite;

    public ArmoryCategoryPrefab CurrentTab;

    /// <summary>
    /// Cached in Start and reversed: GetComponentsInChildren returns parents before children, so
    /// after reversal nested groups come before their parents when Refresh marks them.
    /// </summary>
    private List<LayoutGroup> Layouts;

    public UnityAction<ArmoryCategoryPrefab> OnClickTabAction;
    public ArmoryItemDescription ItemDescription;
    public ControllerChar Controller;
    public CraftTableController TableController;
    
    [EasyButtons.Button]
    public List<Item> GetAllCraftableItems()
    {
        return ItemManager.CreateItemsForCrafting();
    }

    public void Initialize(ControllerChar controller, CraftTableController tableController)
    {
        Controller = controller;
        TableController = tableController;
    }
    protected override void Start()
    {
        base.Start();

        OnClickTabAction += OnClickTab;
        Layouts = transform.GetComponentsInChildren<LayoutGroup>().ToList();
        Layouts.Reverse();
        CurrentTab = Craftable;

        CraftableItems = GetAllCraftableItems();
        // Zero-cost resources and NONE prerequisites are dropped here, so zero-cost resources also
        // get no amount listener below.
        CraftableItems.ForEach(c => c.Craftable.Resources.RemoveAll(r => r.Cost == 0));
        CraftableItems.ForEach(c => c.Craftable.Prerequisites.RemoveAll(r => r == INTERACTABLE.NONE));

        // A change to any remaining resource amount re-runs SortCraftable, so items move between
        // tabs as stock changes. OnDestroy unregisters the same handlers by walking this same
        // list.
        CraftableItems.ForEach(i => i.Craftable.Resources.ForEach(r => Singleton<RessourceManager>.Access.RessourceByType(r.Resource).Amount.RegisterEvent(SortCraftable)));

        // SortCraftable ignores both arguments; this call builds the first partition before any
        // tab is opened.
        SortCraftable(0, 0);

        UnityAction<InventoryItem> onBeginDragEvent = (InventoryItem it) =>
        {
            CharacterEquipment.OnDragColorItems(it);
            CharacterEquipment.OnDragToggleTab(it);
            StationStorage.OnDragColorItems(it);
        };

        UnityAction onEndDragEvent = () =>
        {
            ResetDragColor();
            CharacterEquipment.ResetDragColor();
        };

        // Double-click sends the whole stack to the other side. A station item goes to the
        // character, and any other item goes to the station. The receiving inventory gets the slot
        // first, then AddItem is called on the source with the flag set. If the stack does not
        // fit, nothing moves, but both UIs still refresh.
        UnityAction<InventoryItem> onDoubleClickInventory = it =>
        {
            if (it.Inventory == StationStorage.Inventory.Inventory)
            {
                if (CharacterEquipment.Inventory.CanAddItems(it.CurrentSlot.CurrentItem.EnumName, it.CurrentSlot.CurrentItem.Count))
                {
                    CharacterEquipment.Inventory.AddItem(it.CurrentSlot);
                    CharacterEquipment.OnDragToggleTab(it);
                    StationStorage.Inventory.Inventory.AddItem(it.CurrentSlot, true);
                }
            }
            else
            {
                // Character item moves to the station only if the whole stack fits.
                if (StationStorage.Inventory.Inventory.CanAddItems(it.CurrentSlot.CurrentItem.EnumName, it.CurrentSlot.CurrentItem.Count))
                {
                    StationStorage.Inventory.Inventory.AddItem(it.CurrentSlot);
                    CharacterEquipment.Inventory.AddItem(it.CurrentSlot, true);
                }
            }

            CharacterEquipment.UpdateUI();
            StationStorage.Inventory.UpdateAll();
        };

        StationStorage.Initialize(Singleton<StationManager>.Access.Inventory, transform, 60, 12, onBeginDragEvent, onEndDragEvent, onDoubleClickInventory);
        CharacterEquipment.Initialize(Controller, transform, onBeginDragEvent, onEndDragEvent, onDoubleClickInventory);

        // Every station storage UI update also refreshes the equipment slots, keeping both views
        // in step.
        StationStorage.Inventory.OnUpdateUIEvent.AddListener(() => CharacterEquipment.UpdateUI());

        // CurrentTab was set to Craftable above, so this opens that tab and collapses the other
        // two.
        UpdateAllTabs();

        // While the table is crafting, the description of the item in progress is shown and tab
        // items are hidden. First throws if CraftedItem is not among CraftableItems.
        if(TableController.IsCrafting.Value == true)
        {
            ItemDescription.gameObject.SetActive(true);
            ItemDescription.Initialize(CraftableItems.First(c => c.EnumName == TableController.CraftedItem));
            ToggleAllTabsItems(false);
            Refresh();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        CraftableItems.ForEach(i => i.Craftable.Resources.ForEach(r => Singleton<RessourceManager>.Access.RessourceByType(r.Resource).Amount.UnRegisterEvent(SortCraftable)));

        OnClickTabAction -= OnClickTab;
    }

    public void OnDragColorItems(InventoryItem currentItem)
    {
        StationStorage.OnDragColorItems(currentItem);
        CharacterEquipment.OnDragColorItems(currentItem);

    }

    public void ResetDragColor()
    {
        StationStorage.ResetDragColor();
        CharacterEquipment.ResetDragColor();
    }

    /// <summary>
    /// Every item lands in exactly one list. Craftable needs both flags true. Uncraftable takes any
    /// item whose IsCraftable is false, whatever its prerequisites. Prerequisite takes craftable
    /// items whose prerequisites are incomplete.
    /// </summary>
    public void SortCraftable(float newValue,float oldValue)
    {
        CraftablePrefab = new(CraftableItems.Where(i => i.Craftable.IsPrerequisitesComplete == true && i.Craftable.IsCraftable == true));
        UncraftablePrefabs = new(CraftableItems.Where(i => i.Craftable.IsPrerequisitesComplete == true && i.Craftable.IsCraftable == false || i.Craftable.IsPrerequisitesComplete == false && i.Craftable.IsCraftable == false));
        PrerequisitePrefabs = new(CraftableItems.Where(i => i.Craftable.IsPrerequisitesComplete == false && i.Craftable.IsCraftable == true));
        Craftable.Initialize(CraftablePrefab, OnClickTabAction, this);
        Uncraftable.Initialize(UncraftablePrefabs, OnClickTabAction, this);
        Prerequisite.Initialize(PrerequisitePrefabs, OnClickTabAction, this);
    }

    public void ClosePanel()
    {
        PannelManager.Access.CloseCurrentPannel();
    }

    /// <summary>
    /// Clicking the open tab collapses all tabs and leaves none current. Clicking another tab makes
    /// it current, and UpdateAllTabs opens it and closes the rest.
    /// </summary>
    public void OnClickTab(ArmoryCategoryPrefab armory)
    {
        if (armory == CurrentTab)
        {
            CloseAllTabs();
            CurrentTab = null;
            return;
        }
        CurrentTab = armory;
        UpdateAllTabs();
    }

    public void ToggleAllTabsItems(bool active)
    {
        Craftable.ToggleAllItem(active);
        Uncraftable.ToggleAllItem(active);
        Prerequisite.ToggleAllItem(active);
    }

    [EasyButtons.Button]
    public void UpdateAllTabs()
    {
        UpdateTab(Craftable, CurrentTab == Craftable);
        UpdateTab(Uncraftable, CurrentTab == Uncraftable);
        UpdateTab(Prerequisite, CurrentTab == Prerequisite);
    }

    public void CloseAllTabs()
    {
        UpdateTab(Craftable, false);
        UpdateTab(Uncraftable, false);
        UpdateTab(Prerequisite, false);
    }

    /// <summary>
    /// Runs on every tween update, so sibling tabs reflow while a tab's height animates.
    /// </summary>
    public void Refresh()
    {
        foreach (LayoutGroup layout in Layouts)
        {
            LayoutRebuilder.MarkLayoutForRebuild(layout.GetComponent<RectTransform>());

        }
    }

    /// <summary>
    /// Tweens the tab height over 0.3 seconds, ignoring time scale. The scroll bar is hidden during
    /// the animation and restored when it completes.
    /// </summary>
    public void UpdateTab(ArmoryCategoryPrefab tab, bool active)
    {
        RectTransform layoutTransform = tab.GetComponent<RectTransform>();
        tab.RotateArrow(!active);

        if (active)
        {   
           
            tab.Refresh(true, false);

            // The open height is 45 per item plus the 40 a collapsed tab keeps, capped at 605
            // below. For example, 10 items give 490, and 14 items give 670, which is clamped to
            // 605.
            float Size = tab.Items.Count() * 45 + 40;
            if (Size <= 605 - layoutTransform.GetSiblingIndex() * 40 && Size > 605)
            {
                Size -= layoutTransform.GetSiblingIndex() * 40;
            }
           
            DOTween.Sequence().SetAutoKill(true).SetUpdate(true).SetEase(Ease.InOutCubic).OnStart(() => 
            {
                tab.ToggleScrollBar(false);
            }).Append(layoutTransform.DOSizeDelta(new Vector2(layoutTransform.sizeDelta.x, Size <= 605 ? Size : 605), 0.3f)).OnUpdate(() => Refresh()).OnComplete(()=> 
            {
                tab.ToggleScrollBar(true);
            }).Play();

        }
        else
        {
            DOTween.Sequence().SetAutoKill(true).SetUpdate(true).SetEase(Ease.InOutCubic).OnStart(() =>
            {
                tab.ToggleScrollBar(false);
            }).Append(layoutTransform.DOSizeDelta(new Vector2(layoutTransform.sizeDelta.x, 40), 0.3f)).OnUpdate(() => Refresh()).OnComplete(() =>
            {
                tab.ToggleScrollBar(true);
            }).Play();
            // This runs as soon as the collapse tween starts, not when it finishes.
            tab.Refresh(false, false);
        }
    }


}
