/*
 * Wraps one character action on an interactable as a set of delegates that a caller runs:
 * EnterTrigger once at start, TriggerEachFrame every frame, ExitTrigger at the end, with
 * AutoExitAction, ActionCanExit and CanEnterAction as checks. The constructor builds these from
 * the given callbacks plus built-in steps: the entry animation, reserving character and target
 * together, the timer, skill experience and random buff rolls. The fluent methods return the same
 * instance so more handlers can be chained. The Add... methods put move and align actions made by
 * the target ahead of this one in a list.
 */
using System; 
 using System.Collections.Generic; 
 using UnityEngine; 
 using UnityEngine.AI; 
 using UnityEngine.Events;
 using UnityEngine.UI;
  
namespace MimeRia.Character
{
	[Serializable]
	public class CharAction // L'action permet d'encapsuler toutes les actions possibles dans le jeu :
	{
		public ControllerChar Character;
		public ControllerInteractable ActionTarget;

		public Action EnterTrigger, ExitTrigger;
		public Action TriggerEachFrame;
		public Action  OnCancelled;
		public Func<bool> AutoExitAction, ActionCanExit;
		public Func<bool> CanEnterAction;
		
		/// <summary>
		/// Per-action values keyed by string; GetBB and IncreamentBBFloat index it directly, so a
		/// key must be set with SetBB before it is read, or a KeyNotFoundException is thrown.
		/// </summary>
		public Dictionary<string, object> BlackBox = new Dictionary<string, object>();

		public Vector3 Destination;
		
		public SKILL Skill;
		public bool ActionWithoutPose;
		
		public bool AutoReservation;

		public Sprite Symbol;

		public List<CharacterBuff.BuffProba> ProbaBuff = new List<CharacterBuff.BuffProba>();

		public Func<float> JaugeParameter;

		public string TargetPersistentID;
		public int ActionTargetIndex;
		
		/// <summary>
		/// Grows in TriggerEachFrame by Character.GetDeltaTime(); ExitWhenIdle compares it with its
		/// delay.
		/// </summary>
		public float Timer;

		public CharAction(ControllerChar character, ControllerInteractable actionTarget,
		                  UnityAction EnterTrigger       = null, UnityAction ExitTheTrigger = null,
		                  UnityAction TriggerAction      = null, Func<bool> autoExitAction = null,
		                  Func<bool> ActionCanExit = null, Func<bool> CanEnterAction = null, string animationName = "", bool AutoReservation = true, Sprite symbol = null, Func<float> JaugeParameter = null, bool canBeInjuried = true, SKILL skill = SKILL.NONE, ACTION actionID = ACTION.NONE,
		                  UnityAction EnterAction = null, ACTION action = ACTION.NONE, ACTION actionType = ACTION.NONE, bool interuptable = true, bool IsStoppable = true,
		                  bool displaySkillbar = false, bool effectSkill = true, bool animWhenEntering = true)
		{
			// action and actionType are other callers' names for actionID.
			if (actionID == ACTION.NONE) actionID = action != ACTION.NONE ? action : actionType;
			Character = character;
			ActionTarget = actionTarget;
			this.AutoReservation = AutoReservation;
			Skill = skill;
			Symbol = symbol;
			// The lambda reads this.AutoReservation when it runs, so WithoutResevation still
			// applies after construction. If the target is already reserved, the character is set
			// idle instead of reserving anything, but the caller's EnterTrigger and EnterAction
			// still run afterwards.
			this.EnterTrigger += () =>
			{
				if (animWhenEntering && animationName != "")
					Character.AnimController.CrossFadeOnAnimation(animationName, 0.15f);
				if (this.AutoReservation)
				{
					if (actionTarget.IsReserved.Value)
					{
						character.SetIdle(character);
					}
					else
					{
						Character.IsReserved.Value = true;
						ActionTarget.IsReserved.Value = true;
					}
				}

				EnterTrigger?.Invoke();
				EnterAction?.Invoke();
			};
			ExitTrigger += () =>
			{
				// Ends the action animation only when the character is not idle already, then
				// releases both reservations before the caller's exit callback.
				if (!Character.AnimController.IsIdle)
					Character.AnimController.TriggerActionEnd();
				if (this.AutoReservation)
				{
					Character.IsReserved.Value = false;
					ActionTarget.IsReserved.Value = false;
				}

				ExitTheTrigger?.Invoke();
			};
			TriggerEachFrame += () =>
			{
				Timer += Character.GetDeltaTime();
				TriggerAction?.Invoke();
				// Adds experience each frame to the competence entry whose Competence matches
				// Skill.
				if (effectSkill && Skill != SKILL.NONE)
					Character.CharacterStats.Competence
						.Find(c => c.Competence == Skill).AddExperience(Time.deltaTime);
			};
			AutoExitAction = autoExitAction ?? (() => false);
			// Unless told otherwise the action can be interrupted (exited on a new order).
			this.ActionCanExit = ActionCanExit ?? (() => interuptable && IsStoppable);
			// By default an action can start only while its target is unreserved.
			this.CanEnterAction = CanEnterAction ?? (() => ActionTarget.IsReserved.Value == false);
			// -1 means the action has no gauge value to show; displaySkillbar shows an empty one.
			this.JaugeParameter = JaugeParameter ?? (() => displaySkillbar ? 0f : -1f);

			
			//CHECK DES BUFFS DE PROBA
			
			if(canBeInjuried && actionID != ACTION.NONE && ActionTarget != null){
					
				var buffs = CharacterBuff.BuffProba.Compute(character, skill, ActionTarget.Kind.ToString(), actionID.ToString());
				ProbaBuff.AddRange( buffs );
				
				//CHECK IF ACTION HAS AUTO COST
				if (ActionTarget != null){
					// With a Kind of X and an actionID of Y the key reads
					// ACTION_X_Y_AUTOMATIC_MALUS; only a true value adds the per-frame rolls
					// below.
					string key = $"ACTION_{ActionTarget.Kind.ToString()}_{actionID.ToString()}_AUTOMATIC_MALUS";
					if (EquilibrageManager.KeyExist(key) && EquilibrageManager.Value<bool>(key)){
						
						TriggerEachFrame += () =>
						{
							foreach (var pb in ProbaBuff){
								
								// Spreads the per-minute percent over frames: with 30 per minute
								// and a 0.02 s delta the threshold is 30 × 0.02 / 60 = 0.01, a
								// 0.01% chance this frame, and each buff is rolled on its own.
								if (UnityEngine.Random.Range(0f, 100f) < pb.ProbaPercentPerMinute * Character.GetDeltaTime() / 60f){
									Character.AddNewBuff(pb.Buff, Character);
								}
							}
						};
					}
				}
			}
		}

