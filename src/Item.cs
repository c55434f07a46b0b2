/*
 * Describes an item kind and its stack, reading all design values from balancing keys built from
 * ITEM_ and the item's enum name. The main constructor pulls the slot type and stack size. When a
 * craft-length key exists, it also builds a craft recipe with two prerequisites and two resources,
 * and it fills PermanentAssets for a few wearables. Name, description and icons are looked up on
 * every read through localization and icon helpers. The parameterless constructor builds the empty
 * NONE item that inventory slots use to mean empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Room;
using UnityEngine;

using static LocalizationManager;
using static ItemManager;
using static IconeManager;

[Serializable]
public class Item
{
    const string KEYITEM = "ITEM_";

    public ITEM EnumName;
    public ITEM_SLOT Type;
    public int MaxCount;
    public int Count;
    public bool CanCraft;
    public CraftableItem Craftable;

    public Dictionary<string, string> PermanentAssets = new();

    public bool IsStackable => MaxCount > 1;
    /// <summary>
    /// Free room left in the stack: a maximum of 5 holding 3 gives 2. It goes negative if Count
    /// exceeds MaxCount.
    /// </summary>
    public int RemainingStack => MaxCount - Count;
    /// <summary>
    /// True when the slot type's enum name contains IVA, such as IVA_MODULE.
    /// </summary>
    public bool IsIVA => Type.ToString().Contains("IVA");

    /// <summary>
    /// Keys are the enum name plus a suffix, e.g. HEADLAMP_NAME in the Items table.
    /// </summary>
    public string Name => Translate("Items", EnumName + "_NAME");
    public string Description => Translate("Items", EnumName + "_DESC");
    public string TypeName => Translate("MainUI", Type + "_TYPE");
    public Sprite Icon => IconeItem(EnumName);
    /// <summary>
    /// IVA and EVA variants of a category share one icon; NONE, ANY and any other type give null.
    /// </summary>
    public Sprite TypeIcon()
    {
        switch (Type)
        {
            case ITEM_SLOT.IVA_MODULE: return Icone(ICON.ICON_FILTER_INVENTORY_MODULE);
            case ITEM_SLOT.IVA_MAIN: return Icone(ICON.ICON_FILTER_INVENTORY_TINKER);
            case ITEM_SLOT.IVA_CONSO: return Icone(ICON.ICON_FILTER_INVENTORY_CONSUMABLE);
            case ITEM_SLOT.EVA_MODULE: return Icone(ICON.ICON_FILTER_INVENTORY_MODULE);
            case ITEM_SLOT.EVA_MAIN: return Icone(ICON.ICON_FILTER_INVENTORY_TINKER);
            case ITEM_SLOT.EVA_CONSO: return Icone(ICON.ICON_FILTER_INVENTORY_CONSUMABLE);
            default: return null;
        }
    }
    public Item(ITEM enumName, int number = 1)
    {
        Count = number;
        EnumName = enumName;
        Type = enumName != ITEM.NONE ? EquilibrageManager.Value<ITEM_SLOT>(KEYITEM + enumName + "_SLOT") : default;
        // An item without a _STACK key holds 1 per slot and is not stackable; NONE gets 0.
        MaxCount = enumName != ITEM.NONE ? (EquilibrageManager.KeyExist(KEYITEM + enumName + "_STACK") ? EquilibrageManager.Value<int>(KEYITEM + enumName + "_STACK") : 1) : 0;
        // Checked even for NONE, but the recipe below is only built for real items.
        CanCraft = EquilibrageManager.KeyExist(KEYITEM + enumName + "_CRAFT_LENGTH");
        // Each recipe always lists two prerequisites and two resources. A missing key yields the
        // enum's default value or a cost of 0, and a missing power yields 0.
        Craftable = enumName != ITEM.NONE && CanCraft ?
            new(
                EquilibrageManager.Value<int>(KEYITEM + enumName + "_CRAFT_LENGTH"),
                new() {
                    EquilibrageManager.KeyExist(KEYITEM + enumName + "_PREREQUISITE1") ? EquilibrageManager.Value<INTERACTABLE>(KEYITEM + enumName + "_PREREQUISITE1") : default,
                    EquilibrageManager.KeyExist(KEYITEM + enumName + "_PREREQUISITE2") ? EquilibrageManager.Value<INTERACTABLE>(KEYITEM + enumName + "_PREREQUISITE2") : default
                },
                new() {
                    new(
                        EquilibrageManager.KeyExist(KEYITEM + enumName + "_RESSOURCE1") ? EquilibrageManager.Value<RESSOURCES>(KEYITEM + enumName + "_RESSOURCE1") : default,
                        EquilibrageManager.KeyExist(KEYITEM + enumName + "_COST1") ? EquilibrageManager.Value<int>(KEYITEM + enumName + "_COST1") : default
                    ),
                    new(
                        EquilibrageManager.KeyExist(KEYITEM + enumName + "_RESSOURCE2") ? EquilibrageManager.Value<RESSOURCES>(KEYITEM + enumName + "_RESSOURCE2") : default,
                        EquilibrageManager.KeyExist(KEYITEM + enumName + "_COST2")  ? EquilibrageManager.Value<int>(KEYITEM + enumName + "_COST2") : default
                    )
                },
                EquilibrageManager.KeyExist(KEYITEM + enumName + "_POWER") ? EquilibrageManager.Value<float>(KEYITEM + enumName + "_POWER") : default
            ) : null;
        // Maps asset names to the names of the rig transforms they attach to; items not listed
        // keep an empty dictionary.
        switch (enumName)
        {
            case ITEM.MAGNETIC_BOOTS:
                PermanentAssets = new()
                    {
                        {"MAGNETIC_SHOE_RIGHT" ,"mixamorig:RightFoot" },
                        {"MAGNETIC_SHOE_LEFT","mixamorig:LeftFoot" }
                    }; break;
            case ITEM.HEADLAMP:
                PermanentAssets = new()
                    {
                        {"HEADLAMP" ,"mixamorig:Head" }
                    }; break;
            case ITEM.COOLING_EVA:
                PermanentAssets = new()
                    {
                        {"COOLING_EVA", "packDorsalJauge" }
                    }; break;
            case ITEM.EXO_GLOVES:
                PermanentAssets = new()
                    {
                        {"EXOSQUELETTE_LEFT" ,"mixamorig:LeftForeArm" },
                        {"EXOSQUELETTE_RIGHT","mixamorig:RightForeArm" }
                    }; break;
            case ITEM.WELDING_HELMET:
                PermanentAssets = new()
                    {
                        {"WELDING_HELMET" ,"mixamorig:HeadTop_End" },
                    }; break;
        }
    }

    public Item()
    {
        EnumName = ITEM.NONE;
        Type = ITEM_SLOT.NONE;
        MaxCount = 0;
        Count = 0;
    }

    /// <summary>
    /// Copies only identity, type and counts. CanCraft, Craftable and PermanentAssets keep their
    /// defaults of false, null and an empty dictionary.
    /// </summary>
    public Item(Item item)
    {
        EnumName = item.EnumName;
        Type = item.Type;
        MaxCount = item.MaxCount;
        Count = item.Count;
    }

    /// <summary>
    /// Runs the action on this same instance and returns it, allowing inline setup such as new
    /// Item(type).Do(i =&gt; i.Count = 3).
    /// </summary>
    public Item Do(Action<Item> item)
    {
        item(this);
        return this;
    }

    public class CraftableItem
    {
        public int CraftLength;
        public List<INTERACTABLE> Prerequisites;
        public List<RessourceItem> Resources;
        public float Power;
        /// <summary>
        /// True only when the current amount of every listed resource is at least its cost. An
        /// entry with cost 0 passes whenever the amount is non-negative.
        /// </summary>
        public bool IsCraftable => Resources.TrueForAll(i => Singleton<RessourceManager>.Access.RessourceValue(i.Resource) >= i.Cost);
        /// <summary>
        /// Every prerequisite, including default values from missing keys, must be reported
        /// installed.
        /// </summary>
        public bool IsPrerequisitesComplete => Prerequisites.TrueForAll(i => Singleton<StationManager>.Access.IsEngineInstalled(i));
        public CraftableItem(int craftLength, List<INTERACTABLE> prerequisites, List<RessourceItem> resources, float power)
        {
            CraftLength = craftLength;
            Prerequisites = prerequisites;
            Resources = resources;
            Power = power;
        }
        public class RessourceItem
        {
            public RESSOURCES Resource;
            public int Cost;
            public RessourceItem(RESSOURCES resource, int cost)
            {
                Resource = resource;
                Cost = cost;
            }
        }
    }
}
