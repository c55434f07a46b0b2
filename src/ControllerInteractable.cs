/*
 * Base behaviour for room objects that characters can use. It keeps an inventory that is saved
 * under one key, and at initialization it finds its room and its anchor transforms. It also builds
 * CharAction objects that subclasses chain into orders. SetStateByIndex wraps
 * PossibleActionByIndex in a deferred UnityAction: a mental-health roll can refuse the order, and
 * otherwise the actions are queued on a character. Each builder (move, align, clamp, timed
 * trigger, animation enter/exit) returns a CharAction whose delegates close over the builder's
 * arguments. Run Initialization before reading Graphic, AnimatorRef, IconeTransform,
 * PositionLookAt or Colliders, because only Initialization fills them.
 */
using MELRONIA;
using System.Collections.Generic;
using System.Linq;
using EasyButtons;
using MimeRia.Camera;
using MimeRia.Character;
using MimeRia.Room;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using System;
using MimeRia.Clock;

[System.Serializable]
public abstract class ControllerInteractable : MonoBehaviorGenerated
{
    /// <summary>
    /// The enum value's name is passed as the key for both InteractableName and
    /// InteractableDescription.
    /// </summary>
    public INTERACTABLE Kind;

    public LocalizedString LOC_State;

    [SerializeField]
    private RoomController _refRoom;
    /// <summary>
    /// The room is found lazily: first the cached field, then a RoomController on this object or a
    /// parent, then a downward raycast. It can still be null if all three fail.
    /// </summary>
    public RoomController RefRoom
    {
        get
        {
            if (_refRoom == null)
            {
                _refRoom = GetComponentInParent<RoomController>();
            }
            if (_refRoom == null)
            {
                // RaycastRoom assigns through the setter, so a plain read of RefRoom can fire
                // OnRoomChanged.
                RaycastRoom();
            }
            return _refRoom;
        }
        set
        {
            _refRoom = value;
            OnRoomChanged?.Invoke(_refRoom);
        }
    }

    

    public Inventory Inventory;
    /// <summary>
    /// MoveToThisInteractable reads this to send approaching characters back to idle.
    /// </summary>
    public CustomBool IsReserved;
    
    /// <summary>
    /// The RefRoom setter invokes this with the new room, even when that room is null.
    /// </summary>
    public Action<RoomController> OnRoomChanged;
    
    /// <summary>
    /// These public fields back overridable accessors. Initialization fills any that are still null
    /// with a child found by name or, failing that, with this transform.
    /// </summary>
    public Transform _uiPosition;
    public virtual Transform UiTransform
    {
        get => _uiPosition;
        protected set => _uiPosition = value;
    }
    public Transform _entrance;
    public virtual Transform Entrance
    {
        get => _entrance;
        protected set => _entrance = value;
    }
    public Transform _graphic;
    public virtual Transform Graphic
    {
        get => _graphic;
        protected set => _graphic = value;
    }
    public Animator _animatorRef;
    public virtual Animator AnimatorRef
    {
        get => _animatorRef;
        protected set => _animatorRef = value;
    }
    public Transform IconeTransform { get; private set; }
    public Transform PositionLookAt { get; private set; }
    public List<Collider> Colliders { get; protected set; }
    public string InteractableName => LocalizationManager.Translate("InteractableName", Kind.ToString());
    public virtual string InteractableDescription => LocalizationManager.Translate("InteractableDescription", Kind.ToString());
    public string ShortDescription => UtilityClass.Translate(LOC_State, this);
    /// <summary>
    /// The translated description is used as a SmartFormat template with this object as its
    /// argument, so the template can read this interactable's members.
    /// </summary>
    public string InteractableNameAndDescription => UnityEngine.Localization.SmartFormat.Smart.Format(InteractableDescription, this);
    [Button]
    public void AddItem(ITEM item, int nb)
    {
        Inventory.AddItem(item, nb);
    }
    
