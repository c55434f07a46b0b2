/*
 * Engine controller that adds storage capacity for one resource type to RessourceManager. On a new
 * game it adds the base capacity from INT_<Kind>_STORAGE. Afterwards, each upgrade install raises
 * that resource's Stockage by BonusPerUpgrade through OnInstalled handlers registered in
 * Initialization. Storage reports the resulting total for tooltips.
 */
using System.Linq;
using UnityEngine;
using MimeRia.Character;
using MimeRia.Engine;

public class ControllerStockage : ControllerEngine
{
	public RESSOURCES Type;

	public override string InteractableDescription => LocalizationManager.Translate("InteractableDescription", Kind.ToString(), this);

	public float StorageWithoutUpgrades => EquilibrageManager.Value<float>($"INT_{Kind.ToString()}_STORAGE");
	/// <summary>
	/// Counts every installed upgrade, whatever its type, at the EXTRA_QUANTITY bonus percent. For
	/// example, base 100 with bonus 25 and two upgrades installed gives 100 * 1.5 = 150.
	/// </summary>
	public float Storage => StorageWithoutUpgrades * (1 + Upgrades.Count(u => u.Installed) * EquilibrageManager.Value<float>($"UPG_{Kind.ToString()}_{UPGRADE.EXTRA_QUANTITY.ToString()}_BONUS") / 100);
	public float BonusPerUpgrade => StorageWithoutUpgrades * EquilibrageManager.Value<float>($"UPG_{Kind.ToString()}_{UPGRADE.EXTRA_QUANTITY.ToString()}_BONUS") / 100;
	public override void Initialization(bool newGame, DataManager dataManager) {
		// Rajouter le modificateur d'amelioration du stockage
		Upgrades.ForEach(u => u.OnInstalled += () => {
			Singleton<RessourceManager>.Access.RessourceByType(Type).Stockage.Value += BonusPerUpgrade;
		});
		base.Initialization(newGame, dataManager);
		// Base capacity is added to RessourceManager only when a new game starts.
		if (newGame) {
			Singleton<RessourceManager>.Access.AddStockage(Type, StorageWithoutUpgrades);
		}
	}
	#region -- INFOBULLE -- 

	public string Stockage => Storage.ToString("F0");

	public string RessourceUnit => Singleton<RessourceManager>.Access.RessourceUnit(Type);

	public string RessourceName => Singleton<RessourceManager>.Access.RessourceName(Type);

	public string UpgradeStorage => StorageWithoutUpgrades.ToString("F2");
	#endregion -- INFOBULLE --
}
