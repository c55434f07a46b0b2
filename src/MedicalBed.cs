/*
 * Runs a medical bed that one character at a time can occupy. Lying down plays enter, close, rest,
 * open and exit steps, and while the bed is occupied another character can treat specific injuries
 * on the occupant. CurrentPioneer holds the occupant and is shared by the button conditions, the
 * click handler and the heal steps. CurrentBuffToHeal holds the chosen injury's enum name as a
 * string. AvailableButton creates buttons that call SetStateByIndex with state 0 (lie down) or
 * state 2 (treat), and PossibleActionByIndex turns those states into ordered CharAction lists.
 */
using UnityEngine;
using MimeRia.Character;
using UnityEngine.EventSystems;
using System;
using static MimeRia.Character.CharacterBuff;
using System.Collections.Generic;
using EasyButtons;
using MimeRia.Engine;
using static MimeRia.Character.CharacterJauge;
using UnityEngine.Localization;

public class MedicalBed : ControllerEngine
{
    /// <summary>
    /// Parses CurrentBuffToHeal.Value back into BUFFNAME and looks it up on the occupant, so it
    /// needs CurrentPioneer set and a string that names an enum member; Enum.Parse throws
    /// otherwise.
    /// </summary>
    public Buff BuffToHeal
    {
        get
        {
            return CurrentPioneer.GetBuff((BUFFNAME)System.Enum.Parse(typeof(BUFFNAME), CurrentBuffToHeal.Value));
        }
    }
    public ControllerChar CurrentPioneer;

    public Transform LitOuvert;
    public Transform Lit;
    public Transform EntranceSoin;
    public CustomString CurrentBuffToHeal;

    public Transform IdleBedTransform;

    [Button()]
    public void OpenMedicalBed(bool value)
    {
        _animatorRef.CrossFadeInFixedTime(value ? "open" : "close", 0f);
    }
    /// <summary>
    /// Filled with the translated name of the missing installation just before the prerequisite
    /// tooltip is translated with this bed passed as its argument.
    /// </summary>
    public string Prerequist;

