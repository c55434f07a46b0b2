/*
 * Runs a character's order queue. States is a list of states, each a list of CharActions played in
 * sequence, with States[0] the running state and ActionIndex the running action inside it.
 * AddState queues orders: it replaces what is queued, or appends when programming is forced or the
 * programming overlay is on. RemoveState and ForceExitAllActions drop orders. On each call,
 * RefreshActionState runs the current action's per-frame trigger, advances to the next action, or
 * pops to the next state through SwitchNextState, which queues an idle state before the last one
 * goes. Save and Initialization persist the queue as the first action of each state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELRONIA;
using MimeRia.Engine;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Localization;

namespace MimeRia.Character
{
    [Serializable]
    public class CharacterAction : CharacterJauge
    {
        /// <summary>
        /// ActionTargetIndex value that marks a state as a plain move to a point. Removal, saving
        /// and loading test for it to keep MoveToDestination in step and to rebuild the move
        /// through SetMoveTo.
        /// </summary>
        private const int MoveToTargetIndex = -265;

        [SerializeField] [Space(20)] [Header("--- ACTIONS ---")]
        private LocalizedString MoveToLOC;

        /// <summary>
        /// Position of the running action within States[0].Actions; it is reset to 0 on each state
        /// switch.
        /// </summary>
        public CustomInt ActionIndex;
        /// <summary>
        /// Set when the running state should end early. RefreshActionState acts on it only once the
        /// current action can exit and LockedInState is false, and the switch clears it.
        /// </summary>
        public CustomBool ExitActionAsap;
        /// <summary>
        /// Blocks only the early-exit path; the state still ends normally when its actions
        /// auto-exit.
        /// </summary>
        public bool LockedInState;

        /// <summary>
        /// Indexes States[0], so it throws when States is empty; callers check the count or queue
        /// idle first.
        /// </summary>
        public CharAction CurrentAction => States[0].Actions[ActionIndex.Value];
        public bool IsThereAState => States.Count != 0;

        public int NumberOfStates => States.Count();

        [Serializable]
        public class CharState
        {
            public List<CharAction> Actions = new List<CharAction>();

            public CharState(List<CharAction> actions)
            {
                Actions = actions;
            }
        }

        /// <summary>
        /// Inserts at index 0 directly, without the cancelling, tagging and path redraw that
        /// AddState does.
        /// </summary>
        public void AddStateInFirst(List<CharAction> state)
        {
            States.Insert(0, new CharState(state));
        }

        /// <summary>
        /// Queues an idle action that can exit as soon as another state is waiting; queued, it
        /// follows the orders already given instead of replacing them.
        /// </summary>
        public void SetIdle(ControllerChar character, bool queued = false)
        {
            // Idling reserves nobody, so a teammate's order (talk, share oxygen) can start on this character.
            // It always enters, even while a teammate's action still reserves this character (the talk's listener).
            var action = new CharAction(character, character, null, null, null, () => character.States.Count > 1, CanEnterAction: () => true, AutoReservation: false).Do(a =>
            {
                // Records the idle position as Destination, which Save stores for this state, and
                // turns the agent and collider back on.
                a.EnterTrigger += () =>
                {
                    a.Destination = transform.position;
                    character.CharAgent.enabled = true;
                    character.GetComponent<Collider>().enabled = true;
                };
                a.TriggerEachFrame += () =>
                {
                    // With the item held and no suit, the idle animation switches to the game once
                    // Timer passes 20.
                    if (a.Timer > 20 && Inventory.HaveItem(ITEM.IDDLE_GAME) && !character.HasEvaSuite.Value)
                    {
                        character.AnimController.GetAnimator().SetBool("IdleGame", true);
                    }
                };
                a.ExitTrigger += () =>
                {
                    character.AnimController.GetAnimator().SetBool("IdleGame", false);
                    // After a Timer above 60, mental health rises by Timer / 60 × the balancing
                    // coefficient; Timer 120 with a coefficient of 0.5 gives 1.
                    if (a.Timer > 60 && Inventory.HaveItem(ITEM.IDDLE_GAME) && !character.HasEvaSuite.Value)
                    {
                        var coeff = EquilibrageManager.Value<float>(BalancingKey.ITEM_IDDLE_GAME_POWER);
                        var recuperation = a.Timer / 60 * coeff;
                        character.AddJaugeValue(JAUGE.MENTAL_HEALTH, recuperation, false);
                        character.AddLogMentalHealth(recuperation, $"{character.name} s'amuse avec le rubixcube");
                    }
                    character.CharAgent.enabled = true;
                    character.GetComponent<Collider>().enabled = true;
                };
            });
            // Index -1 tags the state as having no target. Unless queued is true, AddState treats
            // idle as a new order and cancels the states waiting behind the running one.
            AddState(new List<CharAction>() { action }, -1, forceProgrammedAction: queued);
        }

        /// <summary>
        /// Unless forced or the programming overlay is on, a new order replaces the queue. The
        /// running state is flagged to exit, the states after it are cancelled and removed, and
        /// MoveToDestination is trimmed to its two newest entries. SetMoveTo builds its move before
        /// calling here, so the new move's destination is one of the two kept.
        /// </summary>
        public void AddState(List<CharAction> states, int index, int position = -1, bool forceProgrammedAction = false)
        {
            if (!forceProgrammedAction && !Singleton<InputManager>.Access.ProgramationOverlay.Value)
            {
                ExitActionAsap.Value = true;
                if (States.Count() > 1)
                {
                    States.GetRange(1, States.Count() - 1).ForEach(s => { s.Actions.ForEach(a => { a.OnCancelled?.Invoke(); }); });
                    States.RemoveRange(1, States.Count() - 1);
                }

                if (MoveToDestination.Count() > 2) MoveToDestination.RemoveRange(0, MoveToDestination.Count() - 2);
            }

            // Every action of the new state gets the same target index, which overwrites the
            // marker MoveToSomeWhere sets unless index is MoveToTargetIndex.
            states.ForEach(s => { s.ActionTargetIndex = index; });
            // A position of -1 appends; any other value inserts there, so 0 would put the state
            // ahead of the running one.
            if (position != -1)
                States.Insert(position, new CharState(states));
            else
                States.Add(new CharState(states));
            Singleton<DrawingPathManager>.Access.ReBuildPathData();
        }

        /// <summary>
        /// Cancels every queued state at once and flags the running one to exit at its next allowed
        /// point. The drawn paths are redrawn when SwitchNextState later pops the running state.
        /// </summary>
        public void ForceExitAllActions()
        {
            if (States.Count() > 1)
            {
                // Queued states are cancelled as in AddState, and a queued move takes its destination with it as in RemoveState.
                States.GetRange(1, States.Count() - 1).ForEach(s => { s.Actions.ForEach(a => { a.OnCancelled?.Invoke(); }); if (s.Actions[0].ActionTargetIndex == MoveToTargetIndex) MoveToDestination.Remove(s.Actions[0].Destination); });
                States.RemoveRange(1, States.Count() - 1);
            }
            ExitActionAsap.Value = true;
        }

        /// <summary>
        /// Index 0 is the running state, which is only flagged and left for RefreshActionState to
        /// end. Other indexes are removed at once without calling OnCancelled, and an index past
        /// the end throws.
        /// </summary>
        public void RemoveState(int number)
        {
            if (number == 0)
                ExitActionAsap.Value = true;
            else
            {
                // A queued move takes its destination with it, as SwitchNextState's pop does.
                if (States[number].Actions[0].ActionTargetIndex == MoveToTargetIndex)
                    MoveToDestination.Remove(States[number].Actions[0].Destination);
                States.RemoveAt(number);
            }
            Singleton<DrawingPathManager>.Access.ReBuildPathData();
        }

        /// <summary>
        /// Destinations of built moves, oldest first. SwitchNextState removes the front entry when
        /// a move state ends, and GetLastStatePosition reads the back.
        /// </summary>
        public List<Vector3> MoveToDestination = new List<Vector3>();
        /// <summary>
        /// States[0] is running and the rest wait in order.
        /// </summary>
        public List<CharState> States = new List<CharState>();

        /// <summary>
        /// Only the target ID, index and destination of each state's first action are saved.
        /// Loading rebuilds the actions from these.
        /// </summary>
        public override void Save(DataManager dataManager)
        {
            base.Save(dataManager);
            SaveProperty(ActionIndex.Value, "actionIndex");
            // The three lists are parallel by state index, and loading reads them back together
            // with one index i.
            SaveProperty(States.Select(s => s.Actions[0].TargetPersistentID).ToList(), "actionTargetID");
            SaveProperty(States.Select(s => s.Actions[0].ActionTargetIndex).ToList(), "stateTargetIndex");
            // Each destination is stored as a three-float list of x, y and z.
            SaveProperty(States.Select(s => new List<float> { s.Actions[0].Destination.x, s.Actions[0].Destination.y, s.Actions[0].Destination.z }).ToList(), "listMoveTo");
        }

        public override void Initialization(bool newGame, DataManager dataManager)
        {
            base.Initialization(newGame, dataManager);

            // A new game starts with a cleared exit flag and a single idle state.
            if (newGame)
            {
                ExitActionAsap.Value = false;
                SetIdle(this as ControllerChar);
                return;
            }

            ActionIndex.Value = LoadProperty<int>("actionIndex");
            // The rebuilt moves add their destinations to MoveToDestination again.
            List<Vector3> destinations = LoadProperty<List<List<float>>>("listMoveTo").Select(s => new Vector3(s[0], s[1], s[2])).ToList();

            // Deferred by one delay so the interactables can be found by ID. destinations[i] is
            // state i's own.
            void loading()
            {
                var targetIDList = LoadProperty<List<string>>("actionTargetID");
                var indexList = LoadProperty<List<int>>("stateTargetIndex");
                // A state that is not a move and whose target is not found is dropped. Moves are
                // rebuilt with forced programming, so each one appends instead of cancelling the
                // states already rebuilt.
                for (int i = 0; i < indexList.Count; i++)
                {
                    var actionTarget = Singleton<DataManager>.Access.FindInteractableByID(targetIDList[i]);

                    if (indexList[i] == MoveToTargetIndex)
                        SetMoveTo(this as ControllerChar, destinations[i], true, true);
                    else if (actionTarget != null)
                        actionTarget.SetStateByIndex(this as ControllerChar, indexList[i], false, loadingMode: true, -1, true, true).Invoke();
                }

                // When nothing was rebuilt, idle keeps States non-empty before CurrentAction is
                // read. The entry trigger is invoked here because AddState does not enter actions.
                if (States.Count() == 0) SetIdle(this as ControllerChar);
                CurrentAction.EnterTrigger?.Invoke();
            }
            this.InstructionWithDelay(1, () => loading());
        }

        /// <summary>
        /// Queues a walk to destination as its own move state. Unforced, it replaces the queued
        /// orders as AddState does.
        /// </summary>
        public void SetMoveTo(ControllerChar character, Vector3 destination, bool triggerVoiceLine = true, bool forceProgrammation = false)
        {
            var move = MoveToSomeWhere(character, destination, -1, true);
            AddState(new List<CharAction>() { move }, MoveToTargetIndex, -1, forceProgrammation);
        }

        public CharAction MoveToSomeWhere(ControllerChar character, Vector3 destination, float distanceStop = -1,
            bool overrideActionIndex = false, float sampleDistance = 2)
        {
            // Snaps the point to the nearest NavMesh position within sampleDistance (2 by
            // default); if none is found, the raw point is kept.
            if (NavMesh.SamplePosition(destination, out var hit, sampleDistance, NavMesh.AllAreas))
                destination = hit.position;
            
            MoveToDestination.Add(new Vector3(destination.x, destination.y, destination.z));

            return new CharAction(character,
                null,
                () => { character.AnimController.SetNewPath(destination); },
                () =>
                {
                    // On exit the walk is stopped, except when this state has a single action and
                    // the next state is a move; then the agent carries straight into the next
                    // path.
                    if (States.Count == 1 || States[0].Actions.Count > 1 || States[1].Actions[0].ActionTargetIndex !=
                        MoveToTargetIndex)
                        character.AnimController.MoveStop();
                },
                () =>
                {
                    // Every 30th frame the path is checked for a closed door, and the walk pauses
                    // while one is found; MoveUpdate runs every frame.
                    if (Time.frameCount % 30 == 0)
                        character.AnimController.PauseInWalking = ControllerSAS.ClosedDoorOnPath(
                            character.AnimController.Agent.path,
                            character);
                    character.AnimController.MoveUpdate();
                },
                () =>
                {
                    // With distanceStop set, only that distance matters; for example, 1.5 ends the
                    // move within 1.5 units of the point.
                    if (distanceStop != -1) 
                        return Vector3.Distance(character.transform.position, destination) < distanceStop;

                    // When another move follows, the action ends once within 3 units of the point
                    // without waiting to be idle, so the next path starts from motion.
                    if (States.Count > 1 && States[1].Actions[0].ActionTargetIndex == MoveToTargetIndex)
                        return character.AnimController.CharReachDestination(transform, destination, 3);

                    // Otherwise the character must be within 3 units and idle.
                    return character.AnimController.CharReachDestination(transform, destination, 3) && character.AnimController.IsIdle;
                },
                null,
                () => { return character.AnimController.CheckPathValid(destination); },
                "",
                false,
                IconeManager.Icone(ICON.ACTION_DEPLACEMENT),
                null,
                true,
                SKILL.NONE,
                ACTION.MOVING)
            {
                // Set after construction; AddState later overwrites ActionTargetIndex with its own
                // index.
                Destination = destination,
                ActionTargetIndex = MoveToTargetIndex

            };
        }

        /// <summary>
        /// Follows a moving point. The function is read once to build the move, then on each frame,
        /// and the move repaths when the value differs. Unity's Vector3 comparison is approximate,
        /// so tiny changes do not repath.
        /// </summary>
        public CharAction MoveToSomeWhere(ControllerChar character, Func<Vector3> destination, float distanceStop = -1,
            bool overrideActionIndex = false)
        {
            return MoveToSomeWhere(character, destination(), distanceStop, overrideActionIndex).Do(a =>
            {
                a.TriggerEachFrame += () =>
                {
                    if (a.Destination != destination())
                    {
                        a.Destination = destination();
                        character.AnimController.SetNewPath(a.Destination);
                    }
                };
            });
        }

        /// <summary>
        /// Turns the character about the vertical axis to face actionTarget over length, counted in
        /// GetDeltaTime steps. The target position is taken on entry.
        /// </summary>
        public CharAction RotateToSomebody(ControllerChar character, ControllerInteractable actionTarget, float length = .5f)
        {
            return new CharAction(character, actionTarget).Do(a =>
            {
                // The elapsed time lives in the action's blackboard, so each action instance
                // counts on its own.
                a.SetBB("time", 0f);
                a.EnterTrigger += () =>
                {
                    a.SetBB("initialRot", character.transform.rotation);
                    // Only the yaw of the look direction is kept, so a difference in height does
                    // not tilt the character.
                    a.SetBB("finalRot", Quaternion.Euler(0, Quaternion.LookRotation((actionTarget.transform.position - character.transform.position).normalized).eulerAngles.y, 0));
                };
                a.TriggerEachFrame += () =>
                {
                    // Time advances only while the animator is idle, so the turn waits out a
                    // running animation. With length 0.5 and 0.1 added per idle frame, it ends
                    // after 5 idle frames.
                    if (!character.AnimController.IsIdle) return;
                    a.BlackBox["time"] = a.GetBB<float>("time") + character.GetDeltaTime();
                    character.transform.rotation = Quaternion.Slerp(a.GetBB<Quaternion>("initialRot"), a.GetBB<Quaternion>("finalRot"), a.GetBB<float>("time") / length);
                };
                // Ends when the full length has passed and the character is idle.
                a.AutoExitAction += () => a.GetBB<float>("time") >= length && character.AnimController.IsIdle;
            });
        }

        /// <summary>
        /// The same turn toward a fixed point, with the character as its own target.
        /// </summary>
        public CharAction RotateTowardSomething(ControllerChar character, Vector3 actionLocation, float length = .5f)
        {
            return new CharAction(character, character).Do(a =>
            {
                a.SetBB("time", 0f);
                a.EnterTrigger += () =>
                {
                    a.SetBB("initialRot", character.transform.rotation);
                    a.SetBB("finalRot", Quaternion.Euler(0, Quaternion.LookRotation((actionLocation - character.transform.position).normalized).eulerAngles.y, 0));
                };
                a.TriggerEachFrame += () =>
                {
                    if (!character.AnimController.IsIdle) return;
                    a.BlackBox["time"] = a.GetBB<float>("time") + character.GetDeltaTime();
                    character.transform.rotation = Quaternion.Slerp(a.GetBB<Quaternion>("initialRot"), a.GetBB<Quaternion>("finalRot"), a.GetBB<float>("time") / length);
                };
                a.AutoExitAction += () => a.GetBB<float>("time") >= length && character.AnimController.IsIdle;
            });
        }

        /// <summary>
        /// Picks one of three outcomes for the running action on each call; an empty queue does
        /// nothing.
        /// </summary>
        protected void RefreshActionState(ControllerChar character)
        {
            if (States.Count() == 0) return;

            // An early exit cancels every action of the running state, then pops it.
            if (ExitActionAsap.Value && CurrentAction.ActionCanExit() && !LockedInState)
            {
                States[0].Actions.ForEach(a => { a.OnCancelled?.Invoke(); });
                SwitchNextState(character);
            }
            else if (CurrentAction.AutoExitAction() && CurrentAction.ActionCanExit())
            {
                // If the next action cannot be entered, the rest of the state is skipped. A target
                // reserved by the current action itself is released on its exit, so it counts as free.
                if (ActionIndex.Get() + 1 < States[0].Actions.Count && (States[0].Actions[ActionIndex.Value + 1].ActionTarget == CurrentAction.ActionTarget && CurrentAction.AutoReservation || States[0].Actions[ActionIndex.Value + 1].CanEnterAction()))
                {
                    SwitchNextAction();
                }
                else
                {
                    SwitchNextState(character);
                }
            }
            else
            {
                // Otherwise the action keeps running.
                CurrentAction.TriggerEachFrame?.Invoke();
            }
        }

        /// <summary>
        /// Ends the running state and enters the next. Idle is queued first when this is the last
        /// state, so States[0] exists after the removal.
        /// </summary>
        private void SwitchNextState(ControllerChar character)
        {
            if (States.Count == 1) SetIdle(character);

            // The exit trigger runs before the removal so it can still read this state, and a move
            // also drops the oldest destination.
            CurrentAction.ExitTrigger?.Invoke();
            if (CurrentAction.ActionTargetIndex == MoveToTargetIndex)
                MoveToDestination.RemoveAt(0);
            States.RemoveAt(0);
            ActionIndex.Set(0);

            // Skipped states get no exit, enter or cancel call, and ActionIndex stays 0.
            while (!CurrentAction.CanEnterAction()) // Skip action with CanEnterAction = false
            {
                // As above, idle is queued before the last state goes, so a state is always left.
                if (States.Count == 1) SetIdle(character);
                States.RemoveAt(0);
            }
            CurrentAction.EnterTrigger?.Invoke();
            // The flag is cleared after the switch so an earlier request does not also end the new
            // state.
            ExitActionAsap.Value = false;
            Singleton<DrawingPathManager>.Access.ReBuildPathData();
        }

        /// <summary>
        /// Callers check that a next action exists; the exit of one action runs before the entry of
        /// the next.
        /// </summary>
        private void SwitchNextAction()
        {
            CurrentAction.ExitTrigger?.Invoke();
            ActionIndex.Value++;
            CurrentAction.EnterTrigger?.Invoke();
        }

        /// <summary>
        /// Destination of the newest built move; Last throws when the list is empty.
        /// </summary>
        private Vector3 GetLastStatePosition()
        {
            return MoveToDestination.Last();
        }
    }
}
