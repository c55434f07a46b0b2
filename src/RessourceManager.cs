using System;
using System.Collections.Generic;
using System.Linq;
using EasyButtons;
using UnityEngine;

#pragma warning disable IDE0052 // Remove unread private members
#pragma warning disable IDE0044 // Add readonly modifier
#pragma warning disable IDE0051 // Remove unused private members
#pragma warning disable CS0414
#pragma warning disable IDE0060 // Remove unused parameter

/// <summary>Class to manage all ressources for pioneers.</summary>
public class RessourceManager : Singleton<RessourceManager>
{
    /// <summary>List of ressources.</summary>
    public List<Ressource> RessourceList;

    /// <summary>Function who return name of ressource by type.</summary>
    /// <param name="type">Type of ressource.</param>
    /// <returns>Ressource name associated to ressource type.</returns>
    public string RessourceName(RESSOURCES type) => RessourceByType(type).RessourceName;

    /// <summary>Function who return unit of ressource by type.</summary>
    /// <param name="type">Type of ressource.</param>
    /// <returns>Ressource unit associated to ressource type.</returns>
    public string RessourceUnit(RESSOURCES type) => RessourceByType(type).Unit;

    /// <summary>Function who return symbol of ressource by type.</summary>
    /// <param name="type">Type of ressource.</param>
    /// <returns>Ressource symbol associated to ressource type.</returns>
    public Sprite RessourceSymbol(RESSOURCES type) => RessourceByType(type).Symbol();

    /// <summary>Function who return boolean for know if ressource have stockage fulled by type.</summary>
    /// <param name="type">Type of ressource.</param>
    /// <returns>Boolean who indicate if ressource stockage is fulled.</returns>
    public bool StockageFull(RESSOURCES type) => RessourceByType(type).StockageFull;

    /// <summary>Function for add one hundred every ressources.</summary>
    [Button]
    public void AddHundrerRessources() => Enum.GetValues(typeof(RESSOURCES)).OfType<RESSOURCES>().ToList().ForEach(r => AddRessource(r, 100));

    /// <summary>Function for add storage for ressource.</summary>
    /// <param name="type">Type of ressource.</param>
    /// <param name="value">Value of storage add.</param>
    public void AddStockage(RESSOURCES type, float value) => RessourceByType(type).Stockage.Add(value);

    /// <summary>Function return value of ressource by type.</summary>
    /// <param name="type">Type of ressource.</param>
    /// <returns>Value of ressource amount int float type.</returns>
    public float RessourceValue(RESSOURCES type) => RessourceByType(type).Amount.Value;

    /// <summary>Find data by ressource type.</summary>
    /// <param name="type">Ressource type.</param>
    /// <returns>Data find by ressource type.</returns>
    public Ressource RessourceByType(RESSOURCES type) => RessourceList.Find(s => s.Type == type);

    /// <summary>Function to initialize data.</summary>
    /// <param name="newGame">Indicate if data are from new game or from saved game.</param>
    /// <param name="dataManager">DataManager for get data recorded in saved file.</param>
    public override void Initialization(bool newGame, DataManager dataManager)
    {
        // Runs the shared setup from the base class before the list is loaded.
        base.Initialization(newGame, dataManager);

        // Loads saved values into the list, or keeps the Inspector values on a new game. This must
        // happen before Initialize, which sets LimitedStorage on each entry.
        InitializeCustomVarInListClass(newGame, ref RessourceList);
        foreach (var item in RessourceList)
        {
            item.Initialize();
        }

        // Balancing values only seed a new game. A loaded game keeps its saved amounts and
        // storage.
        if (newGame)
        {
            // Every enum value must have an entry in RessourceList. Otherwise RessourceByType
            // returns null here and the next access throws.
            foreach (var type in (RESSOURCES[])Enum.GetValues(typeof(RESSOURCES)))
            {
                // When the initial quantity key exists, the amount starts at 0. The key's own
                // value is never read.
                if (EquilibrageManager.KeyExist("RESSOURCE_" + type.ToString() + "_INITIAL_QUANTITY"))
                    RessourceByType(type).Amount.Value = 0;
                // The initial stock key also makes Ressource.Initialize mark this resource as
                // limited, so this value becomes its cap.
                if (EquilibrageManager.KeyExist("RESSOURCE_" + type.ToString() + "_INITIAL_STOCK"))
                    RessourceByType(type).Stockage.Value = EquilibrageManager.Value<float>("RESSOURCE_" + type.ToString() + "_INITIAL_STOCK");
            }
        }

    }

