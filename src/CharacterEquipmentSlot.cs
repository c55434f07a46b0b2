/*
 * Binds one equipment slot widget to a fixed index in a character's inventory, showing either the
 * item's name and description or empty placeholders.
 */
using System;
using MimeRia.Character;
using TMPro;
using MimeRia.Room;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CharacterEquipmentSlot : MonoBehaviour
{
    public InventoryItem InventoryItem;

    public TextMeshProUGUI Name;
    public TextMeshProUGUI Desc;

    public GameObject TypeEmpty;
    public GameObject DescEmpty;

    private ControllerChar RefChar;
    private int Index;

    /// <summary>
    /// Must run before UpdateUI, which reads RefChar and Index. The station storage inventory is
    /// passed when that singleton exists, otherwise null.
    /// </summary>
    public void Initialize(CharacterEquipmentManager equipment, ControllerChar character, Transform RootParent, int item, UnityAction<InventoryItem> onBeginDragEvent, UnityAction onEndDragEvent, UnityAction<InventoryItem> onDoubleClick, bool disableItems)
    {

        RefChar = character;

        InventoryItem.Initialize(character.Inventory, item, RootParent, Singleton<StationStorageManager>.Access != null ? Singleton<StationStorageManager>.Access.Inventory : null, onBeginDragEvent, onEndDragEvent, onDoubleClick, true, character);
        InventoryItem.DisableItem = disableItems;
        Index = item;
        UpdateUI();
    }

    /// <summary>
    /// Placeholders and text are mutually exclusive, chosen by whether the slot's item is
    /// ITEM.NONE. Text is copied only when an item is present, and then the inner item widget
    /// refreshes.
    /// </summary>
    public void UpdateUI()
    {
        TypeEmpty.SetActive(RefChar.Inventory.Slots[Index].CurrentItem.EnumName == ITEM.NONE);
        DescEmpty.SetActive(RefChar.Inventory.Slots[Index].CurrentItem.EnumName == ITEM.NONE);

        Name.gameObject.SetActive(RefChar.Inventory.Slots[Index].CurrentItem.EnumName != ITEM.NONE);
        Desc.gameObject.SetActive(RefChar.Inventory.Slots[Index].CurrentItem.EnumName != ITEM.NONE);

        if (RefChar.Inventory.Slots[Index].CurrentItem.EnumName != ITEM.NONE)
        {
            Name.text = RefChar.Inventory.Slots[Index].CurrentItem.Name;
            Desc.text = RefChar.Inventory.Slots[Index].CurrentItem.Description;
        }

        InventoryItem.UpdateUI();
    }
}