    public override void Initialization(bool newGame, DataManager dataManager)
    {
        // The inventory gets its back-reference before any slot is filled from save data.
        Inventory.RefInteractable = this;
        // Saved entries are matched to slots by position; entries past the last slot have no slot
        // to go to. Slots with no saved data are left untouched.
        if (!newGame && Inventory.Slots.Count > 0)
        {
            List<Tuple<ITEM, int>> inventoryData = LoadProperty<List<Tuple<ITEM, int>>>("inventaire");
            for (int j = 0; j < Mathf.Min(inventoryData.Count(), Inventory.Slots.Count); j++)
            {
                // A saved NONE entry leaves the slot's current item as it is rather than clearing
                // it.
                if (inventoryData[j].Item1 != ITEM.NONE)
                    Inventory.Slots[j].CurrentItem = new Item(inventoryData[j].Item1, inventoryData[j].Item2);
            }
        }

        if (_uiPosition == null)
        {
            // Find runs twice, once for the test and once for the result. A missing child makes
            // this transform the UI anchor.
            _uiPosition = transform.Find("__UI Position__") ? transform.Find("__UI Position__") : transform;
        }
        if (_entrance == null)
        {
            _entrance = transform.Find("__Entrance Position__") ?? transform;
        }
        if (Graphic == null)
        {
            // Graphic is resolved before AnimatorRef because the Animator is looked up on the
            // Graphic transform.
            Graphic = transform.Find("__Graphic__") ? transform.Find("__Graphic__") : transform;
        }
        if (AnimatorRef == null)
        {
            AnimatorRef = Graphic.GetComponent<Animator>();
        }
        // The getter has already tried the parent lookup and the raycast. If both failed, this
        // stores null through the setter, which still raises OnRoomChanged.
        if (RefRoom == null)
        {
            RefRoom = GetComponentInParent<RoomController>();
        }
        IconeTransform = transform.Find("__Icone Position__") ? transform.Find("__Icone Position__") : transform;
        PositionLookAt = transform.Find("__Look Position__") ? transform.Find("__Look Position__") : transform;
        // Only colliders on this object itself are collected, not those on its children.
        Colliders = GetComponents<Collider>().ToList();
        base.Initialization(newGame, dataManager);
    }

    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);
        // One (item, count) pair is written per slot, in slot order, which matches the positional
        // restore in Initialization. With no slots nothing is written, and Initialization likewise
        // skips loading.
        if (Inventory.Slots.Count > 0)
        {
            List<Tuple<ITEM, int>> inventoryData = new List<Tuple<ITEM, int>>();
            Inventory.Slots.ForEach(slot =>
            {
                inventoryData.Add(new Tuple<ITEM, int>(slot.CurrentItem.EnumName, slot.CurrentItem.Count));
            });
            SaveProperty<List<Tuple<ITEM, int>>>(inventoryData, "inventaire");
        }
    }

    /// <summary>
    /// Builds a deferred order. The refusal roll happens when the action is invoked, not here. With
    /// a buff value of 25, about 25% of orders are refused. Because the bound is inclusive, 0 can
    /// still refuse on a roll of exactly 0, and 100 or more always refuses. The roll uses the
    /// passed character, but the order goes to the selected character when selectedChar is true.
    /// </summary>
    /// loadingMode (an order restored from a save) and overrideFacilitator skip the refusal roll;
    /// isDelayable queues the order after the current ones; returnToDefault queues the return to
    /// idle after it.
    public UnityAction SetStateByIndex(ControllerChar character, int index = 0, bool selectedChar = true, bool loadingMode = false, int position = -1, bool forceProgrammation = false, bool canBeCancelled = true,
        bool isDelayable = false, bool installationBuff = false, bool overrideFacilitator = false, bool returnToDefault = false)
    {
        return new UnityAction(() =>
        {
            if (canBeCancelled && !loadingMode && !overrideFacilitator && UnityEngine.Random.Range(0f, 100f) <= character.GetJauge(JAUGE.MENTAL_HEALTH).BuffPalier(0).Value)
            {
                // On refusal the character drops all current actions, plays the refusal animation
                // and line, and posts a notification whose click centres the camera on that
                // character. The new order is never queued.
                character.ForceExitAllActions();
                character.AnimController.CrossFadeOnAnimation("anim_refuse_ordre", .15f);
                Dialogues.Access.PlayCharacter(character, CHAR_KEYS.MORAL_ORDER_REFUSED);
                NotificationManager.Access.NewNotification(10, IconeManager.Icone(ICON.ICONEVENT_NONONO), null, () => { CameraController.Access.CenterCamera(character.transform.position); }, "", LocalizationManager.Translate("InteractableDescription", "NOTIF_REFUSE_ACTION", character));
                return;
            }
            
            ControllerChar character2 = selectedChar ? CharacterManager.Access.GetSelectedCharacter() : character;
            List<CharAction> charActions = PossibleActionByIndex(character2, index);
            // No action (a refectory with every seat taken) queues nothing.
            if (charActions.Count == 0) return;
            charActions.ForEach(a =>
            {
                // Each action records this object's persistence ID and the chosen index, which
                // ties it back to this target.
                a.TargetPersistentID = PersistanceID;
                a.ActionTargetIndex = index;
            });
            // forceProgrammation and isDelayable feed the same AddState flag, so either one delays
            // the order. The position argument is passed through unchanged and defaults to -1.
            character2.AddState(charActions, index, position, forceProgrammation || isDelayable);
            if (returnToDefault) character2.SetIdle(character2, true);
        });
    }

    /// <summary>
    /// Subclasses return the actions for a given index. This base returns an empty list, so
    /// SetStateByIndex on a plain interactable queues nothing.
    /// </summary>
    public virtual List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
    {
        return new List<CharAction>();
    }


    /// <summary>
    /// This base offers no buttons, and subclasses override it to list the actions shown for this
    /// target.
    /// </summary>
    public virtual List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
    {
        return new List<ActionButton>();
    }

    /// <summary>
    /// Walks the character to Entrance. Each frame it idles the character if the target is gone, or
    /// if the target is reserved while this object lies within 5 units of its own entrance. The
    /// closure reads ActionTarget at run time, after it has been set to this object below.
    /// </summary>
    public CharAction MoveToThisInteractable(ControllerChar character, float distanceStop = -1)
    {
        return character.MoveToSomeWhere(character, Entrance.position, distanceStop).Do(a =>
        {
            a.TriggerEachFrame +=() =>
            {
                if (a.ActionTarget == null || a.ActionTarget.gameObject == null || (a.ActionTarget.IsReserved.Value && Vector3.Distance(transform.position, Entrance.position) < 5))
                {
                    character.SetIdle(character);
                    Debug.Log("Idle because target reserved or null");
                }
            };
            a.Destination = Entrance.position;
            a.ActionTarget = this;
        });
    }

    /// <summary>
    /// Moves the character from its pose at enter to the target by Timer / length. With length 0.5
    /// and Timer 0.25 it is halfway. Lerp and Slerp clamp the factor, so after length the character
    /// holds at the target until the animator is idle, and the exit snaps it exactly there.
    /// </summary>
    public CharAction AlignToThisInteractable(ControllerChar character, float length = .5f, Transform overrideTarget = null, bool clampNavMesh = false)
    {
        // overrideTarget replaces Entrance for both position and rotation. With clampNavMesh, the
        // destination moves to the nearest NavMesh point within 1.5 units if one exists.
        var destination = overrideTarget != null ? overrideTarget.position : Entrance.position;
        if (clampNavMesh && NavMesh.SamplePosition(destination,  out var hit, 1.5f,NavMesh.AllAreas))
        {
            destination = hit.position;
        }
        var rotTarget = overrideTarget != null ? overrideTarget.rotation : Entrance.rotation;
        return new CharAction(character, this).Do(a=>
        {
            a.EnterTrigger +=() =>
            {
                // The start pose is captured on enter, not when the action is built, because the
                // character may move in between.
                a.SetBB("initialPos",character.transform.position);
                a.SetBB("initialRot",character.transform.rotation);
            };
            a.TriggerEachFrame += () =>
            {
                character.transform.rotation = Quaternion.Slerp(a.GetBB<Quaternion>("initialRot"), rotTarget, a.Timer / length);
                character.transform.position = Vector3.Lerp(a.GetBB<Vector3>("initialPos"), destination, a.Timer / length);
            };
            a.AutoExitAction = () => (character.AnimController.IsIdle && a.Timer > length);
            a.ExitTrigger += () =>
            {
                character.transform.rotation = rotTarget;
                character.transform.position = destination;
            };
            
        });
    }

    /// <summary>
    /// Moves this object, not a character. Each call moves it at most Delta units and turns it at
    /// most Delta degrees, so with Delta 0.01 a 1-unit gap takes 100 calls.
    /// </summary>
    public void TranslateSomeWhere(Vector3 position, Quaternion rotation, float Delta = 0.01f)
    {
        transform.rotation = Quaternion.RotateTowards(transform.rotation, rotation, Delta);
        transform.position = Vector3.MoveTowards(transform.position, position, Delta);
    }
    
    public CharAction ClampToNavMesh(ControllerChar character, float length = .2f)
    {
        // Sampled once when the action is built. If no NavMesh point is found, the character
        // stays where it is.
        var destination = NavMesh.SamplePosition(character.transform.position,  out var hit, 1.5f,NavMesh.AllAreas) ? hit.position : character.transform.position;
        return new CharAction(character, this).Do(a=>
        {
            a.EnterTrigger +=() =>
            {
                a.SetBB("initialPos",character.transform.position);
            };
            a.TriggerEachFrame += () =>
            {
                // The start position is taken on enter. The character reaches the destination once
                // Timer passes length, and the action exits only when the animator is also idle.
                character.transform.position = Vector3.Lerp(a.GetBB<Vector3>("initialPos"), destination, a.Timer / length);
            };
            a.AutoExitAction = () => (character.AnimController.IsIdle && a.Timer > length);
            
        });
    }
    /// <summary>
    /// The action runs while coroutine returns true. Auto-exit and permission to exit both turn
    /// true once it returns false, and coroutine is called afresh each time either check is
    /// evaluated.
    /// </summary>
    public CharAction CoroutineAction(ControllerChar character, Func<bool> coroutine, ACTION actionID = ACTION.NONE)
    {
        return new CharAction(character, this, displaySkillbar: true, actionID: actionID).Do(a =>
        {
            a.AutoExitAction = () => !coroutine();
            a.ActionCanExit = () => !coroutine();
        });
    }

    public CharAction TriggerAction(ControllerChar character, float actionLength, UnityAction onActionCompleted, Sprite symbol = null, SKILL skill = SKILL.NONE,ACTION actionID = ACTION.NONE)
    {
        // The length is multiplied by the character's task speed, so a task speed of 2 doubles the
        // time the action takes.
        actionLength *= character.CharTaskSpeed;
        Debug.Log("actionLength" + actionLength);
        return new CharAction(character, this, displaySkillbar: true, skill: skill, actionID: actionID).Do(a =>
        {
            a.SetBB("timer", 0f);
            a.TriggerEachFrame += () =>
            {
                // Progress is a percentage. With a scaled actionLength of 10, each second of
                // character time adds 10 and 100 is reached in about 10 seconds. Above 99.9 the
                // value is pinned to exactly 100, so the exact equality in AutoExitAction matches.
                a.IncreamentBBFloat("timer", character.GetDeltaTime() * 100 / actionLength);
                if (a.GetBB<float>("timer") > 99.9f)
                {
                    a.SetBB<float>("timer", 100);
                    onActionCompleted();
                }
            };
            a.AutoExitAction = () => a.GetBB<float>("timer") == 100;
            a.Symbol = symbol;
            // The skill bar gauge shows the same 0–100 progress value.
            a.JaugeParameter = () => a.GetBB<float>("timer");
            a.EnterTrigger += () =>
            {
                Debug.Log("enter trigger action");
            };
        });
    }

    /// <summary>
    /// The three delegates disable the nav agent, optionally face the entrance and cross-fade to
    /// animationEnter. They re-enable the agent, and, once autoExitCondition or ExitActionAsap
    /// holds, they start animationExit. The exit cross-fade starts only from animationIdle outside
    /// a transition, so it is not restarted while it is already playing.
    /// </summary>
    public CharAction ActionAnimationEnterExit(ControllerChar character, string animationEnter, string animationExit, string animationIdle, Func<bool> autoExitCondition, Action OnStartExit = null , float crossFadeLength = 0.1f, ACTION actionID = ACTION.NONE, bool disableNavMesh = true, bool alignRotation = false)
    {
        return new CharAction(character,this, () =>
                {
                    if (disableNavMesh)
                    {
                        character.CharAgent.enabled = false;
                    }
                    // alignRotation turns the character the way the entrance faces.
                    if (alignRotation) character.transform.rotation = Entrance.rotation;
                    character.AnimController.CrossFadeOnAnimation(animationEnter, crossFadeLength);
                }, () =>
                {
                    if (disableNavMesh)
                    {
                        character.CharAgent.enabled = true;
                    }
                }
            , () =>
            {
                if (autoExitCondition() || character.ExitActionAsap.Value)
                {
                    if (!character.AnimController.InTransition && character.AnimController.CheckAnimatorState(animationIdle))
                    {
                        character.AnimController.CrossFadeOnAnimation(animationExit, crossFadeLength);
                        OnStartExit?.Invoke();
                    }
                }
            }, displaySkillbar: true, actionID : actionID).Do(a =>
        {
            // Leaving requires both an idle animator and a Timer above 3, so the exit animation
            // can finish before the action ends.
            a.ActionCanExit = () => character.AnimController.IsIdle && a.Timer > 3;
            a.AutoExitAction = () => character.AnimController.IsIdle && a.Timer > 3;
        });
        
    }
    
    /// <summary>
    /// Moves the entrance onto the nearest NavMesh point within 10 units. If no entrance child
    /// exists, the fallback is this transform, so the whole object moves.
    /// </summary>
    [Button]
    public void ClampEntranceToClosestNavMesh()
    {
        if (_entrance == null)
        {
            _entrance = transform.Find("__Entrance Position__") ?? transform;
        }

        if (NavMesh.SamplePosition(Entrance.transform.position, out var hit, 10f, NavMesh.AllAreas ))
        {
            _entrance.position = hit.position;
        }
    }
    [Button]
    public void RaycastRoom()
    {
        // Casts 3 units straight down on the room-search layer. Hits are visited in RaycastAll's
        // unsorted order, and the first hit with a RoomController on itself or a parent is taken.
        var raycastAll = Physics.RaycastAll(transform.position, Vector3.down, 3f,
            (int)Singleton<GlobalRef>.Access.RoomSearchingLayer);
        foreach (var raycastHit in raycastAll)
        {
            if (raycastHit.transform.GetComponent<RoomController>() != null)
            {
                RefRoom = raycastHit.transform.GetComponent<RoomController>();
                return;
            }
            if (raycastHit.transform.GetComponentInParent<RoomController>() != null)
            {
                RefRoom = raycastHit.transform.GetComponentInParent<RoomController>();
                return;
            }
        }
    }

    public virtual void ConstructEqVariableKeys()
    {
        
    }
}
