/*
 * Models a damageable wall whose Life runs from 0 to 10; its state, breach visuals, oxygen drain,
 * repair time and repair cost all derive from that value and balancing tables. RemoveLife turns a
 * seismic magnitude into damage reduced by nearby seismic suppressors, then RefreshWall3D shows
 * the matching breach object and danger icon. Repair is one button whose action raises Life frame
 * by frame while paying resources, ending at exactly 10.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using MimeRia.Character;
using MimeRia.Seism;
using MimeRia.Engine;

using EasyButtons;

namespace MimeRia.Room
{
	public class WallController : ControllerInteractable
	{
		public enum WALLSTATE
		{
			INTACT,
			WHOLE,
			BREACH,
			COLLAPSED
		}

		[InspectorLabel("Wall")] public CustomFloat Life;
		[InspectorLabel("Wall")] public GameObject BreachSmall, BreachMedium, BreachHuge;

		private UI_IconeWorld _instanciedIcon;
		public string loc_prerequisite_rsc;

		public bool IsIntact => WallState == WALLSTATE.INTACT;
		public List<float> Power => EquilibrageManager.Values<float>(BalancingKey.INT_WALL_POWER);

		public List<int> Treshold => EquilibrageManager.Values<int>(BalancingKey.INT_WALL_TRESHOLD);

		/// <summary>
		/// Index of the first threshold Life meets, cast to the state: with thresholds [10, 7, 4,
		/// 0], Life 5 first meets 4 at index 2, BREACH. Enum order must match the table.
		/// </summary>
		public WALLSTATE WallState => (WALLSTATE)Treshold.IndexOf(Treshold.Find(t => Life.Value >= t));
		/// <summary>
		/// Length and Cost scale with missing life: at Life 6 both are 4 times their base.
		/// </summary>
		public float Length => EquilibrageManager.Value<int>(BalancingKey.ACTION_WALL_REPARATION_LENGTH) * (10 - Life.Value);
		public Dictionary<RESSOURCES, float> Cost => RessourceManager.MultiplyCost(EquilibrageManager.GetCost("ACTION_WALL_REPARATION"), 10 - Life.Value);
		public SKILL Skill => EquilibrageManager.Value<SKILL>(BalancingKey.ACTION_WALL_REPARATION_SKILL);
		public int SkillImpact => EquilibrageManager.Value<int>(BalancingKey.ACTION_WALL_REPARATION_SKILL_IMPACT);

		void Update()
		{
			// While not full, drains room oxygen by the state's Power entry per second, with 0 and
			// 100 passed as bounds.
			if (Life.Value != 10f)
				RefRoom.Oxygen.AddWithBorn(-Power[(int)WallState] * Time.deltaTime, 0, 100);
		}

		public override void Initialization(bool newGame, DataManager dataManager)
		{
			base.Initialization(newGame, dataManager);
			SetEntrance();

			if (newGame)
				Life.Value = 10f;

			RefreshWall3D();
		}

		[Button]
		public void RemoveLife(float magnitude)
		{
			(int minPow, int maxPow) = Singleton<WallManager>.Access.Power;

			// The int Random.Range excludes its upper bound, hence +1. Magnitude 7, minPow 3,
			// maxPow 4 gives 2 to 3 damage before protection.
			int minDamage = Mathf.FloorToInt((magnitude - minPow) / 2),
					maxDamage = (int)magnitude - maxPow,
					randomDamage = Random.Range(minDamage, maxDamage + 1);

			List<ControllerProtector> protectors = new();

			// Resup les seismic suppressor
			switch (RefRoom.Kind)
			{
				case BlocKind.Hub:
					protectors.AddRange(RefRoom.AllInstalledEngine.Where(e => e.Kind == INTERACTABLE.SEISMIC_SUPPRESSOR).Select(e => (ControllerProtector)e).ToList());
					break;
				case BlocKind.Corridor:
					break;
				default:
					protectors.AddRange(RefRoom.Jonctions.Find(j => j.ConnectedRoom().Kind == BlocKind.Corridor).ConnectedRoom().AllInstalledEngine.Where(e => e.Kind == INTERACTABLE.SEISMIC_SUPPRESSOR).Select(e => (ControllerProtector)e).ToList());
					break;
			}

			randomDamage -= Mathf.CeilToInt(protectors.Sum(protector => protector.Protection()));

			if (randomDamage < 1)
				return;

			// A breach is announced only when a full wall takes its first damage.
			if (Life.Value == 10f && randomDamage > 0)
			{
				Singleton<WallManager>.Access.OnNewBreach(true);
			}

			Life.Value = Mathf.Max(0f, Life.Value - randomDamage);
			RefreshWall3D();
			Singleton<WallManager>.Access.RefreshNotification();
		}

		public void RefreshWall3D()
		{
			WALLSTATE wallstate = WallState;
			BreachSmall.SetActive(wallstate == WALLSTATE.WHOLE);
			BreachMedium.SetActive(wallstate == WALLSTATE.BREACH);
			BreachHuge.SetActive(wallstate == WALLSTATE.COLLAPSED);

			RefreshIcone(wallstate != WALLSTATE.INTACT);
		}

		#region ACTION

		public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
		{
			List<ActionButton> buttons = new();
			// Index 0 ties this button to the repair action built by PossibleActionByIndex.
			buttons.Add(new ActionButton(LocalizationManager.Translate("Action", "REPARER"), character, actionTarget, () => RessourceManager.RessourceSuperiorZero(Cost), null, SetStateByIndex(character, 0, true), Skill).Do(button =>
			{
				button.SpecificInfobullConstructor = () =>
				{
					if (!RessourceManager.RessourceSuperiorZero(Cost))
					{
						// The resource name is stored on this object just before the object is
						// handed to Translate.
						loc_prerequisite_rsc = Singleton<RessourceManager>.Access.RessourceName(Cost.First().Key);
						Singleton<InfoBulleV2>.Access.DrawOnlyPrerequisite(new List<string> { LocalizationManager.Translate("PREREQUISITE", "GENERIC_RESSOURCE_1", this) });
					}
				};
			}));
			return buttons;
		}

		public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
		{
			if (index == 0)
			{
				return new CharAction(character, this, null, null, null, () => !RessourceManager.RessourceSuperiorZero(Cost) || Life.Value == 10f, null, null, "repair breach enter", true, IconeManager.Icone(ICON.ACTION_REPARERFAILLE), null, !character.Inventory.HaveItem(ITEM.WELDING_HELMET), Skill, ACTION.REPARATION).Do(a =>
				{
					a.EnterTrigger += () => { };
				}).Do(a =>
				{
					a.TriggerEachFrame += () =>
					{
						// No progress or payment until the character reaches the repair idle
						// animation.
						if (!character.AnimController.CheckAnimatorState("repair breach idle"))
							return;

						// Uses values fixed at start: repairing from 4 adds 6 life over
						// actionLength and pays 6 times the base cost, a deltaTime/actionLength
						// share per frame.
						RessourceManager.PayEachFrame(RessourceManager.MultiplyCost(EquilibrageManager.GetCost("ACTION_WALL_REPARATION"), a.GetBB<float>("lifeToRepair")), Time.deltaTime / a.GetBB<float>("actionLength"));
						Life.Value += Time.deltaTime * a.GetBB<float>("lifeToRepair") / a.GetBB<float>("actionLength");

						// Snapping to 10 keeps float steps from leaving the wall just short of
						// full, which would keep Update draining oxygen.
						if (Life.Value > 9.99)
						{
							Life.Value = 10f;
							Singleton<WallManager>.Access.RefreshAll();
						}

						RefreshWall3D();
					};
				}).Do(a =>
				{
					a.SetBB("lifeToRepair", 10f - Life.Value);
					a.SetBB("actionLength", character.CharTaskSpeed * character.ModifiedActionLength(Length, Skill, SkillImpact));
					// Percent of this repair done: starting at 4, Life 7 gives 100 × 3 / 6 = 50.
					a.JaugeParameter = () => 100f * (Life.Value - (10f - a.GetBB<float>("lifeToRepair"))) / a.GetBB<float>("lifeToRepair");
				}).AddMoveToAndAlignTo();
			}
			else
			{
				return new List<CharAction> { };
			}
		}
		#endregion
		public void RefreshIcone(bool value)
		{
			// Icones des breches
			if (value && _instanciedIcon == null)
			{
				// Created once; placed 4 units up when the wall's local height is below 1.2, else
				// 3; clicking opens this wall's action menu.
				_instanciedIcon = Singleton<UIWorldManager>.Access.NewIconDanger(transform, IconeManager.Icone(ICON.ICONEVENT_FAILLE),
					new Vector3(0f, transform.localPosition.y < 1.2f ? 4f : 3f, 0f),
					null, null, null, null, () => Singleton<UiManager>.Access.OpenActionMenu(this), true);
			}

			if (!value && _instanciedIcon != null)
			{
				Destroy(_instanciedIcon.gameObject);
			}
		}

		private void SetEntrance()
		{
			// Snaps the entrance to the nearest NavMesh point within 2 units on any area, faces it
			// below the wall by BreachHeight, keeping yaw only; otherwise it stays put.
			if (UnityEngine.AI.NavMesh.SamplePosition(Entrance.position, out var hit, 2f, -1))
			{
				Entrance.position = hit.position;

				Entrance.LookAt(transform.position - new Vector3(0f, Singleton<WallManager>.Access.BreachHeight, 0f));
				Entrance.localEulerAngles = new Vector3(0f, Entrance.localEulerAngles.y, 0f);
			}
		}
	}
}
