/*
 * Engine controller that offers a single boost action. The action's duration and resource cost
 * come from balancing values keyed by the engine's Kind, and installed upgrades adjust both.
 * AvailableButton builds one button that is enabled while BoostAvailable holds and runs the
 * index-0 state when clicked. BoostAvailable and ExitCondition share one test on the gauge and the
 * cost. A boost can start only when the gauge is not full, the cost is affordable and every
 * ActionConditions entry passes. It ends once the gauge fills, the cost can no longer be paid, or
 * the action timer passes Length().
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using MimeRia.Character;
using QFSW.QC;
using MimeRia.Engine;
public class ControllerBooster : ControllerEngine
{
    public JAUGE Jauge;

    public List<ConditionAction.ConditionsChar> ActionConditions;

    public LocalizedString Action_BoostName;

    public Sprite BoostActionSymbol;

    public string loc_character_name;

    public float Length() {
        int baseLength = EquilibrageManager.Value<int>($"ACTION_{Kind.ToString()}_BOOST_LENGTH");
        bool hasUpgrade = Upgrades.Exists(u => (u.Type == UPGRADE.SPEED_RECOVERY) && u.Installed);
        // With an installed SPEED_RECOVERY upgrade, the base length is shortened by the first such
        // upgrade's InstallBonus, read as a percent.
        return hasUpgrade ? baseLength * (1 - Upgrades.Find(u => (u.Type == UPGRADE.SPEED_RECOVERY) && u.Installed).InstallBonus / 100) : baseLength;
    }
    public Dictionary<RESSOURCES, float> Cost() {
        // Existence is checked on the "_BOOST_COSTS" key, but the cost is read through "_BOOST".
        // When the key is absent the dictionary is empty, so HasCost is false and every
        // affordability check is skipped.
        Dictionary<RESSOURCES, float> costs = EquilibrageManager.KeyExist($"ACTION_{Kind.ToString()}_BOOST_COSTS") ? EquilibrageManager.GetCost($"ACTION_{Kind.ToString()}_BOOST") : new Dictionary<RESSOURCES, float>();
        // The check looks for an installed COST_REDUCTION upgrade, and the bonus is read from the
        // first installed COST_REDUCTION upgrade in the list.
        if (Upgrades.Exists(u => (u.Type == UPGRADE.COST_REDUCTION) && u.Installed)) {
            costs = RessourceManager.ReduceCost(costs, Upgrades.Find(u => (u.Type == UPGRADE.COST_REDUCTION) && u.Installed).InstallBonus);
        }
        return costs;
    }
    /// <summary>
    /// Recomputes Cost(), upgrade reduction included, on every access.
    /// </summary>
    public bool HasCost => Cost().Count != 0;
    public string ActionTime => Length().ToString("F2");
    /// <summary>
    /// Tooltip text that takes the first SPEED_RECOVERY upgrade whether or not it is installed.
    /// </summary>
    public string SpeedReductionPercent => Upgrades.Find(u => u.Type == UPGRADE.SPEED_RECOVERY).InstallBonus.ToString("F2");

    public string CostReduction => Upgrades.Find(u => u.Type == UPGRADE.COST_REDUCTION).InstallBonus.ToString("F2");
    public string ActionName => UtilityClass.Translate(Action_BoostName);
    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget) {
        // SetStateByIndex is evaluated here, when the list is built, and its result becomes the
        // click action. The button has no tooltip.
        return new List<ActionButton> { new ActionButton(UtilityClass.Translate(Action_BoostName), character, actionTarget, () => { return BoostAvailable(character); }, null, SetStateByIndex(character, 0, installationBuff: false), SKILL.NONE) };
    }
    /// <summary>
    /// Returns true, ending the boost, when the gauge is full or the cost cannot be paid. Otherwise
    /// it waits for the timer to exceed Length().
    /// </summary>
    public virtual bool ExitCondition(ControllerChar character) {
        if (!character.IsJaugeFull(Jauge)) {
            if (!HasCost || RessourceManager.EnoughRessource(Cost())) return character.CurrentAction.Timer > Length();
        }
        return true;
    }
    public bool BoostAvailable(ControllerChar character) {
        if (!character.IsJaugeFull(Jauge)) {
            if (!HasCost || RessourceManager.EnoughRessource(Cost())) return ActionConditions.TrueForAll(s => ConditionAction.ConditionVerified(s, character));
        }
        return false;
    }
}
