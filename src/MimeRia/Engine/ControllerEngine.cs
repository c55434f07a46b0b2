/*
 * Defines installable engines: character condition checks, engine installation state and cost,
 * numeric properties with flat and percent bonuses, and a base class that manages a list of
 * upgrades. ControllerEngine inherits ControllerEngineUpgrade, whose Initialization links each
 * upgrade to its controller and sets progression defaults before the shared initialization runs.
 * On loaded games ControllerEngine then restores the upgrade visuals. Installation settings and
 * costs are read from the balancing table by keys built from the engine Kind.
 */
using DG.Tweening;
using MimeRia.Character;
using MimeRia.Room;
using MimeRia.Slot;
using EasyButtons;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Localization;
using MimeRia.Engine;
using System.Text;

namespace MimeRia.Engine
{
	public static class ConditionAction
	{
		public enum ConditionsChar { HasEvaSuit, HasNotEvaSuit }

		/// <summary>
		/// Conditions without a case here count as satisfied.
		/// </summary>
		public static bool ConditionVerified(ConditionsChar condition, ControllerChar character)
        {
			switch (condition)
            {
				case ConditionsChar.HasEvaSuit: return character.HasEvaSuite.Value;
				case ConditionsChar.HasNotEvaSuit: return !character.HasEvaSuite.Value;

			}
			return true;

		}
		/// <summary>
		/// Every condition must hold; an empty list passes.
		/// </summary>
		public static bool ListCondition(List<ConditionsChar> conditions, ControllerChar character)
        {
            foreach (ConditionsChar condition in conditions)
            {
				if (!ConditionVerified(condition, character)) return false;
			}
			return true;
        }
	}

	public class ControllerEngine : ControllerEngineUpgrade
	{
		#region PUBLIC VARIABLES
		#region Localization
		#endregion

		#region Animation Keys

		public CustomFloat Installation;
		/// <summary>
		/// Starts at 100, so an engine counts as functioning until Reparation is lowered.
		/// </summary>
		public CustomFloat Reparation = new CustomFloat(100f);

		#endregion

		public SlotKind SlotNature;
		public Sprite EngineRepresentationUI;
		public bool overrideGroundTrap = false;
		public bool refreshNavMesh = false;
		public bool IsDisabled = false;
		public bool ScaleWhenInstall = false;
		public Vector3 StartScale, EndScale;

		public Sprite EngineSymbol => IconeManager.IconeEngine(Kind);

		public string DisplayTimeDebug => UtilityClass.DisplayTimeDebug(InstallLength);
		public string DisplayTime => UtilityClass.DisplayTime(InstallLength);

		/// <summary>
		/// Exact comparison with 100, so only a fully completed installation counts.
		/// </summary>
		public bool EngineInstalled => Installation.Value == 100;
		public bool EngineFunctionning => Reparation.Value == 100;

		public string AllCosts => CostCompute();

		protected RoomSlot _refSlotRoom;

		/// <summary>
		/// Keys follow ACTION_&lt;Kind&gt;_INSTALLATION_..., so each Kind needs its own entries in
		/// the balancing table.
		/// </summary>
		public SKILL InstallSkill => EquilibrageManager.Value<SKILL>("ACTION_" + Kind.ToString() + "_INSTALLATION_SKILL");
		public float InstallSkillImpact => EquilibrageManager.Value<float>("ACTION_" + Kind.ToString() + "_INSTALLATION_SKILL_IMPACT");
		public int InstallLength => EquilibrageManager.Value<int>("ACTION_" + Kind.ToString() + "_INSTALLATION_LENGTH");
		public Dictionary<RESSOURCES, float> InstallCost => EquilibrageManager.GetCost("ACTION_" + Kind.ToString() + "_INSTALLATION");

		public List<INTERACTABLE> AvailableIfInstalled;
		#endregion

		#region PAY
		public void PayInstallation()
        {
			RessourceManager.Pay(InstallCost);
        }
		#endregion

		/// <summary>
		/// Builds one "- amount name" line per cost and trims the final newline. For example, costs
		/// {A: 5, B: 2} give "- 5 &lt;A name&gt;" and "- 2 &lt;B name&gt;" joined by a newline; no
		/// costs give an empty string.
		/// </summary>
		private string CostCompute()
		{
			StringBuilder costs = new StringBuilder();
			foreach (KeyValuePair<RESSOURCES, float> cost in InstallCost)
				costs.Append(string.Format("- {0} {1}\n", cost.Value, RessourceManager.Access.RessourceName(cost.Key)));
			return costs.Length > 0 ? costs.ToString().Substring(0, costs.ToString().Length - 1) : "";
		}