    /// <summary>
    /// A new game starts with the bed open, and the click handler is subscribed on every
    /// initialization, whether the game is new or loaded.
    /// </summary>
    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);

        if (newGame == true)
        {
            OpenMedicalBed(true);
        }

        InputManager.Access.OnLeftClick += OnLeftClick;
    }

    public void OnLeftClick(RaycastHit clickCollision, bool mouseOnUI)
    {
        // Only a click on this object while someone lies in the bed selects that occupant, and
        // clicks that land over UI elements are ignored.
        if (clickCollision.collider.gameObject == gameObject && CurrentPioneer != null)
        {
            if (EventSystem.current.IsPointerOverGameObject())
                return;
            CharacterManager.Access.SetPlayerSelected(CurrentPioneer);
        }
    }

    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
    {
        List<ActionButton> listAction = new List<ActionButton>();

        // The lie-down button is enabled only while the bed is empty, and its callback invokes the
        // delegate returned by SetStateByIndex for state 0.
        listAction.Add(new ActionButton(LocalizationManager.Translate("Action", "LIE_DOWN_MEDICAL_BED"), character, this
, () =>
        {
            return CurrentPioneer == null;
        }
, null,
                () =>
                {
                    SetStateByIndex(character, 0, true, false, -1, false, true)();
                },
            SKILL.NONE, IconeManager.Icone(ICON.ICON_ACTION_HEAL)));

        // Treatment buttons appear only when someone else occupies the bed, so the occupant is
        // never offered treatment on themselves.
        if (CurrentPioneer != null && CurrentPioneer != character)
        {
            // Only injuries with a healing prerequisite are listed. Each iteration's blessure is
            // captured by its own button callbacks, so every button stores its own buff name.
            foreach (var blessure in CurrentPioneer.CharBuff.FindAll(b => b.HealPrerequist != INTERACTABLE.NONE))
            {
                // ELECTRIC_SHOCK never gets a treatment button here, even if it has a
                // prerequisite.
                if (blessure.Name != BUFFNAME.ELECTRIC_SHOCK)
                {
                    string label = LocalizationManager.Translate("Action", "HEAL") + " " + LocalizationManager.Translate("Buff", blessure.Name.ToString());
                    SKILL skill = EquilibrageManager.Value<SKILL>("ACTION_MEDICAL_BED_HEAL_SKILL");

                    Debug.Log("blessure.HealPrerequist : " + blessure.HealPrerequist);

                    // Injuries that need only this bed get a button with no condition and no
                    // tooltip.
                    if (blessure.HealPrerequist == INTERACTABLE.MEDICAL_BED)
                    {
                        listAction.Add(new ActionButton(label, character, this, null, null,
                            () =>
                            {
                                // The buff name must be stored before SetStateByIndex runs,
                                // because state 2 reads BuffToHeal while building its steps.
                                CurrentBuffToHeal.Value = blessure.Name.ToString();
                                SetStateByIndex(character, 2, true, false, -1, false, true)();
                            },
                        skill, IconeManager.Icone(ICON.ICON_ACTION_HEAL)));

                    }

                    // These injuries need a BURNS_CART installed in the same room. The condition
                    // disables the button without one, and the tooltip returns null when the cart
                    // exists and the prerequisite message otherwise.
                    if (blessure.HealPrerequist == INTERACTABLE.BURNS_CART)
                    {
                        listAction.Add(new ActionButton(label, character, this, () =>
                        {
                            return RefRoom.AllInstalledEngine.Exists(e => e.Kind == blessure.HealPrerequist);
                        }
            , () =>
            {
                Prerequist = LocalizationManager.Translate("InteractableName", "BURNS_CART");

                if (RefRoom.AllInstalledEngine.Exists(e => e.Kind == blessure.HealPrerequist))
                    return null;
                else
                    return LocalizationManager.Translate("Action", "TOOLTIPS_PREREQUISITE_NEEDED", this);
            },
                            () =>
                            {
                                CurrentBuffToHeal.Value = blessure.Name.ToString();
                                SetStateByIndex(character, 2, true, false, -1, false, true)();
                            },
                        skill, IconeManager.Icone(ICON.ICON_ACTION_HEAL)));

                    }
                    // Same pattern as the burns cart, but checking for an installed
                    // ORTHOPAEDIC_TABLE instead.
                    if (blessure.HealPrerequist == INTERACTABLE.ORTHOPAEDIC_TABLE)
                    {
                        listAction.Add(new ActionButton(label, character, this, () =>
            {
                return RefRoom.AllInstalledEngine.Exists(e => e.Kind == INTERACTABLE.ORTHOPAEDIC_TABLE);
            }
, () =>
{
    Prerequist = LocalizationManager.Translate("InteractableName", "TABLE_ORTHOPEDIC");

    if (RefRoom.AllInstalledEngine.Exists(e => e.Kind == INTERACTABLE.ORTHOPAEDIC_TABLE))
        return null;
    else
        return LocalizationManager.Translate("Action", "TOOLTIPS_PREREQUISITE_NEEDED", this);
}
                        ,
                            () =>
                            {
                                CurrentBuffToHeal.Value = blessure.Name.ToString();
                                SetStateByIndex(character, 2, true, false, -1, false, true)();
                            },
                        skill, IconeManager.Icone(ICON.ICON_ACTION_HEAL)));

                    }
                }
            }
        }

        return listAction;
    }

    /// <summary>
    /// Index 0 is the lie-down sequence and index 2 the treatment sequence; any other index returns
    /// null.
    /// </summary>
    public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
    {
        switch (index)
        {
            case 0:

                // Shared setup for every in-bed step: locks the character in state, lets the step
                // start unconditionally, drops reservation, navigation agent and selection circle,
                // and marks the character as the bed's occupant once the step starts.
                System.Action<CharAction> setupInBed = (CharAction action) =>
                {
                    action.Do((CharAction a) =>
                    {
                        a.EnterTrigger += delegate
                        {
                            character.LockedInState = true;
                            CurrentPioneer = character;
                        };
                    }).Do((CharAction a) =>
                    {
                        a.CanEnterAction += () =>
                        {
                            return true;
                        };
                    }).WithoutAnimationLayerPose().WithoutResevation().WithoutCharAgent().WithoutSelectionCircle();
                };

                // Disabling the navigation agent on entry hands the character's position over to
                // the bed steps, which set it directly each frame.
                CharAction goToLittle = AlignToThisInteractable(character, 0.5f).Do((CharAction action) =>
                {
                    action.EnterTrigger += delegate
                    {
                        character.CharAgent.enabled = false;
                    };
                }).WithoutAnimationLayerPose().WithoutResevation();

                // The entry step plays the climb-in animation and ends only once the animator is
                // in medic_bed_idle and Timer exceeds 2.
                CharAction open = new CharAction(character, this, () =>
                {
                    character.AnimController.CrossFadeOnAnimation("medic_bed_enter");
                }).Do((CharAction a) =>
                {
                    a.ActionCanExit = delegate
                    {
                        return character.AnimController.CheckAnimatorState("medic_bed_idle") && a.Timer > 2;
                    };
                    a.AutoExitAction = delegate
                    {
                        return character.AnimController.CheckAnimatorState("medic_bed_idle") && a.Timer > 2;
                    };
                });
                setupInBed(open);

                // Closing the pod snaps both Lit and LitOuvert to the character's pose, so their
                // offset starts at zero. Whatever the close animation then moves between them is
                // added each frame to the pose recorded on entry. For example, if Lit ends 0.2
                // above LitOuvert, the character ends 0.2 above where it started, riding along
                // with the bed.
                CharAction closePodAction = new CharAction(character, this, () =>
                {
                    _animatorRef.CrossFade("close", 0f);

                    Lit.position = character.transform.position;
                    LitOuvert.position = character.transform.position;

                    Lit.rotation = character.transform.rotation;
                    LitOuvert.rotation = character.transform.rotation;
                }).Do((CharAction a) =>
                {
                    a.ActionCanExit = delegate
                    {
                        // Exit here depends only on time, once Timer exceeds 3.
                        return a.Timer > 3;
                    };
                    a.AutoExitAction = delegate
                    {
                        return a.Timer > 3;
                    };

                    a.EnterTrigger += delegate
                    {
                        // The entry pose is kept on the action's blackboard because
                        // TriggerEachFrame rebuilds the position from it instead of accumulating
                        // offsets.
                        a.SetBB("position", character.transform.position);
                    };
                    a.EnterTrigger += delegate
                    {
                        a.SetBB("rotation", character.transform.eulerAngles);
                    };
                    a.TriggerEachFrame += delegate
                    {
                        character.transform.position = a.GetBB<Vector3>("position") + (Lit.position - LitOuvert.position);
                    };
                    a.TriggerEachFrame += delegate
                    {
                        character.transform.eulerAngles = a.GetBB<Vector3>("rotation") + (Lit.eulerAngles - LitOuvert.eulerAngles);
                    };
                });
                setupInBed(closePodAction);

                // Opening mirrors closing: the same offset scheme makes the character follow the
                // bed while the open animation plays.
                CharAction openPodAction = new CharAction(character, this, () =>
                {
                    _animatorRef.CrossFade("open", 0f);

                    Lit.position = character.transform.position;
                    LitOuvert.position = character.transform.position;

                    Lit.rotation = character.transform.rotation;
                    LitOuvert.rotation = character.transform.rotation;
                }).Do((CharAction a) =>
                {
                    a.EnterTrigger += delegate
                    {
                        a.SetBB("position", character.transform.position);
                    };
                    a.EnterTrigger += delegate
                    {
                        a.SetBB("rotation", character.transform.eulerAngles);
                    };

                    a.ActionCanExit = delegate
                    {
                        return a.Timer > 3;
                    };
                    a.AutoExitAction = delegate
                    {
                        return a.Timer > 3;
                    };

                    a.TriggerEachFrame += delegate
                    {
                        character.transform.position = a.GetBB<Vector3>("position") + (Lit.position - LitOuvert.position);
                    };
                    a.TriggerEachFrame += delegate
                    {
                        character.transform.eulerAngles = a.GetBB<Vector3>("rotation") + (Lit.eulerAngles - LitOuvert.eulerAngles);
                    };

                });
                setupInBed(openPodAction);

                // The exit step plays the climb-out animation, and its second constructor callback
                // clears CurrentPioneer, freeing the bed for the next occupant.
                CharAction out2 = new CharAction(character, this, () =>
                {
                    character.AnimController.CrossFadeOnAnimation("medic_bed_exit");
                },

            () =>
            {
                CurrentPioneer = null;
            }).Do((CharAction a) =>
            {
                a.ActionCanExit = delegate
                {
                    return a.Timer > 3 && character.AnimController.IsIdle;
                };
                a.AutoExitAction = delegate
                {
                    return a.Timer > 3 && character.AnimController.IsIdle;
                };

                a.TriggerEachFrame += delegate
                {
                    // Overrides the lock set on entry: LockedInState is false while Timer is at
                    // most 3 and true afterwards, matching the point where the step may exit.
                    character.LockedInState = a.Timer > 3;
                };
            });
                setupInBed(out2);

                // The rest step adds RECOVERY on entry and removes it on exit, so the buff lasts
                // exactly as long as the character rests.
                CharAction healAction = new CharAction(character, this, null, null,
                    null, null, null, null, "", false,
                    null, null, true, SKILL.NONE, ACTION.HEAL).Do((CharAction a) =>
                    {
                        a.EnterTrigger += delegate
                        {
                            character.AddNewBuff(BUFFNAME.RECOVERY, character, false, false);
                        };
                        a.ExitTrigger += delegate
                        {
                            character.RemoveBuffByName(BUFFNAME.RECOVERY);
                        };
                        a.TriggerEachFrame += delegate
                        {
                            // Each frame the character drifts toward IdleBedTransform at one unit
                            // per second and turns toward its rotation. Tiredness gains (deltaTime
                            // * 100) / ACTION_MEDICAL_BED_BOOST_LENGTH, so 100 points arrive over
                            // that many seconds; with a length of 50, that is 2 per second.
                            character.transform.position = Vector3.MoveTowards(character.transform.position, IdleBedTransform.position, Time.deltaTime);
                            character.transform.rotation = Quaternion.Slerp(character.transform.rotation, IdleBedTransform.rotation, Time.deltaTime);
                            character.AddJaugeValue(JAUGE.TIREDNESS, (Time.deltaTime * 100) / EquilibrageManager.Value<float>("ACTION_MEDICAL_BED_BOOST_LENGTH"));
                        };
                    }).Do((CharAction a) =>
                {
                    a.ActionCanExit = delegate
                    {
                        // && binds tighter than ||, so the step ends on an exit request at any
                        // time, or once tiredness is full provided the medical speed-heal buff is
                        // absent.
                        return character.ExitActionAsap.Value || character.IsJaugeFull(JAUGE.TIREDNESS) && !character.HasMedicalSpeedHealBUff;
                    };
                    a.AutoExitAction = delegate
                    {
                        return character.ExitActionAsap.Value || character.IsJaugeFull(JAUGE.TIREDNESS) && !character.HasMedicalSpeedHealBUff;
                    };
                }).Do((CharAction a) =>
                {
                    a.Symbol = IconeManager.Icone(ICON.ICON_ACTION_SLEEP);
                }).Do((CharAction a) =>
                {
                    a.EnterTrigger += delegate
                    {
                        // On entry, the tiredness gauge's preview is replaced by one built from
                        // the character's current gauge capacity and 2.
                        character.GetJauge(JAUGE.TIREDNESS).JaugePreview = () =>
                        {
                            return (new CharJauge.SJaugePreview(character.CurrentJaugeCapage(JAUGE.TIREDNESS), 2));
                        };
                    };
                }).Do((CharAction a) =>
                {
                    // The action's progress value is the raw tiredness gauge value.
                    a.JaugeParameter = () =>
                    {
                        return character.GetJaugeValue(JAUGE.TIREDNESS).Value;
                    };
                });
                setupInBed(healAction);

                // Order matters: walk to the bed, align, climb in, close, rest, open, climb out.
                // Every step from open onward went through setupInBed, so from that point the
                // character is locked and registered as the occupant.
                return new List<CharAction>()
                {
                    MoveToThisInteractable(character, -1),
                    goToLittle,
                    open,
                    closePodAction,
                    healAction,
                    openPodAction,
                    out2
                };

            case 2:

                // The treatment step runs on the treating character, who first walks to
                // EntranceSoin and aligns there.
                CharAction healSpeBlessure = new CharAction(character, this, null, null,
                    null, null, null, null, "", true,
                    null, null, true, EquilibrageManager.Value<SKILL>("ACTION_MEDICAL_BED_HEAL_SKILL"), ACTION.HEAL)
                    .Do((CharAction a) =>
                    {
                        a.AutoExitAction = delegate
                        {
                            // Ends once Timer passes 1 and either the bed has emptied or the
                            // occupant no longer carries the stored buff, which is what removing
                            // it below brings about.
                            return a.Timer > 1 && (CurrentPioneer == null || !CurrentPioneer.CharHasBuff((BUFFNAME)System.Enum.Parse(typeof(BUFFNAME), CurrentBuffToHeal.Value)));
                        };

                        a.TriggerEachFrame += delegate
                        {
                            if (BuffToHeal != null)
                            {
                                // The required time is the buff's BUFF_<name>_HEAL_LENGTH balance
                                // value, adjusted by ModifiedActionLength using the heal skill and
                                // its impact value. Once Timer exceeds it, the buff is removed
                                // from the occupant.
                                float time = character.ModifiedActionLength(EquilibrageManager.Value<float>($"BUFF_{BuffToHeal.Name.ToString()}_HEAL_LENGTH"),
                                    EquilibrageManager.Value<SKILL>("ACTION_MEDICAL_BED_HEAL_SKILL"), EquilibrageManager.Value<float>("ACTION_MEDICAL_BED_HEAL_SKILL_IMPACT"));

                                if (a.Timer > time)
                                {
                                    CurrentPioneer.RemoveBuffByName(BuffToHeal.Name);
                                }
                            }
                        };

                        a.JaugeParameter = () =>
                        {
                            if (BuffToHeal != null)
                            {
                                float time = character.ModifiedActionLength(EquilibrageManager.Value<float>($"BUFF_{BuffToHeal.Name.ToString()}_HEAL_LENGTH"),
                                    EquilibrageManager.Value<SKILL>("ACTION_MEDICAL_BED_HEAL_SKILL"), EquilibrageManager.Value<float>("ACTION_MEDICAL_BED_HEAL_SKILL_IMPACT"));

                                // Progress is a percentage of the required time: Timer 5 against a
                                // time of 20 gives 25. Once the buff is gone, it reports 100.
                                return 100 * (a.Timer / time);
                            }
                            else
                                return 100;
                        };

                        // The icon is read once, when the step is built, which is why the button
                        // stores CurrentBuffToHeal before requesting state 2.
                        a.Symbol = BuffToHeal.Icon();
                    });

                return new List<CharAction>()
                {
                    character.MoveToSomeWhere(character,EntranceSoin.position),
                    AlignToThisInteractable(character,0.5f,EntranceSoin),
                    healSpeBlessure
                };

            default:
                return null;
        }
    }
}
