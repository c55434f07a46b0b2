/*
 * Runs an engine that turns one set of resources into another. Each numbered transformation is
 * defined by balancing keys of the form TRANSFO_{Kind}_{n}_..., which give its duration, inputs,
 * outputs, skill and optional malus. AvailableButton offers one button per defined action, and
 * hovering a button builds a tooltip listing inputs, outputs, duration and missing prerequisites.
 * PossibleActionByIndex builds the character action: a blackboard timer fills each frame in
 * proportion to the action length, and when full it pays the inputs and adds the outputs.
 * Installed upgrades lower the input cost and the duration.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using MimeRia.Engine;
using MimeRia.Character;

public class ControllerTransformator : ControllerEngine
{
    #region Localization Fields
    public string upgradeName;
    /// <summary>
    /// These three are written in ButtonInfobulleConstruction just before the Translate call that
    /// receives this controller, so the prerequisite texts can read the current upgrade or resource
    /// names.
    /// </summary>
    public string loc_prerequisite_upg;
    public string loc_prerequisite_rsc;
    public string loc_prerequisite_rsc_2;
    #endregion

    /// <summary>
    /// Shown while a transformation action runs and hidden when it exits; Initialization hides it
    /// at load.
    /// </summary>
    public GameObject ActifWhenTransform;

    #region View

    #region Engine Overview

    /// <summary>
    /// Uses the first output resource's symbol, so the action's OUT entry must hold at least one
    /// resource or First throws.
    /// </summary>
    public Sprite TransformActionSymbol(int actionNumber)
    {
        return Singleton<RessourceManager>.Access.RessourceSymbol(Out(actionNumber).ToList().First().Key);
    }

    #endregion

    #endregion

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        if (ActifWhenTransform != null)
        {
            ActifWhenTransform.SetActive(false);
        }
    }

    #region Equalibrage

    #region Equilibrage Use

    /// <summary>
    /// Probes LENGTH keys from 1 upward until one is missing, e.g. keys for 1, 2 and 3 with no 4
    /// give 3. A gap stops the count there, and no key at all gives 0.
    /// </summary>
    private int NbTransformationAction()
    {
        int i = 1;
        while (EquilibrageManager.KeyExist($"TRANSFO_{Kind.ToString()}_{i.ToString()}_LENGTH"))
        {
            i++;
        }
        return i - 1;
    }

    public Dictionary<RESSOURCES, float> In(int actionNumber)
    {
        Dictionary<RESSOURCES, float> baseCost = EquilibrageManager.GetQuantity($"TRANSFO_{Kind.ToString()}_{actionNumber.ToString()}_IN");
        // The first installed cost upgrade found decides the reduction; without one the base cost
        // is returned as read.
        if (!Upgrades.Exists(u => u.Type == UPGRADE.TRANSFO_RESSOURCE_COST && u.Installed))
            return baseCost;
        return RessourceManager.ReduceCost(baseCost, Upgrades.Find(u => u.Type == UPGRADE.TRANSFO_RESSOURCE_COST && u.Installed).InstallBonus);
    }

    public Dictionary<RESSOURCES, float> Out(int actionNumber)
    {
        return EquilibrageManager.GetQuantity($"TRANSFO_{Kind.ToString()}_{actionNumber.ToString()}_OUT");
    }

    public SKILL Skill(int actionNumber)
    {
        return EquilibrageManager.Value<SKILL>($"TRANSFO_{Kind.ToString()}_{actionNumber.ToString()}_SKILL");
    }

    public float SkillImpact(int actionNumber)
    {
        return EquilibrageManager.Value<float>($"TRANSFO_{Kind.ToString()}_{actionNumber.ToString()}_SKILL_IMPACT");
    }

    public bool EnoughInput(int actionNumber)
    {
        // Compares each required amount with the current stock. An empty input list passes, since
        // TrueForAll holds on no elements.
        return In(actionNumber).ToList().TrueForAll(r => r.Value <= Singleton<RessourceManager>.Access.RessourceValue(r.Key));
    }

    public float Length(int actionNumber, ControllerChar character)
    {
        float length = EquilibrageManager.Value<float>($"TRANSFO_{Kind.ToString()}_{actionNumber.ToString()}_LENGTH");
        // The upgrade bonus is a percentage taken off the base length, e.g. 60 s with a bonus of
        // 25 gives 60 × 0.75 = 45 s, before the character's skill adjustment is applied.
        var lengthModifier = Upgrades.Any(u => u.Type == UPGRADE.TRANSFO_LENGTH_REDUCTION && u.Installed) ?
            length * (1 - Upgrades.Find(u => u.Type == UPGRADE.TRANSFO_LENGTH_REDUCTION).InstallBonus / 100) : length;
        return character.ModifiedActionLength(lengthModifier, Skill(actionNumber), SkillImpact(actionNumber));
    }

    #endregion
    #region Equilibrage Definition

    /// <summary>
    /// Both strings expect the engine to carry an upgrade of the given type; List.Find returns null
    /// when none matches.
    /// </summary>
    public string SpeedBonusPercentString
    {
        get { return Upgrades.Find(u => u.Type == UPGRADE.TRANSFO_LENGTH_REDUCTION).InstallBonus.ToString("F2"); }
    }

    public string UpgradeCostReductionString
    {
        get { return Upgrades.Find(u => u.Type == UPGRADE.TRANSFO_RESSOURCE_COST).InstallBonus.ToString("F2"); }
    }

    #endregion

    #endregion

    #region Controller Engine
    
    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
    {
        List<ActionButton> buttonList = new List<ActionButton>();
        // Counts down, so buttons are listed from the highest action number to action 1.
        for (int i = NbTransformationAction(); i > 0; i--)
        {
            // A fresh copy per iteration is needed because the lambdas below capture it; capturing
            // i would give them all the loop's final value.
            int actionNb = i;
            buttonList.Add(new ActionButton(
                LocalizationManager.Translate("Action", $"TRANSF_{Kind.ToString()}_{actionNb.ToString()}"),
                character,
                actionTarget,
                () => EnoughInput(actionNb) && !Upgrades.Any(u => u.UnlockActionNb == actionNb && !u.Installed),
                null,
                SetStateByIndex(character, actionNb, true, false),
                Skill(actionNb)
            )
            .Do(button => button.SpecificInfobullConstructor = () => ButtonInfobulleConstruction(actionNb, character))
            .Do(button => button.Icon = TransformActionSymbol(actionNb))
            );
        }
        return buttonList;
    }

    /// <summary>
    /// Builds one tooltip line with the inputs joined by "+", an arrow and the outputs, then a line
    /// with the duration. It ends with a prerequisites block when the upgrade or resources are
    /// missing.
    /// </summary>
    public void ButtonInfobulleConstruction(int actionNb, ControllerChar character)
    {
        List<string> prerequisites = new List<string>();
        InfoBulleV2 infobulle = Singleton<InfoBulleV2>.Access;
        infobulle.ClearInfobulle();
        infobulle.AddNewLine(Color.white, false, false, true, true, false);
        // Counts inputs already written, so the "+" goes between inputs and never before the
        // first.
        int i = 0;
        foreach (var ressource in In(actionNb))
        {
            if (i != 0)
            {
                infobulle.AddHorizontalSpace(2);
                infobulle.AddCstShortText(() => "+", InfoBulleV2.FontType.TitiliumRegular, () => Color.white, false, false, false, false, false, 21.5f);
                // Pulls the text just added (the last child of the current line) up by 5 units to
                // line it up with the icons.
                infobulle.CurrentChild.GetChild(infobulle.CurrentChild.childCount - 1).GetComponent<TMPro.TMP_Text>().margin = new Vector4(0, -5f, 0, 0);
                infobulle.AddHorizontalSpace(2);
            }
            infobulle.AddCstShortText(() => $"{ressource.Value}kg", InfoBulleV2.FontType.TitiliumRegular, () => Color.white, false, false, false, false, false, 21.5f);
            infobulle.CurrentChild.GetChild(infobulle.CurrentChild.childCount - 1).GetComponent<TMPro.TMP_Text>().margin = new Vector4(0, -5f, 0, 0);
            infobulle.AddNewImage(Singleton<RessourceManager>.Access.RessourceSymbol(ressource.Key), Color.white, 30, 30);
            i++;
        }
        infobulle.AddHorizontalSpace(10);
        infobulle.AddNewImage(IconeManager.Icone(ICON.ARROW_UI_TOOTLTIPS_TRANSFORMATION), Color.white, 20, 20);
        infobulle.AddHorizontalSpace(10);
        foreach (var ressource in Out(actionNb))
        {
            infobulle.AddCstShortText(() => $"{ressource.Value} ", InfoBulleV2.FontType.TitiliumRegular, () => Color.white, false, false, false, false, false, 21.5f);
            infobulle.CurrentChild.GetChild(infobulle.CurrentChild.childCount - 1).GetComponent<TMPro.TMP_Text>().margin = new Vector4(0, -5f, 0, 0);
            infobulle.AddNewImage(Singleton<RessourceManager>.Access.RessourceSymbol(ressource.Key), Color.white, 30, 30);
            infobulle.AddHorizontalSpace(10);
        }
        infobulle.AddNewLine(Color.white, false, false, true, true, false);
        infobulle.AddCstShortText(() => LocalizationManager.Translate("Engine state", "TOOLTIPS_TRANSF_TIMETO"), InfoBulleV2.FontType.TitiliumRegular, () => Color.white, false, false, false, false, false, 21.5f);
        infobulle.AddCstShortText(() => $"{Length(actionNb, character).ToString("F0")} s", InfoBulleV2.FontType.TitiliumRegular, () => Color.white, false, false, false, false, false, 21.5f);
        // The prerequisite is listed only when an upgrade unlocks this action and that upgrade is
        // not installed.
        if (Upgrades.Exists(u => u.UnlockActionNb == actionNb) && !Upgrades.Find(u => u.UnlockActionNb == actionNb).Installed)
        {
            Debug.Log(actionNb);
            loc_prerequisite_upg = Upgrades.Find(u => u.UnlockActionNb == actionNb).Name;
            prerequisites.Add(LocalizationManager.Translate("PREREQUISITE", "GENERIC_UPGRADE", this));
        }
        // Only actions with one or two input resources get a resource prerequisite message; three
        // or more show none.
        if (In(actionNb).Count() == 1)
        {
            loc_prerequisite_rsc = Singleton<RessourceManager>.Access.RessourceName(In(actionNb).First().Key);
            if (!EnoughInput(actionNb))
                prerequisites.Add(LocalizationManager.Translate("PREREQUISITE", "GENERIC_RESSOURCE_1", this));
        }
        else
        if (In(actionNb).Count() == 2)
        {
            loc_prerequisite_rsc = Singleton<RessourceManager>.Access.RessourceName(In(actionNb).ToList()[0].Key);
            loc_prerequisite_rsc_2 = Singleton<RessourceManager>.Access.RessourceName(In(actionNb).ToList()[1].Key);
            if (!EnoughInput(actionNb))
                prerequisites.Add(LocalizationManager.Translate("PREREQUISITE", "GENERIC_RESSOURCE_2", this));
        }
        if (prerequisites.Count() > 0)
            infobulle.AddPrerequisite(prerequisites);
        infobulle.ToggleBubble(true);
    }

    public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
    {
        // autoExitAction ends the action as soon as the inputs can no longer be paid.
        return new CharAction(
            character: character,
            actionTarget: this,
            EnterTrigger: null, ExitTheTrigger: null,
            TriggerAction: null,
            autoExitAction: () => !EnoughInput(index),
            ActionCanExit: null,
            CanEnterAction: null, animationName: "",
            AutoReservation: true,
            symbol: TransformActionSymbol(index),
            JaugeParameter: null, canBeInjuried: true,
            skill: Skill(index),
            actionID: ACTION.TRANSFORMATION).Do
        (
            a => 
            { 
                a.EnterTrigger += () => 
                {
                    if (ActifWhenTransform != null)
                    {
                        ActifWhenTransform.SetActive(true);
                    }
                };
                a.ExitTrigger += () => 
                {
                    if (ActifWhenTransform != null)
                    {
                        ActifWhenTransform.SetActive(false);
                    }
                };
                // The timer runs as a percentage from 0 toward 100 of one transformation cycle.
                a.SetBB<float>("timer", 0);
                a.TriggerEachFrame += () => 
                { 
                    // Length is read again every frame, so upgrades or skill changes apply
                    // mid-cycle. With a 20 s length the timer gains 5 per second and reaches 99.9
                    // after about 20 s.
                    a.IncreamentBBFloat("timer", Time.deltaTime * 100 / Length(index, character));
                    // The timer is reset only when a cycle completes and the inputs are still in
                    // stock. Inputs are paid first, then the outputs are added.
                    if (a.GetBB<float>("timer") > 99.9f && EnoughInput(index))
                    {
                        a.SetBB<float>("timer", 0);
                        RessourceManager.Pay(In(index));
                        RessourceManager.AddRessource(Out(index));
                    }
                }; 
                a.JaugeParameter = () => a.GetBB<float>("timer");
            }
        ).Do
        (
        a =>
        {
            // The buff probabilities are computed once, when the action is built, not every frame.
            var probabuffs = CharacterBuff.BuffProba.ComputeForTransformations(character, Skill(index), Kind.ToString(), index.ToString());
            string probakey = $"TRANSFO_{Kind.ToString()}_{index.ToString()}_AUTOMATIC_MALUS";
            // The malus key is optional; when it is absent or false, no buff roll is added.
            if (EquilibrageManager.KeyExist(probakey) && EquilibrageManager.Value<bool>(probakey))
            {
                a.TriggerEachFrame += ()  =>
                    {
                        foreach(var probabuff in probabuffs)
                        {
                            // Turns a per-minute chance into a per-frame one. For example, 6% per
                            // minute with a 0.5 s frame gives 6 × 0.5 / 60 = 0.05% for that frame.
                            if (UnityEngine.Random.Range(0f, 100f) < probabuff.ProbaPercentPerMinute * character.GetDeltaTime() / 60)
                                character.AddNewBuff(probabuff.Buff, character, false, false);
                        }                        
                    };
                }
        }
        ).AddMoveToAndAlignTo();
    }
    #endregion
}
