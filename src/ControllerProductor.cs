/*
 * Engine controller that builds up a resource in its own local stock (RessourceAmount) and lets
 * characters harvest it into the global RessourceManager. After InstallEngine, ProductionTick runs
 * once per second. It adds one sixtieth of ProductionPerMinute, capped at Stock(). With an
 * AUTOMATIC_RECOLT upgrade installed, it also moves part of the stock straight to the global
 * resource. Characters get one recolt button, whose index-0 chain moves and aligns the character
 * and then calls Recolt until the local stock is empty or the global stockage is full. The tooltip
 * strings read balancing values and upgrade bonuses on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Character;
using EasyButtons;
using MimeRia.Engine;
using UnityEngine;

public class ControllerProductor : ControllerEngine
{

    public RESSOURCES Ressource;

    public CustomFloat RessourceAmount;

    public string loc_ressource_name;

    public string RecoltName => LocalizationManager.Translate("Action", $"RECOLT_{Kind.ToString()}");
	public Sprite RecoltActionSymbol => IconeManager.Icone(ICON.ACTION_EXCHANGE);

	#region -- CALCULS --

	/// <summary>
	/// Base rate from INT_&lt;Kind&gt;_POWER. A fruit farm gains the EXTRA_QUANTITY bonus percent
	/// once per installed upgrade, and the first installed CYCLE_SPEED applies a single percent
	/// multiplier.
	/// </summary>
	public float ProductionPerMinute() {
        float prod = Singleton<EquilibrageManager>.Access.GetValue<float>($"INT_{Kind.ToString()}_POWER");
        // Si Vrai => On applique les valeurs d'upgrade
        if (Kind == INTERACTABLE.FRUIT_FARM) {
			if (Upgrades.Exists(u => u.Type == UPGRADE.EXTRA_QUANTITY && u.Installed)) {
                // The installed count multiplies only the first installed upgrade's bonus, so
                // every EXTRA_QUANTITY upgrade is counted at that same bonus.
                prod *= 1 + Upgrades.Count(u => u.Type == UPGRADE.EXTRA_QUANTITY && u.Installed) * Upgrades.Find(u => u.Type == UPGRADE.EXTRA_QUANTITY && u.Installed).InstallBonus / 100;
			}
		}
		if (Upgrades.Exists(u => u.Type == UPGRADE.CYCLE_SPEED && u.Installed)) {
			prod *= 1 + Upgrades.Find(u => u.Type == UPGRADE.CYCLE_SPEED && u.Installed).InstallBonus / 100;
		}
		return prod;
    }
	public float Stock() {
		float baseStock = EquilibrageManager.Value<int>($"INT_{Kind.ToString()}_STORAGE");
        // Each installed STOCKAGE_QUANTITY upgrade adds baseStock times a bonus percent. The bonus
        // comes from the first upgrade of that type, installed or not.
        return baseStock + Upgrades.Count(u => u.Type == UPGRADE.STOCKAGE_QUANTITY && u.Installed) * baseStock * Upgrades.First(u => u.Type == UPGRADE.STOCKAGE_QUANTITY).InstallBonus / 100;
    }
	public float RecoltSpeed => EquilibrageManager.Value<float>($"ACTION_{Kind.ToString()}_RECOLT_POWER");
	public SKILL RecoltSkill => EquilibrageManager.Value<SKILL>($"ACTION_{Kind.ToString()}_RECOLT_SKILL");
	public float RecoltSkillImpact => EquilibrageManager.Value<float>($"ACTION_{Kind.ToString()}_RECOLT_SKILL_IMPACT");
	/// <summary>
	/// True once free space in the local stock drops below 0.2 units.
	/// </summary>
	public bool StoackageIsNearlyFull => Stock() - RessourceAmount.Value < 0.2f;

	/// <summary>
	/// Fill fraction of the local stock, kept within 0..1 by the clamp in ProductionTick. The
	/// recolt gauge shows (1 - fraction) * 100, so 25 of 100 gives 0.25 and a gauge of 75.
	/// </summary>
	public float StockRemainingPerOne => RessourceAmount.Value / Stock();

	#endregion -- CALCULS --

	#region -- INFOBULLE -- 

	public string Quantity => RessourceAmount.Value.ToString("F2");
	public string Stockage => Stock().ToString("F2");

	public string RessourceUnit => Singleton<RessourceManager>.Access.RessourceUnit(Ressource);

	public string RessourceName => Singleton<RessourceManager>.Access.RessourceName(Ressource);


	public string StockageBonusString => Upgrades.First(u => u.Type == UPGRADE.STOCKAGE_QUANTITY).InstallBonus.ToString("F2");

	public string CycleReductionString => Upgrades.Find(u => u.Type == UPGRADE.CYCLE_SPEED).InstallBonus.ToString("F2");

	public string QuantityPerMin => Upgrades.Find(u => u.Type == UPGRADE.CYCLE_SPEED && u.Installed).InstallBonus.ToString("F2");

	public string AutomaticRecoltQuantityToString => Upgrades.Find(u => u.Type == UPGRADE.AUTOMATIC_RECOLT).InstallBonus.ToString("F2");

	public string AutomaticRecoltPeriodToString => 1.ToString();

	/// <summary>
	/// Free space divided by the rate. For example, 40 units missing at 20 per minute gives 2
	/// minutes.
	/// </summary>
	public TimeSpan TimeBeforeFullStorage => TimeSpan.FromMinutes((Stock() - RessourceAmount.Value)/ProductionPerMinute());

	/// <summary>
	/// Checks only that the upgrade exists, not that it is installed, and returns the first one's
	/// bonus.
	/// </summary>
	public float AutomaticRecoltPerSecond {
		get {
			if (!Upgrades.Exists(u => u.Type == UPGRADE.AUTOMATIC_RECOLT))
				return 0;
			return Upgrades.Find(u => u.Type == UPGRADE.AUTOMATIC_RECOLT).InstallBonus;
		}
	}
	#endregion -- INFOBULLE -- 

	public override void InstallEngine() {
        base.InstallEngine();
        // Production starts immediately and repeats every second, and only after the engine is
        // installed.
        InvokeRepeating(nameof(ProductionTick), 0, 1);
    }
    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget) {
        List<ActionButton> ActionList = new List<ActionButton>();
        // The button is enabled by RecoltAvailable and uses RecoltSkill and the resource symbol.
        // Its icon is replaced by the exchange icon. Its infobulle lists a prerequisite only when
        // the global stockage for Ressource is full.
        ActionList.Add(new ActionButton(RecoltName, character, actionTarget, () => { return RecoltAvailable(); }, null, SetStateByIndex(character, 0, installationBuff: false), RecoltSkill, Singleton<RessourceManager>.Access.RessourceSymbol(Ressource)).Do((b) => b.Icon = RecoltActionSymbol).Do((button) =>
        {
            button.SpecificInfobullConstructor = () =>
            {
                List<string> prerequisites = new List<string>();
                if (Singleton<RessourceManager>.Access.StockageFull(Ressource))
                {
                    // The field is updated before Translate receives this object.
                    loc_ressource_name = Singleton<RessourceManager>.Access.RessourceName(Ressource);
                    prerequisites.Add(LocalizationManager.Translate("PREREQUISITE", "GENERIC_STOCKAGE", this));
                }
                if (prerequisites.Count() > 0)
                {
                    Singleton<InfoBulleV2>.Access.DrawOnlyPrerequisite(prerequisites);
                }
            };
        }));

        return ActionList;
    }
    public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index) {
        if (index == 0) {
            List<CharAction> Actions = new List<CharAction>();
            Actions.Add(MoveToThisInteractable(character));
            Actions.Add(AlignToThisInteractable(character));
            // The recolt step calls Recolt and ends when the local amount is exactly 0 or the
            // global stockage is full. The clamps in Recolt let the amount reach exactly 0.
            Actions.Add(new CharAction(character, this, null, null, () => { Recolt(character); }, () => RessourceAmount.Value == 0 || Singleton<RessourceManager>.Access.StockageFull(Ressource), symbol: Singleton<RessourceManager>.Access.RessourceSymbol(Ressource), JaugeParameter: () => (1 - StockRemainingPerOne) * 100, skill: RecoltSkill, action: ACTION.RECOLT));
            return Actions;
        }
        return new List<CharAction>();
    }



    [Button]
    public bool RecoltAvailable() {
        return StockRemainingPerOne > 0 && !Singleton<RessourceManager>.Access.StockageFull(Ressource);
    }
    public bool AutoExitRecolt() {
        return StockRemainingPerOne <= 0 || Singleton<RessourceManager>.Access.StockageFull(Ressource);
    }
	protected void Recolt(ControllerChar character) {
        int skillChar = character.GetCharacterSkill(RecoltSkill);
		// Math.Pow(0, skill) is 1 at skill 0 and 0 otherwise. An unskilled character therefore
		// gets factor 1, while a skilled one gets RecoltSkillImpact * skill. For example, speed
		// 10, impact 0.5 and skill 2 give 10 / 5 * 1 = 2 per second before CharTaskSpeed.
		float recoltSpeedIncrease = RecoltSpeed / 5 * (((float)Math.Pow(0, skillChar)) + (RecoltSkillImpact) * skillChar);
		// Scaling by Time.deltaTime makes Recolt frame-rate independent, since it is called once
		// per frame.
		float increasePerFrame = Time.deltaTime * recoltSpeedIncrease * character.CharTaskSpeed;
		// --- // Check the remaining amount to recolt, and adjust the amount we can recolt
		if (increasePerFrame > RessourceAmount.Value) increasePerFrame = RessourceAmount.Value;
		// --- // Check the amount remaining in the stockage of the ressource, and adjust the amount we can stock
		if (increasePerFrame > Singleton<RessourceManager>.Access.RessourceByType(Ressource).StockRemaining) increasePerFrame = Singleton<RessourceManager>.Access.RessourceByType(Ressource).StockRemaining;
		// After both clamps, the amount removed here equals the amount added globally.
		RessourceAmount.Value -= increasePerFrame;
		Singleton<RessourceManager>.Access.RessourceByType(Ressource).AddRessource(increasePerFrame);

	}
	void ProductionTick() {
		if (Kind == INTERACTABLE.FRUIT_FARM) {
			// ProductionPerMinute already holds the fruit farm's EXTRA_QUANTITY bonus. Example: 30
			// per minute adds 0.5 per tick, clamped to [0, Stock()].
			RessourceAmount.AddWithBorn((ProductionPerMinute()) / 60, 0, Stock());
		} else {
			RessourceAmount.AddWithBorn((ProductionPerMinute()) / 60, 0, Stock());
		}
		// The following is called only if the automatic recolt option is installed in the engine
		if (Upgrades.Any(u => u.Type == UPGRADE.AUTOMATIC_RECOLT && u.Installed)) {
			// Takes one sixtieth of the first AUTOMATIC_RECOLT upgrade's bonus per tick, limited
			// to what the local stock holds.
			float autoRecoltAmount = Mathf.Min(RessourceAmount.Value, Upgrades.Find(u => u.Type == UPGRADE.AUTOMATIC_RECOLT).InstallBonus / 60);
			RessourceAmount.Value -= autoRecoltAmount;
			Singleton<RessourceManager>.Access.AddRessource(Ressource, autoRecoltAmount);
		}
	}
}