		public void InstantDebuff(){
			ProbaBuff.ForEach(pb => {
				// One roll per buff with the per-minute value used as a plain percent, so 30 gives
				// a 30% chance.
				if (UnityEngine.Random.Range(0f, 100f) < pb.ProbaPercentPerMinute){
					Character.AddNewBuff(pb.Buff, Character);
				}
			});
		}

		public CharAction AddGostPoints(List<Vector3> list)
		{
			// Stores a copy, so later changes to the caller's list leave the stored points as they
			// were.
			SetBB("GhostPoints", new List<Vector3>(list));
			return this;
		}

		public T GetBB<T>(string key)
		{
			return (T) BlackBox[key];
		}

		public void SetBB<T>(string key, T value)
		{
			BlackBox[key] = value;
		}

		public void IncreamentBBFloat(string key, float delta)
		{
			// The stored value must be a boxed float; an int or a missing key makes this line
			// throw.
			BlackBox[key] = (float) BlackBox[key] + delta;
		}

		public CharAction Do(Action<CharAction> action)
		{
			action.Invoke(this);
			return this;
		}
		
		public CharAction EnterCrossFade(string state, float length = 0.15f)
		{
			// Added after the constructor's handler, so this crossfade runs after the built-in one
			// and the entry callbacks.
			EnterTrigger += () => Character.AnimatorRef.CrossFadeInFixedTime(state, length);
			return this;
		}

		public CharAction EachFrame(Action<CharAction> action)
		{
			TriggerEachFrame += () => action.Invoke(this);
			return this;
		}

		public CharAction AutoExit(Func<bool> condition)
		{
			// Replaces any earlier exit condition, including one set by ExitWhenIdle, and leaves
			// ActionCanExit as it was.
			AutoExitAction = () => condition.Invoke();
			return this;
		}

		public List<CharAction> ToList()
		{
			var list = new List<CharAction>();
			list.Add(this);
			return list;
		}
		public List<CharAction> AddMoveTo()
		{
			var list = new List<CharAction>();
			// The target's move action goes ahead of this action in the returned list.
			list.Add(ActionTarget.MoveToThisInteractable(Character));
			list.Add(this);
			return list;
		}
		public List<CharAction> AddMoveToAndAlignTo()
		{
			var list = new List<CharAction>();
			list.Add(ActionTarget.MoveToThisInteractable(Character));
			list.Add(ActionTarget.AlignToThisInteractable(Character));
			list.Add(this);
			return list;
		}
		public List<CharAction> AddMoveToAndAlignToWithoutPose()
		{
			var list = new List<CharAction>();
			list.Add(ActionTarget.MoveToThisInteractable(Character));
			list.Add(ActionTarget.AlignToThisInteractable(Character).WithoutAnimationLayerPose());
			list.Add(this);
			return list;
		}

		public CharAction ExitWhenIdle(float delta = 0.2f)
		{
			// With the default 0.2, an animation that is idle at the very start does not end the
			// action until Timer passes 0.2 s.
			AutoExitAction = () => Timer > delta && Character.AnimController.IsIdle;
			// The same condition also gates exiting on a new order, so the action can't be
			// interrupted before then.
			ActionCanExit  = AutoExitAction;
			return this;
		}
		
		public CharAction WithoutSelectionCircle()
		{
			EnterTrigger += () => Character.SelectionCircle.EnableCircle(false);
			ExitTrigger  += () => Character.SelectionCircle.EnableCircle(true);
			return this;
		}
		public CharAction WithoutCharAgent()
		{
			// The agent is off for the whole action and is turned back on by ExitTrigger.
			EnterTrigger += () => Character.CharAgent.enabled = false;
			ExitTrigger  += () => Character.CharAgent.enabled = true;
			return this;
		}

		public CharAction WithoutAnimationLayerPose()
		{
			ActionWithoutPose = true;
			return this;
		}

		public CharAction WithoutResevation()
		{
			AutoReservation = false;
			return this;
		}
	}
}
