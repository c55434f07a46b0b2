/*
 * Builds the hover bubble for a storage engine. Level 1 shows the storage bonus; level 2 clears
 * the bubble and adds the station's current storage, colored by whether it is full, plus upgrades.
 * The resource is looked up on every access from the storage's Type, and
 * GetStockageAutomaticIncrease combines it with every installed producer of that resource.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using System;
using UnityEngine.Localization;
using UnityEngine.UI;
using MimeRia.Room;


#region IMPLEMENTATION
public class TooltTipsStorage : ToolTipsEngine
{
    private ControllerStockage _refStockage;
    /// <summary>
    /// Re-resolved through RessourceManager on each read, so it follows the storage's current Type.
    /// </summary>
    private Ressource ressource => RessourceManager.Access.RessourceByType(this._refStockage.Type);

    public LocalizedString UnitWordStorage, TimeBeforeFullStorage, BonusStorage, StationStorage;
    protected override void Start()
    {
        base.Start();
        _refStockage = this.GetComponent<ControllerStockage>();

    }
    public override void ActiveLevel1()
    {
        var Instance = InfoBulleV2.Access;
        AddEngineName(Instance);
        Instance.AddNewLine(Color.white, false, false, true, true, false);
        Instance.AddCstShortText(() => UtilityClass.Translate(BonusStorage), InfoBulleV2.FontType.TitiliumRegular, () => Color.white, false, false, false, false, false, 21.5f);
        // Formats the bonus with two decimals: 12.5 gives " +12.50kg".
        Instance.AddCstShortText(() => string.Format(" +{0:F2}kg", _refStockage.Storage), InfoBulleV2.FontType.TitiliumRegular, () => Green, true, false, false, false, false, 21.5f);
        AddEngineDescription(Instance);
        Instance.ToggleBubble(true);

    }

    public override void ActiveLevel2()
    {
        var Instance = InfoBulleV2.Access;
        Instance.ClearInfobulle();
        AddEngineName(Instance);
        Instance.AddNewLine(Color.white, false, false, true, true, false);
        Instance.AddCstShortText(() => UtilityClass.Translate(BonusStorage), InfoBulleV2.FontType.TitiliumRegular, () => Color.white, false, false, false, false, false, 21.5f);
        Instance.AddCstShortText(() => string.Format(" +{0:F2}kg", _refStockage.Storage), InfoBulleV2.FontType.TitiliumRegular, () => Green, true, false, false, false, false, 21.5f);
        Instance.AddNewLine(Color.white, false, false, true, true, false);
        Instance.AddCstShortText(() => UtilityClass.Translate(StationStorage), InfoBulleV2.FontType.TitiliumRegular, () => Color.white, false, false, false, false, false, 21.5f);
        // The color is chosen each time the lambda runs: Red once the resource reports
        // StockageFull, Green otherwise.
        Instance.AddCstShortText(() => string.Format(" {0:F2}kg", ressource.Stockage.Value), InfoBulleV2.FontType.TitiliumRegular, () => ressource.StockageFull ? Red : Green, true, false, false, false, false, 21.5f);
        AddEngineUpgrade(Instance);
        AddEngineDescription(Instance);
        Instance.ToggleBubble(true);

    }

    /// <summary>
    /// Returns the time until the resource reaches its storage cap at the summed automatic rate of
    /// every installed producer of that resource.
    /// </summary>
    public TimeSpan GetStockageAutomaticIncrease()
    {
        IEnumerable<ControllerProductor> engineIn = StationManager.Access.AllInstalledEngine
            .FindAll(s => s is ControllerProductor)
            .Select(s => s as ControllerProductor)
            .Where(s => s.Ressource == this.ressource.Type);

        // With no matching producer, the rate is 0.
        float perSec = engineIn.Count() > 0 ? engineIn.Sum(s => s.AutomaticRecoltPerSecond) : 0;

        // Time = (Stockage - Amount) / rate: a cap of 500, an amount of 200 and 2 per second give
        // 150 s. A zero rate returns zero instead of dividing by zero.
        if (perSec != 0) return TimeSpan.FromSeconds((ressource.Stockage.Value - ressource.Amount.Value) / perSec);
        else return TimeSpan.FromSeconds(0);
    }
}
#endregion