    /// <summary>Function called to save current game.</summary>
    /// <param name="dataManager">Data saved in saved file.</param>
    public override void Save(DataManager dataManager)
    {
        // The base class saves first, then the custom values in the list are written.
        base.Save(dataManager);
        SaveCustomVarInListClass(RessourceList);
    }

    /// <summary>Function who return random ressources in filter.</summary>
    /// <param name="filter">Ressources filter.</param>
    /// <returns>Ressource instance find.</returns>
    public Ressource RandomResource(List<RESSOURCES> filter)
    {
        // Only resources whose type is in the filter can be drawn. Duplicate types in the filter
        // don't change the odds.
        List<Ressource> tmpResource = RessourceList.Where(r => filter.Contains(r.Type)).ToList();
        // The integer Range excludes its upper bound, so any index from 0 to Count-1 can be
        // picked. An empty filter result throws here.
        return tmpResource[UnityEngine.Random.Range(0, tmpResource.Count)];
    }

    /// <summary>Function who add ressource.</summary>
    /// <param name="type">Ressource type to add.</param>
    /// <param name="value">Ressource value to add.</param>
    public void AddRessource(RESSOURCES type, float value)
    {
        // Clamping to zero and to the storage cap happens in Ressource.AddRessource, so an overpay
        // stops at 0 and nothing is overdrawn.
        RessourceByType(type).AddRessource(value);
    }

    /// <summary>Function for add multiple ressources.</summary>
    /// <param name="cost">List of ressources with value to add.</param>
    public static void AddRessource(Dictionary<RESSOURCES, float> cost) => cost.ToList().ForEach(entry => Access.AddRessource(entry.Key, entry.Value));

    /// <summary>Function who return if ressource is sufficient.</summary>
    /// <param name="ressource">Type of ressource.</param>
    /// <param name="cost">Value to check.</param>
    /// <returns>Boolean if ressource is sufficient.</returns>
    public static bool EnoughRessource(RESSOURCES ressource, float cost) => cost <= Access.RessourceByType(ressource).Amount.Value;

    /// <summary>Function who return if ressourches is sufficient.</summary>
    /// <param name="cost">List of ressources with values to check.</param>
    /// <returns>Boolean if ressources is sufficient.</returns>
    public static bool EnoughRessource(Dictionary<RESSOURCES, float> cost) => !cost.Any(c => !EnoughRessource(c.Key, c.Value));

    /// <summary>Function for pay ressource.</summary>
    /// <param name="cost">List of cost in ressources.</param>
    public static void Pay(Dictionary<RESSOURCES, float> cost) => cost.ToList().ForEach(entry => Access.AddRessource(entry.Key, -entry.Value));

    /// <summary>Function for pay consumable ressources.</summary>
    /// <param name="cost">List of ressource cost.</param>
    /// <param name="factor">Factor to apply to value.</param>
    public static void PayEachFrame(Dictionary<RESSOURCES, float> cost, float factor) => cost.ToList().ForEach(entry => Access.AddRessource(entry.Key, -entry.Value * factor));