		#region OVERRIDES
		public override void Initialization(bool newGame, DataManager dataManager)
		{
			base.Initialization(newGame, dataManager);

			_refSlotRoom = GetComponentInParent<RoomSlot>();

			// Runs only on loaded games, after the base call has run
			// InitializeCustomVarInListClass on Upgrades. Each representation object is then shown
			// or hidden to match its upgrade's Installed state.
			if (!newGame)
			{
				Upgrades.Where(upg => upg.Representation != null).ForEach(upg =>
				{
					upg.Representation.SetActive(upg.Installed);
				});
			}
		}
		public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
		{
			return base.AvailableButton(character, actionTarget);
		}

		[Button]
		public virtual void AlignAndInstall(Quaternion rotation, Transform entrance,  RoomController roomEngine=null)
		{
			// Re-enables every collider and the NavMeshObstacle, then reports the installation to
			// GoalManager and syncs the upgrade visuals.
			foreach (Collider col in GetComponents<Collider>()) col.enabled = true;
			if (GetComponent<NavMeshObstacle>()) GetComponent<NavMeshObstacle>().enabled = true;

			InstallEngine();
			Upgrades.Where(upg => upg.Representation != null).ForEach(upg =>
			{
				upg.Representation.SetActive(upg.Installed);
			});
		}

		public virtual void InstallEngine()
		{
			GoalManager.Access.OnNewEngineInstalled(this);
		}



        #endregion
    }

    [System.Serializable]
    public class EngineProperty
    {
        public float InitialValue,PercentBonus,FlatBonus;
        public EngineProperty(float initialValue, float percentBonus, float flatBonus)
        {
            InitialValue = initialValue;
            PercentBonus = percentBonus;
            FlatBonus = flatBonus;
        }
        /// <summary>
        /// The flat bonus is added before the percentage: initial 10, flat 2 and percent 50 give
        /// (10 + 2) * 1.5 = 18.
        /// </summary>
        public float Value => (InitialValue + FlatBonus) * (1 + PercentBonus / 100);
    }

    [System.Serializable]
    public class EnginePropertyEq
    {
        public float PercentBonus,FlatBonus;
        /// <summary>
        /// The base value comes from the balancing table under the key given to the constructor;
        /// bonuses apply as in EngineProperty.
        /// </summary>
        public EquilibrageValueFloat InitialValue=new EquilibrageValueFloat("");
        public EnginePropertyEq(string key)
        {
            InitialValue.KEY = key;
        }
        public float Value => (InitialValue.Value + FlatBonus) * (1 + PercentBonus / 100);
    }

    public class ControllerEngineUpgrade : ControllerInteractable
	{
		#region PUBLIC VARIABLES
		public List<Upgrade> Upgrades;
		#endregion

		#region PRIVATE VARIABLES
		/// <summary>
		/// Progression -1 means not started and 100 means finished; any other value marks an
		/// upgrade as under construction.
		/// </summary>
		public bool IsUpgradeInConstruction => Upgrades.Any(u => u.Progression.Value != -1 && u.Progression.Value != 100);

		public Upgrade GetUpgradeInConstruction => Upgrades.Find(u => u.Progression.Value != -1 && u.Progression.Value != 100);

		public bool UpgradeAvailableToConstruct(Upgrade upgrade)
		{
			// Needs enough resources and every upgrade listed in UpgradeIndexRequirement
			// installed; the indexes point into Upgrades.
			return upgrade.EnoughRessources && !upgrade.UpgradeIndexRequirement.Any(i => !Upgrades[i].Installed);
		}
		#endregion

		#region OVERRIDES
		public override void Initialization(bool newGame, DataManager dataManager)
		{
			// Set before base.Initialization and InitializeCustomVarInListClass, so every upgrade
			// has its controller and a not-started default before any saved state is applied.
			Upgrades.ForEach(u => u.RefController = this);
			Upgrades.ForEach(u => u.Progression.InitialValue = -1);
			base.Initialization(newGame,dataManager);

			InitializeCustomVarInListClass(newGame, ref Upgrades);
		}

		public override void Save(DataManager dataManager)
		{
			base.Save(dataManager);
            SaveCustomVarInListClass(Upgrades);
        }
        #endregion

    }
}
