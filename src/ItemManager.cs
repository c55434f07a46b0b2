/*
 * Static helpers that read item data from balancing and localization: the list of craftable items,
 * and an item's type, slot and display name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ItemManager : Singleton<ItemManager>
{
    public static List<Item> CreateItemsForCrafting()
    {
        // Parses every ITEM name back into its value, builds an Item for each, and keeps only
        // those whose CanCraft is true.
        return Enum.GetNames(typeof(ITEM)).Select(i => (ITEM)Enum.Parse(typeof(ITEM), i)).Select(i => new Item(i)).Where(i => i.CanCraft).ToList();
    }

    public static ITEM_TYPE ItemType(ITEM item)
    {
        // Items without a TYPE key get NONE rather than a lookup of a missing key.
        if (!EquilibrageManager.KeyExist($"ITEM_{item.ToString()}_TYPE"))
        {
            return ITEM_TYPE.NONE;
        }

        return EquilibrageManager.Value<ITEM_TYPE>($"ITEM_{item.ToString()}_TYPE");
    }

    public static ITEM_SLOT ItemSlotType(ITEM Type) => EquilibrageManager.Value<ITEM_SLOT>($"ITEM_{Type.ToString()}_SLOT");

    public static string ItemName(ITEM Type) => LocalizationManager.Translate("Items", $"{Type.ToString()}_NAME");
}
