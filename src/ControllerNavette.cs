/*
 * Runs the crashed shuttle as an interactable: characters repair its front, middle and back
 * sections and then board it. AvailableButton builds a repair button for each unfinished section
 * plus a boarding button. Each button's click calls SetStateByIndex with an index, and
 * PossibleActionByIndex turns that index into a walk to an entrance followed by a work or boarding
 * action. Section progress runs from 0 to 100, grows each frame while a character works, and
 * decides which broken or repaired model is shown. Boarding ends the game once every living
 * character is aboard, and a coroutine switches off fire and crash effects as the game timer
 * passes set marks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.VFX;

public class ControllerNavette : ControllerInteractable
{
    /// <summary>
    /// Rations set aside for boarding. Zero means none have been paid yet, so the first boarding
    /// click pays RationCost and later clicks only add to this stock.
    /// </summary>
    public CustomFloat RationStocked = new CustomFloat(0);

    /// <summary>
    /// Repair progress per section, from 0 to 100. 0 means not started and unpaid, 0.01 marks a
    /// paid start, and exactly 100 means repaired and removes that section's button.
    /// </summary>
    public CustomFloat FrontProgress;
    public CustomFloat MiddleProgress;
    public CustomFloat BackProgress;
    /// <summary>
    /// Points characters walk to before working. MidEntrance is also the walk target for boarding.
    /// </summary>
    public Transform FrontEntrance;
    public Transform MidEntrance;
    public Transform BackEntrance;
    /// <summary>
    /// Boarding characters are placed here, offset randomly by 0 to 1 unit on x and z.
    /// </summary>
    public Transform EmbarcationWarp;
    public Sprite ActionFront;
    public Sprite ActionMid;
    public Sprite ActionBack;
    /// <summary>
    /// Count of boarded characters, compared with the living count to end the game.
    /// </summary>
    public int NumberCharBoarding;
    /// <summary>
    /// Broken and repaired models for each section. Initialization and the repair step keep exactly
    /// one of each pair active, chosen from that section's progress.
    /// </summary>
    public GameObject FrontBreaked;
    public GameObject FrontRepaired;
    public GameObject MiddleBreaked;
    public GameObject MiddleRepaired;
    public GameObject BackBreaked;
    public GameObject BackRepaired;
    /// <summary>
    /// Set by the info bubble code just before Translate receives this object. They hold the
    /// shuttle piece name and the missing resource name.
    /// </summary>
    public string loc_shuttle_piece;
    public string loc_prerequisite_rsc;
    public string number_construction_finished;
    /// <summary>
    /// Stopped by VfxFire. Fire effects and fire lights stop when the timer reaches 80; crash
    /// effects and sparkle lights stop when it reaches 360.
    /// </summary>
    public List<VisualEffect> VFXcrash;
    public List<VisualEffect> VFXfire;

    public List<GameObject> LightFire;

    public List<GameObject> LightSparckles;

    /// <summary>
    /// Balancing lookups keyed by section name (FRONT, MIDDLE or BACK). For example,
    /// ACTION_SPACESHIP_REPAIR_FRONT_LENGTH is the number of seconds a repair takes at task speed
    /// 1.
    /// </summary>
    private float GetActionLength(string key) => Singleton<EquilibrageManager>.Access.GetValue<float>($"ACTION_SPACESHIP_REPAIR_{key}_LENGTH");
    private Dictionary<RESSOURCES, float> ActionCost(string key) => EquilibrageManager.GetCost($"ACTION_SPACESHIP_REPAIR_{key}");
    private RESSOURCES ActionCostRessource(string key) => Singleton<EquilibrageManager>.Access.GetValue<RESSOURCES>($"ACTION_SPACESHIP_REPAIR_{key}_COST_RESSOURCE_1");
    private SKILL ActionSkill(string key) => Singleton<EquilibrageManager>.Access.GetValue<SKILL>($"ACTION_SPACESHIP_REPAIR_{key}_SKILL");
    /// <summary>
    /// The check and the payment both go through ActionCost, so one balancing entry decides both
    /// whether a repair can start and what it costs.
    /// </summary>
    public bool EnoughtRessource(string key) => RessourceManager.EnoughRessource(ActionCost(key));
    public void Pay(string key) => RessourceManager.Pay(ActionCost(key));
    public void PayRation() => Singleton<RessourceManager>.Access.AddRessource(RESSOURCES.RATION, -RationCost);

    /// <summary>
    /// Read from balancing on every access, so the amount checked and the amount paid come from the
    /// same entry.
    /// </summary>
    public float RationCost => Singleton<EquilibrageManager>.Access.GetValue<float>("GOAL_STOCK_RATION_QUANTITY");


    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
    {
        List<ActionButton> output = new List<ActionButton>();

        // FRONT
        if (FrontProgress.Value != 100)
        {
            // Enabled if the section is already started, or if its cost is affordable and the
            // flight computer goal is complete (&& binds before ||). In either case, no living
            // character targeting this shuttle with index 0 may have ActionIndex 1.
            output.Add(
                new ActionButton(LocalizationManager.Translate("Action", "REPAIR_FRONT"), character, actionTarget,
                        () => (FrontProgress.Value != 0 || EnoughtRessource("FRONT") && (Singleton<QuestManager>.Access.UniqueGoal(GOAL.LOOT_FLIGHT_COMPUTER).IsComplete)) && Singleton<CharacterManager>.Access.GetAllCharAlive().TrueForAll(t => t.CurrentAction.ActionTarget != this || t.CurrentAction.ActionTargetIndex != 0 || t.ActionIndex.Value != 1),
                        null,
                        delegate
                        {
                            // SetStateByIndex returns a delegate, which is invoked here to start
                            // the index 0 actions. Payment happens only for a fresh section.
                            // Setting progress to 0.01 makes later clicks skip both the payment
                            // and the resource and goal check, so a character resuming at 0.01
                            // pays nothing.
                            SetStateByIndex(character, 0)();
                            if (FrontProgress.Value == 0)
                            {
                                Pay("FRONT");
                                FrontProgress.Value = 0.01f;
                            }
                        }, ActionSkill("FRONT"),
                        IconeManager.Icone(ICON.ICON_ACTION_INSTALL))
                    .Do((ActionButton button) => button.SpecificInfobullConstructor = () =>
                    {
                        // Collects only the prerequisites that are still missing. The bubble is
                        // drawn only if at least one is missing.
                        List<string> prerequisite = new List<string>();

                        if (!(Singleton<QuestManager>.Access.UniqueGoal(GOAL.LOOT_FLIGHT_COMPUTER).IsComplete)) {
                                // The field is set before Translate receives this object, so the
                                // piece name is already in place when the text is built.
                                loc_shuttle_piece = LocalizationManager.Translate("Quests", "FLIGHT_COMPUTER");
                                prerequisite.Add(LocalizationManager.Translate("PREREQUISITE", "SHUTTLE_PIECE", this));
                        }
                        if (!(EnoughtRessource("FRONT")))
                        {
                            // Only the first resource in the FRONT cost is named.
                            loc_prerequisite_rsc = Singleton<RessourceManager>.Access.RessourceName(ActionCost("FRONT").First().Key);
                            prerequisite.Add(LocalizationManager.Translate("PREREQUISITE", "GENERIC_RESSOURCE_1", this));
                        }
                       
                        if (prerequisite.Count() > 0)
                            Singleton<InfoBulleV2>.Access.DrawOnlyPrerequisite(prerequisite);
                    }
                    )
            );
        }

        // MID
        if (MiddleProgress.Value != 100)
        {
            // Same rules as the front button, but with index 1, the MIDDLE balancing keys and the
            // thermic system goal.
            output.Add(
                new ActionButton(LocalizationManager.Translate("Action", "REPAIR_MIDDLE"), character, actionTarget,
                        () => (MiddleProgress.Value != 0 || EnoughtRessource("MIDDLE") && (Singleton<QuestManager>.Access.UniqueGoal(GOAL.LOOT_THERMIC_SYSTEM).IsComplete)) && Singleton<CharacterManager>.Access.GetAllCharAlive().TrueForAll(t => t.CurrentAction.ActionTarget != this || t.CurrentAction.ActionTargetIndex != 1 || t.ActionIndex.Value != 1),
                        null,
                        delegate
                        {
                            SetStateByIndex(character, 1)();
                            if (MiddleProgress.Value == 0)
                            {
                                Pay("MIDDLE");
                                MiddleProgress.Value = 0.01f;
                            }
                        }, ActionSkill("MIDDLE"),
                        IconeManager.Icone(ICON.ICON_ACTION_INSTALL))
                    .Do((ActionButton button) => button.SpecificInfobullConstructor = () =>
                    {
                        List<string> prerequisite = new List<string>();

                        if (!(Singleton<QuestManager>.Access.UniqueGoal(GOAL.LOOT_THERMIC_SYSTEM).IsComplete))
                        {
                            loc_shuttle_piece = LocalizationManager.Translate("Quests", "THERMIC_SYSTEM");
                            prerequisite.Add(LocalizationManager.Translate("PREREQUISITE", "SHUTTLE_PIECE", this));
                        }
                        if (!(EnoughtRessource("MIDDLE")))
                        {
                            loc_prerequisite_rsc = Singleton<RessourceManager>.Access.RessourceName(ActionCost("MIDDLE").First().Key);
                            prerequisite.Add(LocalizationManager.Translate("PREREQUISITE", "GENERIC_RESSOURCE_1", this));
                        }
                        if (prerequisite.Count() > 0)
                            Singleton<InfoBulleV2>.Access.DrawOnlyPrerequisite(prerequisite);
                    }
                    )
            );
        }

        // BACK
        if (BackProgress.Value != 100)
        {
            // Same rules, but with index 2, the BACK keys and the hyperdrive engine goal.
            output.Add(
                new ActionButton(LocalizationManager.Translate("Action", "REPAIR_BACK"), character, actionTarget,
                        () => (BackProgress.Value != 0 || EnoughtRessource("BACK") && (Singleton<QuestManager>.Access.UniqueGoal(GOAL.LOOT_HYPERDRIVE_ENGINE).IsComplete)) && Singleton<CharacterManager>.Access.GetAllCharAlive().TrueForAll(t => t.CurrentAction.ActionTarget != this || t.CurrentAction.ActionTargetIndex != 2 || t.ActionIndex.Value != 1),
                        null,
                        delegate
                        {
                            SetStateByIndex(character, 2)();
                            if (BackProgress.Value == 0)
                            {
                                Pay("BACK");
                                BackProgress.Value = 0.01f;
                            }
                        }, ActionSkill("BACK"),
                        IconeManager.Icone(ICON.ICON_ACTION_INSTALL))
                    .Do((ActionButton button) => button.SpecificInfobullConstructor = () =>
                    {
                        List<string> prerequisite = new List<string>();

                        if (!(Singleton<QuestManager>.Access.UniqueGoal(GOAL.LOOT_HYPERDRIVE_ENGINE).IsComplete))
                        {
                            loc_shuttle_piece = LocalizationManager.Translate("Quests", "HYPERDRIVE_ENGINE");
                            prerequisite.Add(LocalizationManager.Translate("PREREQUISITE", "SHUTTLE_PIECE", this));
                        }
                        if (!(EnoughtRessource("BACK")))
                        {
                            loc_prerequisite_rsc = Singleton<RessourceManager>.Access.RessourceName(ActionCost("BACK").First().Key);
                            prerequisite.Add(LocalizationManager.Translate("PREREQUISITE", "GENERIC_RESSOURCE_1", this));
                        }
                        if (prerequisite.Count() > 0)
                            Singleton<InfoBulleV2>.Access.DrawOnlyPrerequisite(prerequisite);
                    }
                    )
            );
        }

        // Embarcation
        output.Add(
            new ActionButton(
                LocalizationManager.Translate("Action", "BOARDING_SPACESHIP"), character, actionTarget,
                    () => Singleton<QuestManager>.Access.UniqueGoal(GOAL.EMBARK_SURVIVORS).Available.Invoke() && (RationStocked.Value != 0 || RationCost <= Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.RATION)),
                    null,
                    delegate
                    {
                        // The button is enabled when the EMBARK_SURVIVORS goal's Available
                        // delegate returns true and rations are either already stocked or at least
                        // RationCost is held.
                        SetStateByIndex(character, 3)();
                        // Rations are paid only while the stock is 0, but the stock grows on every
                        // click. With a cost of 5, the first click pays 5 and sets the stock to 5;
                        // the second pays nothing and raises it to 10.
                        if (RationStocked.Value == 0)
                        {
                            PayRation();
                        }
                        RationStocked.Value += RationCost;
                    }, SKILL.NONE,
                    IconeManager.Icone(ICON.ICON_ACTION_USE))
                .Do((ActionButton button) => button.SpecificInfobullConstructor = () =>
                {
                    List<string> prerequisite = new List<string>();

                    if (!Singleton<QuestManager>.Access.UniqueGoal(GOAL.EMBARK_SURVIVORS).IsComplete)
                    {
                        prerequisite.Add(LocalizationManager.Translate("PREREQUISITE", "ALL_CONTRUCTION_FINISHED", this));
                    }
                    // The ration line compares RationCost with the rations currently held,
                    // whatever the stock already is.
                    if (RationCost > Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.RATION))
                    {
                        loc_prerequisite_rsc = Singleton<RessourceManager>.Access.RessourceName(RESSOURCES.RATION);
                        prerequisite.Add(LocalizationManager.Translate("PREREQUISITE", "GENERIC_RESSOURCE_1", this));
                    }
                    if (prerequisite.Count() > 0)
                        Singleton<InfoBulleV2>.Access.DrawOnlyPrerequisite(prerequisite);
                }
                )
        );

        return output;
    }

    /// <summary>
    /// Maps a button index to an ordered list of actions. Indexes 0 to 2 repair the front, middle
    /// and back, and 3 boards; each list walks to an entrance first. Any other index gives an empty
    /// list.
    /// </summary>
    public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
    {
        switch (index)
        {
            case 0:     // Construction FRONT
                return new List<CharAction>()
                    {
                        character.MoveToSomeWhere(character, FrontEntrance.position, -1, false, 2),
                        new CharAction(character, this, null, null, null, null, null, null, "", false, IconeManager.Icone(ICON.ICON_ACTION_INSTALL),
                            () => FrontProgress.Value, effectSkill: true, skill: ActionSkill("FRONT"), action: ACTION.REPAIR_FRONT)
                            .EachFrame(a =>
                                {
                                    // Adds 100 per GetActionLength seconds at task speed 1. For
                                    // example, with speed 1.5, length 30 and a 0.02 s frame,
                                    // progress rises 0.1 per frame and finishes in 20 seconds.
                                    FrontProgress.Value += character.CharTaskSpeed * Time.deltaTime * 100 / GetActionLength("FRONT");
                                    if (FrontProgress.Value >= 100)
                                    {
                                        // Clamping to exactly 100 matters because AutoExit, the
                                        // button filter and Initialization all test equality with
                                        // 100. A value such as 100.3 would never end the action.
                                        FrontProgress.Value = 100;
                                        FrontBreaked.SetActive(false);
                                        FrontRepaired.SetActive(true);
                                    }
                                })
                            .AutoExit(() => FrontProgress.Value == 100)
                    };
   
            case 1:     // Construction MIDDLE
                return new List<CharAction>()
                    {
                        character.MoveToSomeWhere(character, MidEntrance.position, -1, false, 2),
                        new CharAction(character, this, null, null, null, null, null, null, "", false, IconeManager.Icone(ICON.ICON_ACTION_INSTALL),
                            () => MiddleProgress.Value,effectSkill: true, skill: ActionSkill("MIDDLE"), action: ACTION.REPAIR_MIDDLE)
                            .EachFrame(a =>
                                {
                                    // Same per-frame growth, clamp and model swap as the front
                                    // section, but with MIDDLE timing; the back section below uses
                                    // BACK timing.
                                    MiddleProgress.Value += character.CharTaskSpeed * Time.deltaTime * 100 / GetActionLength("MIDDLE");
                                    if (MiddleProgress.Value >= 100)
                                    {
                                        MiddleProgress.Value = 100;
                                        MiddleBreaked.SetActive(false);
                                        MiddleRepaired.SetActive(true);
                                    }
                                })
                            .AutoExit(() => MiddleProgress.Value == 100),
                    };

            case 2:     // Construction BACK
                return new List<CharAction>()
                    {
                        character.MoveToSomeWhere(character, BackEntrance.position, -1, false, 2),
                        new CharAction(character, this, null, null, null, null, null, null, "", false, IconeManager.Icone(ICON.ICON_ACTION_INSTALL),
                            () => BackProgress.Value, effectSkill: true, skill: ActionSkill("BACK"), action: ACTION.REPAIR_BACK)
                            .EachFrame(a =>
                                {
                                    BackProgress.Value += character.CharTaskSpeed * Time.deltaTime * 100 / GetActionLength("BACK");
                                    if (BackProgress.Value >= 100)
                                    {
                                        BackProgress.Value = 100;
                                        BackBreaked.SetActive(false);
                                        BackRepaired.SetActive(true);
                                    }
                                })
                            .AutoExit(() => BackProgress.Value == 100),
                    };

            case 3:     // EMBARCATION
                // Boarding walks to the middle entrance and then runs one action. Its first
                // delegate counts and places the boarder, and a later delegate, scaled by
                // Time.deltaTime, maintains the boarder's state.
                return new List<CharAction>()
                    {
                        character.MoveToSomeWhere(character, MidEntrance.position, -1, false, 2),
                        new CharAction(character, this, () =>
                                {   NumberCharBoarding += 1;
                                    // The NavMeshAgent is disabled before the transform is moved
                                    // directly to the warp point.
                                    character.CharAgent.enabled = false;
                                    character.transform.position = EmbarcationWarp.position + new Vector3(UnityEngine.Random.Range(0, 1f), 0, UnityEngine.Random.Range(0, 1f));
                                    // The game ends when the boarding count equals the living
                                    // count. For example, with 4 characters alive, the fourth to
                                    // board calls EndGame(false).
                                    if (NumberCharBoarding == Singleton<CharacterManager>.Access.CharAliveNumber)
                                    {
                                        Singleton<PannelManager>.Access.EndGame(false);
                                    }
                                    
                                },
                                null, () =>
                                    {
                                        // While aboard, oxygen is held at 100. Tiredness, mental
                                        // health and hunger change by +0.1, +0.05 and +0.1 per
                                        // second, and height is pinned to the warp point's y.
                                        character.EvaOxygen.Value = 100;
                                        character.AddJaugeValue(JAUGE.TIREDNESS, Time.deltaTime * 0.1f);
                                        character.AddJaugeValue(JAUGE.MENTAL_HEALTH, Time.deltaTime * 0.05f);
                                        character.AddJaugeValue(JAUGE.HUNGER, Time.deltaTime * 0.1f);
                                        character.transform.position = new Vector3(character.transform.position.x, EmbarcationWarp.position.y, character.transform.position.z);                                        
                                    },null,()=>false,null,"",false,IconeManager.Icone(ICON.ICON_ACTION_USE),()=>100,true)
                    };

            default:
                return new List<CharAction>() { };
        }

        
    }


    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        // Shows each section's broken or repaired model from its loaded or default progress,
        // because the per-frame swap only runs during repair work.
        FrontBreaked.SetActive(FrontProgress.Value != 100);
        FrontRepaired.SetActive(FrontProgress.Value == 100);

        MiddleBreaked.SetActive(MiddleProgress.Value != 100);
        MiddleRepaired.SetActive(MiddleProgress.Value == 100);

        BackBreaked.SetActive(BackProgress.Value != 100);
        BackRepaired.SetActive(BackProgress.Value == 100);

        StartCoroutine(VfxFire());
        

    }

    /// <summary>
    /// Polls the elapsed-seconds counter once per second. At 80 it stops every fire effect and fire
    /// light, and at 360 every crash effect and sparkle light. If the counter is already past both
    /// marks, both steps run at once.
    /// </summary>
    IEnumerator VfxFire()
    {
        while(Singleton<UI_PreAlphaFPSDisclamer>.Access.SecondEllapsed.Value<80)
            yield return new WaitForSeconds(1);
        foreach (VisualEffect effect in VFXfire)
        {
            effect.Stop();
        }
        foreach(GameObject l in LightFire)
        {
            l.gameObject.SetActive(false);
        }

        while (Singleton<UI_PreAlphaFPSDisclamer>.Access.SecondEllapsed.Value < 360)
            yield return new WaitForSeconds(1);

        foreach (VisualEffect effect in VFXcrash)
        {
            effect.Stop();
        }

        foreach (GameObject l in LightSparckles)
        {
            l.gameObject.SetActive(false);
        }


    }

}