    /// <summary>Function to know if ressource is superior to zero.</summary>
    /// <param name="cost">Cost of ressource to check.</param>
    /// <returns>Boolean if ressource value is superior to zero.</returns>
    public static bool RessourceSuperiorZero(Dictionary<RESSOURCES, float> cost) => cost.ToList().TrueForAll(entry => Access.RessourceValue(entry.Key) > 0);

    /// <summary>Function for reduce cost.</summary>
    /// <param name="cost">Cost to compute.</param>
    /// <param name="percentReduction">Multiplicator to apply. </param>
    /// <returns></returns>
    public static Dictionary<RESSOURCES, float> ReduceCost(Dictionary<RESSOURCES, float> cost, float percentReduction)
    {
        // Example: cost 200 with percentReduction 25 gives 200 * (1 - 0.25) = 150. A value of 100
        // gives 0, and above 100 gives a negative cost.
        Dictionary<RESSOURCES, float> result = new Dictionary<RESSOURCES, float>();
        // percentReduction is a percentage, not a fraction. Writes go to a new dictionary, so the
        // input is left unchanged.
        cost.ToList().ForEach(entry => result[entry.Key] = entry.Value * (1 - percentReduction / 100));
        return result;
    }

    /// <summary>Function who multiple ressources value with float.</summary>
    /// <param name="cost">List of ressource to modify with key ressource type, value ressource value.</param>
    /// <param name="factor">Value to multiple ressources values.</param>
    /// <returns>New ressources list with ressources values modified by factor.</returns>
    public static Dictionary<RESSOURCES, float> MultiplyCost(Dictionary<RESSOURCES, float> cost, float factor)
    {
        // Returns a new dictionary and leaves the input unchanged. Example: {A: 10} with factor
        // 1.5 gives {A: 15}.
        Dictionary<RESSOURCES, float> result = new();
        cost.ToList().ForEach(entry => result[entry.Key] = entry.Value * factor);
        return result;
    }
}

/// <summary>Class to manage one ressource.</summary>
[Serializable]
public class Ressource
{
    /// <summary>Type of ressource.</summary>
    public RESSOURCES Type;
    /// <summary>Unit for this ressource.</summary>
    public string Unit;
    /// <summary>Boolean if ressource is limited in stock.</summary>
    public bool LimitedStorage;

    /// <summary>Amount of ressource.</summary>
    public CustomFloat Amount;
    /// <summary>Stockage of ressource.</summary>
    public CustomFloat Stockage;

    /// <summary>Constructor with ressource type (use for new instance).</summary>
    /// <param name="type">Type of ressource.</param>
    public Ressource(RESSOURCES type) { Type = type; }

    /// <summary>Get icon of ressource.</summary>
    /// <returns>Sprite of ressource symbol.</returns>
    public Sprite Symbol() => IconeManager.IconeRessource(Type);

    /// <summary>Name of ressource.</summary>
    public string RessourceName => LocalizationManager.Translate("Ressource", Type.ToString());

    /// <summary>Indicate if ressource stockage is fulled.</summary>
    public bool StockageFull => Stockage.Value == Amount.Value;

    /// <summary>Access ressource amount per stockage.</summary>
    public float StockagePerOne => Amount.Value / Stockage.Value;

    /// <summary>Access ressource amount for stockage remaining.</summary>
    public float StockRemaining => Stockage.Value - Amount.Value;

    /// <summary>Function to add ressource value.</summary>
    /// <param name="value">Value to add.</param>
    public void AddRessource(float value)
    {
        // Amount is kept between 0 and the storage cap, or 999999 when storage is unlimited.
        // Example: amount 90, cap 100, adding 20 gives 100.
        Amount.AddWithBorn(value, 0, LimitedStorage ? Stockage.Value : 999999);
    }

    /// <summary>Function to initialize data.</summary>
    public void Initialize()
    {
        // Storage is limited only for types that have an initial stock key in the balancing data.
        LimitedStorage = EquilibrageManager.KeyExist("RESSOURCE_" + Type.ToString() + "_INITIAL_STOCK");
    }
}
