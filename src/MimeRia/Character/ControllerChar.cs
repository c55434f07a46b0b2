/*
 * Drives one crew character: it sets up the character from a new or saved game, runs its per-frame
 * update while it is alive, refreshes its buffs on a repeating timer, and handles its death and
 * saved agent state. AvailableButton builds the action buttons offered when this character is
 * clicked, either by itself or by another character. Each button has an enable condition, a
 * tooltip and a builder for its prerequisite list, and most of them call SetStateByIndex with a
 * numeric index. PossibleActionByIndex turns that index into the chain of CharActions that makes
 * up the action. The loc_* fields are set just before each Translate call that passes this.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EasyButtons;
using MELRONIA;
using MimeRia.Camera;
using MimeRia.Room;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Localization;
using UnityEngine.Localization.SmartFormat;
using Random = UnityEngine.Random;

namespace MimeRia.Character
{
	// --- CHARACTER ---
	[Serializable]
	public class ControllerChar : CharacterSkills
	{
		/// <summary>
		/// Signature for the parameterless events raised on mouse enter, mouse exit and death.
		/// </summary>
		public delegate void VoidEvent();

		[Space(20)]
		[HeaderAttribute("--- CHARACTER ---")]
		public CustomBool HasEvaSuite;

		public CustomBool InsideStation;
		public CustomBool OnRoof;
		/// <summary>
		/// Gates Update and the button list, and decides on load whether the character is killed
		/// again or restored.
		/// </summary>
		public CustomBool CharacterIsAlive;
		/// <summary>
		/// Suit oxygen. CurrentOxygen reads it, AddEvaOxygen raises it, and the share-oxygen action
		/// (index 5) evens it out between two characters.
		/// </summary>
		public CustomFloat EvaOxygen;
		public bool CharacterIsUsingtheIdleGame;
		/// <summary>
		/// Balancing value read by the discussion action (index 8), which gives each side Value/60
		/// mental health per second. For example, a value of 6 gives 0.1 per second.
		/// </summary>
		private EquilibrageValueFloat TalkMoralGain = new EquilibrageValueFloat("ACTION_CHARACTER_TALK_POWER");

		public GameObject beaconPrefab;
		public LocalizedString beaconTooltip;
		public LocalizedString DropBeacon;
		public LocalizedString placeZipLine;
		public CharacterViewer RefCharView;
		public AnimCharController AnimController;

		/// <summary>
		/// Raised from OnMouseEnter only when at least one handler is attached.
		/// </summary>
		public VoidEvent MouseEnterEvent;
		public VoidEvent MouseExitEvent;
		/// <summary>
		/// Raised by KillCharacter only for a live death, not when a dead character is restored at
		/// load.
		/// </summary>
		public VoidEvent characterDie;
		public ConfigCharacter ConfigChar;
		public SelectionCIrcleController SelectionCircle;
		public LayerMask DoorRaycast;
		public NavMeshAgent CharAgent;

		/// <summary>
		/// Arguments are message, tooltip and length, in the order AddTalk passes them.
		/// </summary>
		public Action<string, string, float> NewTalk;
		public ListenerCharHeadUI HeadUI;
		/// <summary>
		/// These loc_* fields are written just before a LocalizationManager.Translate call that
		/// receives this, so each prerequisite line is built from the values set right before it.
		/// </summary>
		public string loc_prerequisite_rsc;
		public string loc_jauge_name;
		public string loc_jauge_max;
		public string loc_character_name;
		public string loc_equipement;
		public string loc_Buffname;
		private float jaugeValue;

		/// <summary>
		/// Calls GetComponent on every access. The jump action (index 18) reads this property
		/// several times.
		/// </summary>
		public JumpCharController JumpController
		{
			get { return GetComponent<JumpCharController>(); }
		}

		public ClimbCharController ClimbController
		{
			get { return GetComponent<ClimbCharController>(); }
		}

		/// <summary>
		/// True when the character's current room is the global terrain reference.
		/// </summary>
		public bool CharOnTerrain
		{
			get { return RefRoom == Singleton<GlobalRef>.Access.TerrainRef; }
		}

		public string CharacterFullName
		{
			get { return $"{RefCharDesign.Stats.FirstName} {RefCharDesign.Stats.Name}"; }
		}

		/// <summary>
		/// The EasyButtons attribute exposes this method as an inspector button. With no NewTalk
		/// handler attached, the call does nothing.
		/// </summary>
		[Button]
		public void AddTalk(string message, string tooltip = "", float length = 10f)
		{
			NewTalk?.Invoke(message, tooltip, length);
		}

		/// <summary>
		/// Inventory count of radio beacons, formatted with no decimals.
		/// </summary>
		public string BeaconAmount
		{
			get { return Inventory.NumberItem(ITEM.RADIO_BEACON).ToString("F0"); }
		}

		public string ZipLineAmount
		{
			get { return Inventory.NumberItem(ITEM.ZIPLINE).ToString("F0"); }
		}

		/// <summary>
		/// Time this character lived through since the last frame.
		/// </summary>
		public float GetDeltaTime() => Time.deltaTime;

		/// <summary>
		/// Picks which oxygen value counts. Without a suit, the room's oxygen always counts. With a
		/// suit outside, the suit counts. With a suit inside, room oxygen counts only above 5. For
		/// example, a room at 3 returns EvaOxygen, and a room at 40 returns 40.
		/// </summary>
		public float CurrentOxygen()
		{
			if (!HasEvaSuite.Value) return RefRoom.Oxygen.Value;
			if (!InsideStation.Value) return EvaOxygen.Value;
			if (RefRoom.Oxygen.Value > 5f) return RefRoom.Oxygen.Value;
			return EvaOxygen.Value;
		}

		/// <summary>
		/// The jauge event fires before the value changes, so its listeners still see the old
		/// EvaOxygen.
		/// </summary>
		public void AddEvaOxygen(float value)
		{
			OnJaugeModification?.Invoke(JAUGE.OXYGEN, value);
			EvaOxygen.Value += value;
		}

		public Sprite GetCharacterSpritePortrait()
		{
			return RefCharDesign.CharacterSpritePortrait;
		}

		public Sprite GetCharacterSpriteEva()
		{
			return RefCharDesign.CharSpriteWithEva;
		}

		public Sprite GetCharacterSpriteUI()
		{
			return RefCharDesign.CharacterSpriteUI;
		}

		public Sprite GetCharacterSpriteUIEquipmentEVA()
		{
			return RefCharDesign.EVASpriteEquipment;
		}

		public Sprite GetCharacterSpriteUIEquipmentIVA()
		{
			return RefCharDesign.IVASpriteEquipment;
		}

		public VL_SPEAKER GetCharacterVoiceEnum()
		{
			return RefCharDesign.CharVoiceEnum;
		}

		public GameObject GetCharacterEvaPrefab()
		{
			return RefCharDesign.EvaPrefab;
		}

		public GameObject GetCharacterEvaPrefabRagdoll()
		{
			return RefCharDesign.EvaPrefabRagdoll;
		}

		public GameObject GetCharacterGraphicPrefab()
		{
			return RefCharDesign.GraphicPrefab;
		}

		public GameObject GetCharacterGraphicPrefabRagdoll()
		{
			return RefCharDesign.GraphicPrefabRagdoll;
		}

		/// <summary>
		/// Rank text comes from the role in CharacterStats, not from the design data.
		/// </summary>
		public string GetCharacterRank()
		{
			return CharacterStats.GetRoleString();
		}

		public string CharName
		{
			get { return RefCharDesign.Stats.FirstName; }
		}

		/// <summary>
		/// Inside the station the value is a fixed constant. Outside, HeatManager samples it at the
		/// character's current position.
		/// </summary>
		public float HeatValue
		{
			get
			{
				if (InsideStation.Value) return 0.1145f;
				return Singleton<HeatManager>.Access.GetHeat(transform.position);
			}
		}

		private UI_IconeWorld headIcon;

		/// <summary>
		/// Runs the base setup first, then starts buff refreshing, then subscribes skill
		/// notifications, and last restores life and agent state.
		/// </summary>
		public override void Initialization(bool newGame, DataManager dataManager)
		{
			base.Initialization(newGame, dataManager);
			// Starts RefreshBuffs after 1 s and repeats it every 0.05 s. That interval matches the
			// 0.05 that RefreshBuffs passes to each buff's OnRefresh.
			InvokeRepeating(nameof(RefreshBuffs), 1f, .05f);

			// Each call adds one level-up handler per competence. The handler shows a 10-unit
			// notification, and clicking it opens the skill panel on its Stats tab.
			CharacterStats.Competence.ForEach(c =>
			{
				c.OnLevelUp += () =>
				{
					Singleton<NotificationManager>.Access.NewNotification(10f, IconeManager.IconeSkill(c.Competence), null,
						() => { Singleton<PannelManager>.Access.OpenSkillPannel(this, CrewQuarterPanel.Panel.Stats); }, "",
						CharacterFullName + Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "NOTIFICATION_SKILL") +
						GetSkillTranslatedName(c.Competence), 2);
				};
			});

			// A new game marks the character alive and resolves its room straight away.
			if (newGame)
			{
				CharacterIsAlive.Value = true;
				RaycastRoom();
			}
			else
			{
				if (!CharacterIsAlive.Value)
				{
					// A character saved as dead goes through KillCharacter in loading mode. That
					// skips the death event and action cleanup, but it still registers the death
					// and enables the ragdoll.
					KillCharacter(true);
				}
				else
				{
					// Animators are loaded first. The NavMeshAgent is re-enabled later from the
					// "agentEnable" value written by Save, and then the room is raycast again.
					this.InstructionWithDelay(1, () => LoadAnimators());
					this.InstructionWithDelay(5, () =>
					{
						Debug.Log("enable agent with loading");
						CharAgent.enabled = this.LoadProperty<bool>("agentEnable");
						RaycastRoom();
					});
				}
			}
		}

		private int jaugeBuffIndex = 1;

		/// <summary>
		/// Bundles a buff name, a value, an in/out flag and the world icon that shows it.
		/// </summary>
		public class BuffJauge
		{
			public BuffJauge(BUFFNAME buff, float value, bool isIn, UI_IconeWorld iconWorld)
			{
				Buff = buff;
				Value = value;
				IsIn = isIn;
				IconWorld = iconWorld;
			}

			public BUFFNAME Buff;
			public float Value;
			public bool IsIn;
			public UI_IconeWorld IconWorld;
		}

		/// <summary>
		/// Refreshes the equipment visuals through the first CharEquipmentManager found in the
		/// children.
		/// </summary>
		[Button]
		public void RefreshInventoryVisual()
		{
			GetComponentInChildren<CharEquipmentManager>().RefreshEquipment(this);
		}

		/// <summary>
		/// Labels and sprites for the character's own actions: sleep on floor, eat standing, wake a
		/// teammate and share oxygen.
		/// </summary>
		[Serializable]
		public class ConfigCharacter
		{
			public LocalizedString Action_AwakeTeamMate;
			public LocalizedString Action_EatStanding;
			public LocalizedString Action_SleepOnFloor;
			public Sprite SleepOnFloor;
			public Sprite EatStanding;
			public Sprite AwakeTeamMate;
			public Sprite ShareOxygen;
		}

		/// <summary>
		/// Stores whether the agent is active and enabled under "agentEnable". Initialization reads
		/// the same key back on load.
		/// </summary>
		public override void Save(DataManager dataManager)
		{
			base.Save(dataManager);
			this.SaveProperty<bool>(CharAgent.isActiveAndEnabled, "agentEnable");
		}

		/// <summary>
		/// Dead characters, and characters with no states yet, skip the whole update, including
		/// base.Update and the per-frame item triggers.
		/// </summary>
		protected override void Update()
		{
			if (!CharacterIsAlive.Value)
				return;
			if (States.Count == 0) return;

			base.Update();
			RefreshActionState(this);
			Inventory.TriggerItemEachFrame();
		}

		/// <summary>
		/// Iterates a copy of CharBuff because an OnRefresh callback can add or remove buffs while
		/// the loop runs.
		/// </summary>
		private void RefreshBuffs()
		{
			if (CharBuff.Count > 0)
			{
				foreach (CharacterBuff.Buff b in CharBuff.ToList())
				{
					b.OnRefresh?.Invoke(b, .05f);
				}
			}

			// On every refresh, each BUFFNAME value is offered to CheckBuffToAdd, and the buffs it
			// accepts are added.
			foreach (BUFFNAME bf in (BUFFNAME[])Enum.GetValues(typeof(BUFFNAME)))
			{
				if (CheckBuffToAdd(bf, this))
				{
					AddNewBuff(bf, this);
				}
			}
		}

		[Button]
		public void KillCharacter(bool gameIsLoading = false)
		{
			CancelInvoke(); // annule tous les is refraichisseur
			// Only a live death raises characterDie, runs the current action's exit trigger and
			// releases that action's target reservation.
			if (!gameIsLoading)
			{
				characterDie?.Invoke();
				CurrentAction.ExitTrigger?.Invoke();
				if (CurrentAction.ActionTarget != null) CurrentAction.ActionTarget.IsReserved.Value = false;
			}

			// These steps run in both modes: mark dead, let CharacterManager handle the kill, then
			// switch to the ragdoll.
			CharacterIsAlive.Value = false;
			Singleton<CharacterManager>.Access.KillCharacter(this);
			GetComponent<CharacterViewer>().ActiveRagdollOnKill();
		}

		/// <summary>
		/// Reads a seven-float array saved under PersistanceID + "_transform". Entries 0–2 are the
		/// position and 3–6 are the quaternion x, y, z, w.
		/// </summary>
		[Button]
		public void DebbogageQuaternion()
		{
			float[] tab = (float[])Singleton<DataManager>.Access.GenericDictionnary[PersistanceID + "_transform"];
			transform.position = new Vector3(tab[0], tab[1], tab[2]);
			transform.rotation = new Quaternion(tab[3], tab[4], tab[5], tab[6]);
		}

		private void OnMouseEnter()
		{
			if (MouseEnterEvent != null) MouseEnterEvent();
		}

		private void OnMouseExit()
		{
			if (MouseExitEvent != null) MouseExitEvent();
		}

		/// <summary>
		/// actionTarget is cast to ControllerChar and dereferenced at once, so the target is
		/// expected to be a character. character is the one acting, and this is the one clicked.
		/// </summary>
		public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
		{
			List<ActionButton> Buttons = new List<ActionButton>();
			ControllerChar targetChar = actionTarget as ControllerChar;
			// Computed once when the list is built. The condition lambdas capture this local, so
			// they keep that value until the list is rebuilt.
			bool hasBuffIncapacitant = targetChar.CharHasBuff(BUFFNAME.MADNESS) || targetChar.CharHasBuff(BUFFNAME.SUFFOCATING) ||
			                           character.CharHasBuff(BUFFNAME.MADNESS) || character.CharHasBuff(BUFFNAME.SUFFOCATING);
			// Adds one NOT_BUFF line for madness and one for suffocation when either character has
			// that buff. loc_Buffname is set before each Translate call.
			List<string> InfobullPrequisite()
			{
				List<string> listPrequisite = new List<string>();
				if (targetChar.CharHasBuff(BUFFNAME.MADNESS) || character.CharHasBuff(BUFFNAME.MADNESS))
				{
					loc_Buffname = TranslateB(BUFFNAME.MADNESS);
					listPrequisite.Add(LocalizationManager.Translate("PREREQUISITE", "NOT_BUFF", this));
				}

				if (targetChar.CharHasBuff(BUFFNAME.SUFFOCATING) || character.CharHasBuff(BUFFNAME.SUFFOCATING))
				{
					loc_Buffname = TranslateB(BUFFNAME.SUFFOCATING);
					listPrequisite.Add(LocalizationManager.Translate("PREREQUISITE", "NOT_BUFF", this));
				}

				return listPrequisite;
			}

			//ExchangeAction
			if (character != actionTarget && !(actionTarget as ControllerChar).CharacterIsAlive.Value)
				Buttons.Add(new ActionButton(LocalizationManager.Translate("Action", "EXCHANGE"), character, this,
					() => !hasBuffIncapacitant, null, SetStateByIndex(character, 13, true),
					symbol: IconeManager.Icone(ICON.ACTION_EXCHANGE)));

			// If either side is dead, only the exchange button, if any, is returned.
			if (!character.CharacterIsAlive.Value || !(actionTarget as ControllerChar).CharacterIsAlive.Value)
				return Buttons;

			// CharBaseAction
			if (character == actionTarget)
			{
				// Enabled only while tiredness is below the sleep-on-ground limit. The tooltip
				// adds the PALIER line once tiredness reaches that limit.
				Buttons.Add(new ActionButton(ConfigChar.Action_SleepOnFloor.Translate(), this, actionTarget,
						() => character.JaugeValue(JAUGE.TIREDNESS) < EquilibrageManager.Value<float>(BalancingKey.ACTION_CHARACTER_SLEEP_ON_GROUND_LIMIT) &&
						      !hasBuffIncapacitant, () => LocalizationManager.Translate("Action", "CHAR_SLEEP_ON_FLOOR_TOOLTIPS"),
						SetStateByIndex(character, 15, true), symbol: IconeManager.Icone(ICON.ICON_ACTION_SLEEP))
					.Do(button => button.SpecificInfobullConstructor = () =>
					{
						List<string> listPrequisite = InfobullPrequisite();
						if (character.JaugeValue(JAUGE.TIREDNESS) >= EquilibrageManager.Value<float>(BalancingKey.ACTION_CHARACTER_SLEEP_ON_GROUND_LIMIT))
						{
							loc_jauge_name = character.JaugeName(JAUGE.TIREDNESS);
							loc_jauge_max = EquilibrageManager.Value<float>(BalancingKey.ACTION_CHARACTER_SLEEP_ON_GROUND_LIMIT).ToString("F0");
							listPrequisite.Add(LocalizationManager.Translate("PREREQUISITE", "PALIER", this));
						}

						// When no prerequisite fails, nothing is drawn and the normal tooltip
						// stays.
						if (listPrequisite.Count() > 0)
						{
							Singleton<InfoBulleV2>.Access.DrawOnlyPrerequisite(listPrequisite);
						}
					}));


				// Requires at least one ration, hunger below the snack limit and no suit on.
				Buttons.Add(new ActionButton(ConfigChar.Action_EatStanding.Translate(), this, actionTarget,
						() => Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.RATION) > 0 &&
						      character.GetJauge(JAUGE.HUNGER).Jauge.Value < EquilibrageManager.Value<float>(BalancingKey.ACTION_CHARACTER_EAT_SNAKE_LIMIT) &&
						      !character.HasEvaSuite.Value && !hasBuffIncapacitant,
						() => LocalizationManager.Translate("Action", "CHAR_EAT_STANDING_TOOLTIPS"),
						SetStateByIndex(character, 2, true), symbol: IconeManager.Icone(ICON.ICON_ACTION_EAT))
					.Do(button => button.SpecificInfobullConstructor = () =>
					{
						List<string> listPrequisite = InfobullPrequisite();
						if (Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.RATION) == 0)
						{
							loc_prerequisite_rsc = Singleton<RessourceManager>.Access.RessourceName(RESSOURCES.RATION);
							listPrequisite.Add(LocalizationManager.Translate("PREREQUISITE", "GENERIC_RESSOURCE_1", this));
						}

						if (character.GetJauge(JAUGE.HUNGER).Jauge.Value >= EquilibrageManager.Value<float>(BalancingKey.ACTION_CHARACTER_EAT_SNAKE_LIMIT))
						{
							loc_jauge_name = character.JaugeName(JAUGE.HUNGER);
							loc_jauge_max = EquilibrageManager.Value<float>(BalancingKey.ACTION_CHARACTER_EAT_SNAKE_LIMIT).ToString("F0");
							listPrequisite.Add(LocalizationManager.Translate("PREREQUISITE", "PALIER", this));
						}

						if (character.HasEvaSuite.Value)
						{
							loc_character_name = this.CharName;
							listPrequisite.Add(LocalizationManager.Translate("PREREQUISITE", "NOT_EVA", this));
						}

						if (listPrequisite.Count() > 0)
						{
							Singleton<InfoBulleV2>.Access.DrawOnlyPrerequisite(listPrequisite);
						}
					}));

				// Requires being outside, wearing a suit and carrying a radio beacon. The action
				// itself is index 1.
				Buttons.Add(new ActionButton(LocalizationManager.SmartTranslate("Action", "DROP_BEACON", this),
						this, actionTarget,
						() => !InsideStation.Value &&
						      HasEvaSuite.Value &&
						      Inventory.HaveItem(ITEM.RADIO_BEACON) && !hasBuffIncapacitant,
						() => Singleton<LocalizationManager>.Access.GetLocalizedText("Action", "BEACON_TOOLTIP"),
						SetStateByIndex(character, 1, true), symbol: IconeManager.Icone(ICON.ICON_ACTION_INSTALL))
					.Do(button => button.SpecificInfobullConstructor = () =>
					{
						List<string> listPrequisite = InfobullPrequisite();
						if (InsideStation.Value)
						{
							loc_character_name = this.CharName;
							listPrequisite.Add(LocalizationManager.Translate("PREREQUISITE", "EXTERIOR_STATION", this));
						}

						if (!HasEvaSuite.Value)
						{
							loc_character_name = this.CharName;
							listPrequisite.Add(LocalizationManager.Translate("PREREQUISITE", "EVA", this));
						}

						if (!Inventory.HaveItem(ITEM.RADIO_BEACON))
						{
							loc_equipement = ItemManager.ItemName(ITEM.RADIO_BEACON);
							listPrequisite.Add(LocalizationManager.Translate("PREREQUISITE", "HAVE_ITEM", this));
						}

						if (listPrequisite.Count() > 0)
						{
							Singleton<InfoBulleV2>.Access.DrawOnlyPrerequisite(listPrequisite);
						}
					}));

				// Placing does not go through a state index. It spawns a zipline one unit ahead
				// and turns off click raycasting. Index 17 later installs the most recently
				// spawned zipline.
				Buttons.Add(new ActionButton(LocalizationManager.SmartTranslate("Action", "ZIPLINE_PLACE", this),
						this, actionTarget,
						() => !InsideStation.Value && HasEvaSuite.Value &&
						      Inventory.HaveItem(ITEM.ZIPLINE) && !hasBuffIncapacitant,
						() => LocalizationManager.Translate("Action", "ZIPLINE_PLACE_TOOLTIP"), () =>
						{
							Singleton<TyrolienneManager>.Access.NewZipline(transform.position + transform.forward);
							Singleton<ClickRaycastManager>.Access.Disable = true;
						}, symbol: IconeManager.Icone(ICON.ICON_ACTION_INSTALL))
					.Do(button => button.SpecificInfobullConstructor = () =>
					{
						List<string> listPrequisite = InfobullPrequisite();
						if (InsideStation.Value)
						{
							loc_character_name = this.CharName;
							listPrequisite.Add(LocalizationManager.Translate("PREREQUISITE", "EXTERIOR_STATION", this));
						}

						if (!HasEvaSuite.Value)
						{
							loc_character_name = this.CharName;
							listPrequisite.Add(LocalizationManager.Translate("PREREQUISITE", "EVA", this));
						}

						if (!Inventory.HaveItem(ITEM.ZIPLINE))
						{
							loc_equipement = ItemManager.ItemName(ITEM.ZIPLINE);
							listPrequisite.Add(LocalizationManager.Translate("PREREQUISITE", "HAVE_ITEM", this));
						}

						if (listPrequisite.Count() > 0)
						{
							Singleton<InfoBulleV2>.Access.DrawOnlyPrerequisite(listPrequisite);
						}
					}));

				// Offered only outside. Propulsion boots allow jumping with a fracture, but the
				// tooltip still lists the fracture whenever it is present.
				if (!InsideStation.Value)
					Buttons.Add(new ActionButton(LocalizationManager.Translate("Action", "JUMP"), this, actionTarget,
							() => (!CharHasBuff(BUFFNAME.FRACTURE) || Inventory.HaveItem(ITEM.PROPULSION_BOOTS)) && !hasBuffIncapacitant,
							() => LocalizationManager.Translate("Action", "JUMP_TOOLTIP"), () => { JumpController.Init(); },
							SKILL.ATHLETICISM, symbol: IconeManager.Icone(ICON.ICON_ACTION_ATHLETICS))
						.Do(button => button.SpecificInfobullConstructor = () =>
						{
							List<string> listPrequisite = InfobullPrequisite();
							if (CharHasBuff(BUFFNAME.FRACTURE))
							{
								loc_Buffname = TranslateB(BUFFNAME.FRACTURE);
								listPrequisite.Add(LocalizationManager.Translate("PREREQUISITE", "NOT_BUFF", this));
							}

							if (listPrequisite.Count() > 0)
							{
								Singleton<InfoBulleV2>.Access.DrawOnlyPrerequisite(listPrequisite);
							}
						}));

				// Climbing is blocked by a fracture, with no boots exception.
				if (!InsideStation.Value)
					Buttons.Add(new ActionButton(LocalizationManager.Translate("Action", "CLIMB"), this, actionTarget,
							() => !CharHasBuff(BUFFNAME.FRACTURE)
							      && !hasBuffIncapacitant, () => LocalizationManager.Translate("Action", "CLIMB_TOOLTIP"),
							() => GetComponent<ClimbCharControllerV2>().Initialize(), SKILL.ATHLETICISM,
							symbol: IconeManager.Icone(ICON.ICON_ACTION_ATHLETICS))
						.Do(button => button.SpecificInfobullConstructor = () =>
						{
							List<string> listPrequisite = InfobullPrequisite();
							if (CharHasBuff(BUFFNAME.FRACTURE))
							{
								loc_Buffname = TranslateB(BUFFNAME.FRACTURE);
								listPrequisite.Add(LocalizationManager.Translate("PREREQUISITE", "NOT_BUFF", this));
							}

							if (listPrequisite.Count() > 0)
							{
								Singleton<InfoBulleV2>.Access.DrawOnlyPrerequisite(listPrequisite);
							}
						}));

				// Offered only without a suit and with at least one painkiller. It runs index 11,
				// which buffs character and takes the item from this.
				if (!HasEvaSuite.Value && Inventory.NumberItem(ITEM.PAINKILLER) > 0)
					Buttons.Add(new ActionButton(LocalizationManager.Translate("Action", "PAINKILLER_INJECTION"), character, this,
							() => !hasBuffIncapacitant,
							symbol: IconeManager.Icone(ICON.ICON_ACTION_HEAL), SetActionState: SetStateByIndex(character, 11, true))
						.Do(button => button.SpecificInfobullConstructor = () =>
						{
							List<string> listPrequisite = InfobullPrequisite();

							if (listPrequisite.Count() > 0)
							{
								Singleton<InfoBulleV2>.Access.DrawOnlyPrerequisite(listPrequisite);
							}
						}));

				if (!HasEvaSuite.Value && Inventory.NumberItem(ITEM.BOOST_ACTION_SPEED) > 0)
					Buttons.Add(new ActionButton(LocalizationManager.Translate("Action", "BOOST_ACTION_INJECTION"), character, this,
							() => !hasBuffIncapacitant,
							symbol: IconeManager.Icone(ICON.ICON_ACTION_HEAL), SetActionState: SetStateByIndex(character, 12, true))
						.Do(button => button.SpecificInfobullConstructor = () =>
						{
							List<string> listPrequisite = InfobullPrequisite();

							if (listPrequisite.Count() > 0)
							{
								Singleton<InfoBulleV2>.Access.DrawOnlyPrerequisite(listPrequisite);
							}
						}));

				//Bouton medikit
				if (Inventory.NumberItem(ITEM.MEDIKIT) > 0 && character.MedKitUsable())
					Buttons.Add(new ActionButton(" utiliser le medikit", character, this, () => !hasBuffIncapacitant,
							symbol: IconeManager.Icone(ICON.ICON_ACTION_HEAL), SetActionState: SetStateByIndex(character, 16, true))
						.Do(button => button.SpecificInfobullConstructor = () =>
						{
							List<string> listPrequisite = InfobullPrequisite();

							if (listPrequisite.Count() > 0)
							{
								Singleton<InfoBulleV2>.Access.DrawOnlyPrerequisite(listPrequisite);
							}
						}));
			}
			else
			{
				// A target in madness can only be appeased, and only once its animator is in the
				// depressed idle state. No other buttons follow.
				if ((actionTarget as ControllerChar).CharHasBuff(BUFFNAME.MADNESS))
				{
					if ((actionTarget as ControllerChar).AnimController.CheckAnimatorState("anim_dispressed_idle"))
						Buttons.Add(new ActionButton(LocalizationManager.Translate("Action", "APPEASE"), character, this, symbol: IconeManager.Icone(ICON.ICON_ACTION_SOCIAL),
							SetActionState: SetStateByIndex(character, 7, true)));
					return Buttons;
				}

				// Waking is offered only when the target carries EXHAUSTED. It runs index 3.
				if ((actionTarget as ControllerChar).CharHasBuff(BUFFNAME.EXHAUSTED))
					Buttons.Add(new ActionButton(ConfigChar.Action_AwakeTeamMate.Translate(), character, this,
						symbol: IconeManager.Icone(ICON.ICON_ACTION_SOCIAL), SetActionState: SetStateByIndex(character, 3, true)));

				// Oxygen sharing needs both characters in suits. It runs index 5.
				if (HasEvaSuite.Value && (actionTarget as ControllerChar).HasEvaSuite.Value)
					Buttons.Add(new ActionButton(LocalizationManager.Translate("Action", "SHARE_OXYGEN"), character, this,
						symbol: IconeManager.Icone(ICON.ICON_ACTION_OXYGEN), SetActionState: SetStateByIndex(character, 5, true)));

				Buttons.Add(new ActionButton(LocalizationManager.Translate("Action", "DISCUSS"), character, this,
						() => !character.CharHasBuff(BUFFNAME.MADNESS) && !(actionTarget as ControllerChar).CharHasBuff(BUFFNAME.MADNESS) &&
						      !hasBuffIncapacitant,
						symbol: IconeManager.Icone(ICON.ICON_ACTION_SOCIAL), SetActionState: SetStateByIndex(character, 8, true))
					.Do(button => button.SpecificInfobullConstructor = () =>
					{
						List<string> listPrequisite = InfobullPrequisite();
						if (listPrequisite.Count() > 0)
						{
							Singleton<InfoBulleV2>.Access.DrawOnlyPrerequisite(listPrequisite);
						}
					}));

				Buttons.Add(new ActionButton(LocalizationManager.Translate("Action", "EXCHANGE"), character, this, () => !hasBuffIncapacitant,
						symbol: IconeManager.Icone(ICON.ACTION_EXCHANGE), SetActionState: SetStateByIndex(character, 13, true))
					.Do(button => button.SpecificInfobullConstructor = () =>
					{
						List<string> listPrequisite = InfobullPrequisite();
						if (listPrequisite.Count() > 0)
						{
							Singleton<InfoBulleV2>.Access.DrawOnlyPrerequisite(listPrequisite);
						}
					}));

				// Here the medikit comes from the acting character's inventory, and the check uses
				// the target's MedKitUsable.
				if ((actionTarget as ControllerChar).MedKitUsable() && character.Inventory.NumberItem(ITEM.MEDIKIT) > 0)
					Buttons.Add(new ActionButton("utiliser medkit ", character, this, symbol: null,
						SetActionState: SetStateByIndex(character, 14, true)));
			}

			return Buttons;
		}

		/// <summary>
		/// Timestamps, in seconds elapsed, of each eat-standing start. Index 2 reads them to detect
		/// overeating.
		/// </summary>
		public List<float> EatTiming = new List<float>();

		/// <summary>
		/// The base class gets the first chance, and its list is built twice when it is non-empty.
		/// Indices with no case return null.
		/// </summary>
		public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
		{
			if (base.PossibleActionByIndex(character, index).Count > 0) return base.PossibleActionByIndex(character, index);
			switch (index)
			{
				// Self medikit: when the action exits, every buff that has a BUFF_<name>_MEDIKIT
				// balancing key gets its _STABILIZED version.
				case 16:
					return new CharAction(this, character, animationName: "anim_piqure_bras", symbol: IconeManager.Icone(ICON.ICON_ACTION_HEAL),
						IsStoppable: true)
						.Do(a => a.ExitTrigger += () =>
						{
							// The loop reads this character's CharBuff (a copy, which the stabilized
							// buffs change), but the stabilized buffs go to the acting character.
							foreach (CharacterBuff.Buff b in CharBuff.ToList())
							{
								if (EquilibrageManager.KeyExist($"BUFF_{b.Name.ToString()}_MEDIKIT"))
								{
									// Enum.Parse throws when BUFFNAME has no member with that
									// name, so each buff with a MEDIKIT key needs a matching
									// _STABILIZED member.
									character.AddNewBuff((BUFFNAME)Enum.Parse(typeof(BUFFNAME), $"{b.Name.ToString()}_STABILIZED"), this);
								}
							}

							Inventory.AddItem(ITEM.MEDIKIT, -1);
						})
						.Do(button =>
						{
							// Ends once more than 2 timer units have passed and the animator is
							// back to idle.
							button.AutoExitAction = () =>
							{
								return button.Timer > 2 && AnimController.IsIdle;
							};
						})
						.ToList();
				// Medikit on a teammate: walk to the target, face it, then kneel. The action may
				// exit at 98% of the kneel animation.
				case 14:
					List<CharAction> ActionEatMedikit = new List<CharAction>();
					ActionEatMedikit.Add(MoveToSomeWhere(character, transform.position));
					ActionEatMedikit.Add(RotateToSomebody(character, this));
					ActionEatMedikit.Add(
						new CharAction(character, character, animationName: "anim_soigner_medipack_genou",
							symbol: IconeManager.Icone(ICON.ICON_ACTION_HEAL),
							ActionCanExit: () => character.AnimController.GetCurrentAnimatorState().normalizedTime >= .98f,
							CanEnterAction: () => true)
						.Do(button =>
						{
							button.ExitTrigger += () =>
							{
								// The buffs treated come from this character's list and their
								// stabilized versions go to it too (on a copy of the list, which
								// they change); the medikit is taken from the acting character's
								// inventory.
								foreach (CharacterBuff.Buff b in CharBuff.ToList())
								{
									if (EquilibrageManager.KeyExist($"BUFF_{b.Name.ToString()}_MEDIKIT"))
									{
										AddNewBuff((BUFFNAME)Enum.Parse(typeof(BUFFNAME), $"{b.Name.ToString()}_STABILIZED"), this);
									}
								}

								character.Inventory.AddItem(ITEM.MEDIKIT, -1);
							};
						})
					);

					return ActionEatMedikit;
				// Sleep on floor: both balancing values are read once, when the action is built.
				case 15:
					float SleepOnFloorLength = EquilibrageManager.Value<float>("ACTION_CHARACTER_SLEEP_ON_GROUND_LENGTH");
					float capageSleepFloot = EquilibrageManager.Value<float>("ACTION_CHARACTER_SLEEP_ON_GROUND_LIMIT");

					return new CharAction(this, this, EnterAction: () =>
						{
							Singleton<Dialogues>.Access.PlayCharacter(this, CHAR_KEYS.SLEEP_ON_THE_GROUND);
							Singleton<IAController>.Access.UnlockWithoutTrigger(IAController.TUTO.EAT);
						}, TriggerAction: () =>
						{
							// Nothing is gained until the animator has reached the laying-sleeping
							// loop, so the entry animation gives no rest.
							if (!character.AnimController.CheckAnimatorState("Laying sleeping"))
							{
								return;
							}

							// The first term fills 100 points over the configured length. For
							// example, a length of 50 gives 2 points per second. The second term
							// adds the value GetDecreaseJaugePerSec returns, scaled per frame.
							AddJaugeValue(JAUGE.TIREDNESS, (Time.deltaTime * 100 / SleepOnFloorLength) + (Time.deltaTime * GetDecreaseJaugePerSec(JAUGE.TIREDNESS)));
						}, autoExitAction: () => GetJaugeValue(JAUGE.TIREDNESS).Value > capageSleepFloot || IsJaugeFull(JAUGE.TIREDNESS),
						animationName: "sleep in floor start",
						symbol: IconeManager.Icone(ICON.ICON_ACTION_SLEEP), JaugeParameter: () => GetJaugeValue(JAUGE.TIREDNESS).Value,
						actionType: ACTION.SLEEP_ON_GROUND)
					.Do(button => button.EnterTrigger += () => { character.GetJauge(JAUGE.TIREDNESS).JaugePreview = () => new CharacterJauge.CharJauge.SJaugePreview(capageSleepFloot); })
					.Do(button => button.ExitTrigger += () =>
					{
						character.GetJauge(JAUGE.TIREDNESS).JaugePreview = () => new CharacterJauge.CharJauge.SJaugePreview(0, CharacterJauge.CharJauge.JaugePreviewType.Transform);
					})
					.ToList();
				// After a 3-unit trigger, a beacon is placed one unit ahead and one beacon is
				// taken from this inventory.
				case 1:
					return TriggerAction(this, 3f, () =>
					{
						Singleton<BeaconManager>.Access.NewBeacon(transform.position + transform.forward);
						Inventory.AddItem(ITEM.RADIO_BEACON, -1);
					}, symbol: IconeManager.Icone(ICON.ICON_ACTION_INSTALL)).ToList();
				// Walks within 2 units of the other post of the last spawned zipline. Cancelling
				// the install removes that zipline again.
				case 17:
					List<CharAction> actionsInstallZipline = new List<CharAction>();
					actionsInstallZipline.Add(MoveToSomeWhere(character,
						Singleton<TyrolienneManager>.Access._instanciedZipLine.Last().otherPost.transform.position, 2f));
					actionsInstallZipline.Add(TriggerAction(this, EquilibrageManager.Value<float>(BalancingKey.ACTION_CHARACTER_INSTALL_ZIPLINE_LENGTH), () =>
					{
						Singleton<TyrolienneManager>.Access._instanciedZipLine.Last().InstallZipLine();
						Inventory.AddItem(ITEM.ZIPLINE, -1);
					}, symbol: IconeManager.Icone(ICON.ICON_ACTION_INSTALL))
						.Do(a => { a.OnCancelled += () => { Singleton<TyrolienneManager>.Access._instanciedZipLine.Last().RemoveZipLine(); }; })
						.Do(a => a.Skill = SKILL.ATHLETICISM));

					return actionsInstallZipline;
				// Faces the last parabola point, with the parabola stored as ghost points. Then
				// the jump coroutine runs, but only with hunger above 20 and no fracture.
				case 18:
					List<CharAction> listJump = new List<CharAction>();
					listJump.Add(RotateTowardSomething(character,
							new Vector3(JumpController.ParabolaPoints.Last().x, JumpController.ParabolaPoints.Last().y,
								JumpController.ParabolaPoints.Last().z)).Do(a =>
						{
							a.Destination = new Vector3(JumpController.ParabolaPoints.Last().x, JumpController.ParabolaPoints.Last().y,
								JumpController.ParabolaPoints.Last().z);
						})
						.AddGostPoints(JumpController.ParabolaPoints));
					listJump.Add(character.CoroutineAction(character, coroutine: () => JumpController._JumpON,
							actionID: ACTION.NONE)
						.Do(a => a.CanEnterAction += () => GetJaugeValue(JAUGE.HUNGER).Get() > 20 && !CharHasBuff(BUFFNAME.FRACTURE))
						.Do(a => a.EnterTrigger += () =>
						{
							// The ghost points are read from the first action of this character's
							// first state.
							StartCoroutine(JumpController.Sauter(character, this.States[0].Actions[0].GetBB<List<Vector3>>("GhostPoints")));
						})
						.Do(a => a.EnterTrigger += () =>
						{
							// Each jump costs fixed balancing amounts of hunger, oxygen and
							// tiredness, added once on enter.
							AddJaugeValue(JAUGE.HUNGER, EquilibrageManager.Value<float>(BalancingKey.TRIGGER_JUMP_HUNGER));
							AddJaugeValue(JAUGE.OXYGEN, EquilibrageManager.Value<float>(BalancingKey.TRIGGER_JUMP_OXYGEN));
							AddJaugeValue(JAUGE.TIREDNESS, EquilibrageManager.Value<float>(BalancingKey.TRIGGER_JUMP_TIREDNESS));
						})
						.Do(a => { a.Skill = SKILL.ATHLETICISM; })
						.Do(a => a.Symbol = IconeManager.Icone(ICON.ICON_ACTION_ATHLETICS))
					);

					return listJump;
				// Climb: walk to the first path point, face the climb direction, then run the
				// climbing action along all path points.
				case 19:
					ClimbCharControllerV2 ClimbComp = GetComponent<ClimbCharControllerV2>();
					List<CharAction> listClimb = new List<CharAction>();
					listClimb.Add(character.MoveToSomeWhere(character, ClimbComp.Path[0].Item1));
					// When going up, the character faces Path[1]. Otherwise it faces a point
					// mirrored away from Path[1]. For example, Path[0]=(0,0,0) and Path[1]=(0,2,1)
					// give (0,-4,-2).
					listClimb.Add(character.RotateTowardSomething(character, ClimbComp.Monte.Value ? ClimbComp.Path[1].Item1 : ClimbComp.Path[0].Item1 - 2 * (ClimbComp.Path[1].Item1 - ClimbComp.Path[0].Item1)));
					listClimb.Add(ClimbComp.ClimbingAction()
						.Do(a =>
						{
							a.CanEnterAction += () => !CharHasBuff(BUFFNAME.FRACTURE);
						})
						.Do(a => a.Symbol = IconeManager.Icone(ICON.ICON_ACTION_ATHLETICS))
						.Do(a => a.EnterTrigger += () =>
						{
							// During the climb, the tiredness jauge gets a "climb_malus"
							// auto-decrease bonus, which is removed on exit.
							character.GetJauge(JAUGE.TIREDNESS).AutoDecreaseBonus["climb_malus"] = EquilibrageManager.Value<float>(BalancingKey.ACTION_CHARACTER_CLIMB_EFFECT);
						})
						.Do(a => a.ExitTrigger += () =>
						{
							character.GetJauge(JAUGE.TIREDNESS).AutoDecreaseBonus.Remove("climb_malus");
						})
						.Do(a => a.SetBB<List<Vector3>>("passagePoints", ClimbComp.Path.Select(p => p.Item1).ToList()))
						.WithoutSelectionCircle());

					return listClimb;
				// Eat standing: all four balancing values are read once, when the action is built.
				case 2:
					float lengthSnack = EquilibrageManager.Value<float>(BalancingKey.ACTION_CHARACTER_EAT_SNAKE_LENGTH);
					float bonusSnack = EquilibrageManager.Value<float>(BalancingKey.ACTION_CHARACTER_EAT_SNAKE_POWER);
					float capageSnack = EquilibrageManager.Value<float>(BalancingKey.ACTION_CHARACTER_EAT_SNAKE_LIMIT);
					float limit3LunchTimer = EquilibrageManager.Value<float>(BalancingKey.ACTION_CHARACTER_VOMIT_LIMIT);
					Dictionary<RESSOURCES, float> eatStandingCost = new Dictionary<RESSOURCES, float>
					{ { EquilibrageManager.Value<RESSOURCES>(BalancingKey.ACTION_CHARACTER_EAT_SNAKE_COST_RESSOURCE_1), EquilibrageManager.Value<float>(BalancingKey.ACTION_CHARACTER_EAT_SNAKE_COSTS) } };

					void SnackTrigger()
					{
						if (!character.AnimController.CheckAnimatorState("Eat idle"))
						{
							return;
						}

						// Hunger gains bonus/length per second, and cost/length of the ration cost
						// is paid per second. Over the full length, the gain equals the bonus and
						// the full cost is paid. For example, bonus 30 and length 10 give 3 per
						// second.
						AddJaugeValue(JAUGE.HUNGER, Time.deltaTime * bonusSnack / lengthSnack);
						RessourceManager.PayEachFrame(eatStandingCost, Time.deltaTime / lengthSnack);
					}

					return new CharAction(this, this, EnterAction: () =>
						{
							Singleton<IAController>.Access.UnlockWithoutTrigger(IAController.TUTO.EAT);
							EatTiming.Add(Singleton<UI_PreAlphaFPSDisclamer>.Access.SecondEllapsed.Value);
							// Three starts inside the limit trigger vomiting. For example, with a
							// limit of 120 and starts at 10, 50 and 100, the gap is 100−10=90, so
							// all actions exit, index 10 runs and the history is cleared.
							if (EatTiming.Count() > 2 && (EatTiming.Last() - EatTiming[EatTiming.Count() - 3]) < limit3LunchTimer)
							{
								ForceExitAllActions();
								SetStateByIndex(character, 10, true).Invoke();
								EatTiming.Clear();
							}
						}, TriggerAction: () => { SnackTrigger(); },
						animationName: "Eat start",
						symbol: IconeManager.Icone(ICON.ICON_ACTION_EAT),
						actionType: ACTION.EAT_SNAKE)
					.Do(a => a.AutoExitAction = () => (a.Timer > lengthSnack) || GetJaugeValue(JAUGE.HUNGER).Value > capageSnack || !RessourceManager.RessourceSuperiorZero(eatStandingCost) || IsJaugeFull(JAUGE.HUNGER))
					.Do(a => a.JaugeParameter = () => a.Timer * 100 / lengthSnack)
					.Do(button => button.EnterTrigger += () =>
					{
						// The preview target is hunger plus the bonus, capped first by the snack
						// limit and then by the jauge's current capacity. For example, 60+30=90 is
						// capped to a limit of 80.
						float targetPoint = GetJaugeValue(JAUGE.HUNGER).Value + bonusSnack;
						if (targetPoint > capageSnack)
							targetPoint = capageSnack;
						if (targetPoint > (GetJauge(JAUGE.HUNGER).CurrentJaugeCapage()))
							targetPoint = GetJauge(JAUGE.HUNGER).CurrentJaugeCapage();
						character.GetJauge(JAUGE.HUNGER).JaugePreview = () => new CharacterJauge.CharJauge.SJaugePreview(targetPoint);
					})
					.Do(button => button.ExitTrigger += () =>
					{
						character.GetJauge(JAUGE.HUNGER).JaugePreview = () => new CharacterJauge.CharJauge.SJaugePreview(0, CharacterJauge.CharJauge.JaugePreviewType.Transform);
					})
					.ToList();
				// Walk within 3 units, then a timed trigger removes EXHAUSTED from this character
				// and lets this character's current action exit.
				case 3:
					CharAction awakeAction = TriggerAction(character, EquilibrageManager.Value<float>("ACTION_CHARACTER_AWAKE_TEAM_MATE_LENGTH"),
						() =>
						{
							RemoveBuffByName(BUFFNAME.EXHAUSTED);
							CurrentAction.ActionCanExit = () => true;
						}, symbol: IconeManager.Icone(ICON.ICON_ACTION_SOCIAL))
						.Do(a => a.AutoReservation = false)
						.Do(a => a.EnterTrigger += () =>
						{
							Singleton<Dialogues>.Access.PlayCharacter(character, CHAR_KEYS.WAKEUP_A_CREWMEMBER);
						})
						.Do(a => a.CanEnterAction = () => true);
					return new List<CharAction> { MoveToSomeWhere(character, transform.position, 3f), awakeAction };

				// Suffocation state: it enters and stays only while the acting character has
				// SUFFOCATING. Its jauge shows the buff amount times 100.
				case 4:
					//Suffocate
					return new CharAction(character, character,
							EnterTrigger: () =>
							{
								Debug.Log("enter trigger suffocating");
								character.AnimController.CrossFadeOnAnimation("oxygenFall_enter", .25f);
							},
							ExitTheTrigger: () =>
							{
								character.AnimController.CrossFadeOnAnimation("oxygenFall_exit", .1f);
							},
							CanEnterAction: () => character.CharHasBuff(BUFFNAME.SUFFOCATING),
							ActionCanExit: () => !character.CharHasBuff(BUFFNAME.SUFFOCATING),
							JaugeParameter: () => character.CharHasBuff(BUFFNAME.SUFFOCATING) ? character.GetBuff(BUFFNAME.SUFFOCATING).JaugeAmount() * 100 : 0,
							AutoReservation: false,
							symbol: IconeManager.Icone(ICON.ICON_BUFF_SUFFOCATING))
						.ToList();
				case 5:
					// The helper stands at the target's head position, turned 180° around y so the
					// two face each other.
					Transform characterSharedO2Object = GetComponentInChildren<CharEquipmentManager>().Head;
					Vector3 targetPos = characterSharedO2Object.position;
					Quaternion targetRot = Quaternion.Euler(0, characterSharedO2Object.eulerAngles.y + 180, 0);
					CharAction action = TriggerAction(character, 6f,
						() =>
						{
							// Splits the difference evenly, clamped by AddWithBorn. For example,
							// 80 and 20 give a tick of 30, and both end at 50.
							float tick = Mathf.Abs(character.EvaOxygen.Value - EvaOxygen.Value) / 2;
							float sign = Mathf.Sign(character.EvaOxygen.Value - EvaOxygen.Value);
							character.EvaOxygen.AddWithBorn(-sign * tick);
							EvaOxygen.AddWithBorn(sign * tick);
						}, symbol: IconeManager.Icone(ICON.ICON_ACTION_OXYGEN))
						.Do(a => a.AutoReservation = false)
						.Do(a =>
						{
							a.EnterTrigger += () =>
							{
								Debug.Log("enter share O2");
								Singleton<Dialogues>.Access.PlayCharacter(character, CHAR_KEYS.WAKEUP_A_CREWMEMBER);
							};
							// The share animation is added only if this character was suffocating
							// when the action was built.
							if (CharHasBuff(BUFFNAME.SUFFOCATING))
								a.EnterTrigger += () => character.AnimatorRef.CrossFadeInFixedTime("anim_partager_O2", .1f);
							a.TriggerEachFrame += () =>
							{
								// Moves slowly at 0.002 per frame, with an extra 0.03 step once
								// within 1.5 units.
								character.TranslateSomeWhere(targetPos, targetRot, .002f);
								if (Vector3.Distance(character.transform.position, targetPos) < 1.5f)
								{
									character.TranslateSomeWhere(targetPos, targetRot, .03f);
								}
							};
							// These tick and sign values are fixed at build time and feed only the
							// previews. The transfer itself recomputes them when it triggers.
							float tick = Mathf.Abs(character.EvaOxygen.Value - EvaOxygen.Value) / 2;
							float sign = Mathf.Sign(character.EvaOxygen.Value - EvaOxygen.Value);
							a.EnterTrigger += () => GetJauge(JAUGE.OXYGEN).JaugePreview = () => new CharacterJauge.CharJauge.SJaugePreview(sign * (tick), CharacterJauge.CharJauge.JaugePreviewType.Relative);
							a.EnterTrigger += () =>
							{
								character.GetJauge(JAUGE.OXYGEN).JaugePreview = () => new CharacterJauge.CharJauge.SJaugePreview(-sign * (tick), CharacterJauge.CharJauge.JaugePreviewType.Relative);
							};
							a.ExitTrigger += () => GetJauge(JAUGE.OXYGEN).JaugePreview = () => new CharacterJauge.CharJauge.SJaugePreview(0, CharacterJauge.CharJauge.JaugePreviewType.Transform);
							a.ExitTrigger += () => character.GetJauge(JAUGE.OXYGEN).JaugePreview = () => new CharacterJauge.CharJauge.SJaugePreview(0, CharacterJauge.CharJauge.JaugePreviewType.Transform);
						});
					return new List<CharAction> { MoveToSomeWhere(character, transform.position), action };
				// Madness state: it lasts while MADNESS is present and shows a persistent
				// notification that is destroyed when the buff goes.
				case 6:
					return new List<CharAction>
					{
						new CharAction(character, character,
							EnterTrigger: () =>
							{
								Singleton<NotificationManager>.Access.NewNotification(-1, IconeManager.Icone(ICON.BURNING_SKULL),
									null, () => { Singleton<CameraController>.Access.CenterCamera(character.transform.position); },
									compteur: "", text: LocalizationManager.Translate("InteractableDescription",
										"NOTIF_MADNESS", this), colorStyle: 1,
									conditionToDestroy: () => !character.CharHasBuff(BUFFNAME.MADNESS));
								character.AnimController.CrossFadeOnAnimation("anim_dispressed_start", .2f);
								Singleton<Dialogues>.Access.PlayCharacter(character, CHAR_KEYS.MORAL_PROSTRATE_POSE);
							},
							ExitTheTrigger: () => { character.AnimController.CrossFadeOnAnimation("anim_dispressed_end", .2f); },
							CanEnterAction: () => character.CharHasBuff(BUFFNAME.MADNESS),
							ActionCanExit: () => !character.CharHasBuff(BUFFNAME.MADNESS),
							symbol: IconeManager.Icone(ICON.BURNING_SKULL))
					};
				case 7:
					return new List<CharAction>
					{
						MoveToSomeWhere(character, transform.position, 1.5f),
						new CharAction(character, this,
							EnterTrigger: () => { character.AnimController.CrossFadeOnAnimation("anim_rassurage", .2f); },
							ExitTheTrigger: () =>
							{
								// Only the appeased character, this, gets the mental-health gain,
								// and only on exit.
								AddJaugeMentalHealth(EquilibrageManager.Value<float>(BalancingKey.TRIGGER_ACTION_RASSURER_MENTAL_HEALTH), "ACTION_RASSURER", false);
							},
							symbol: IconeManager.Icone(ICON.ICON_ACTION_SOCIAL))
						.Do(a => a.ActionCanExit = () => a.Timer > 2 && character.AnimController.CheckAnimatorState("anim_rassurage") && character.AnimatorRef.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
						.Do(a => a.AutoExitAction = () => a.Timer > 2 && character.AnimController.CheckAnimatorState("anim_rassurage") && character.AnimatorRef.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
						.Do(a => a.CanEnterAction = () => true)
					};
				// The speaker's discussion: on enter, this character's actions are cut and
				// replaced by the listener state (index 9), which is tagged with the speaker's
				// persistent ID.
				case 8:
					CharAction discussion = new CharAction(character, this,
						//Start Relation
						EnterTrigger: () =>
						{
							List<CharAction> actions = PossibleActionByIndex(character, 9);
							foreach (CharAction act in actions) act.TargetPersistentID = character.PersistanceID;
							ForceExitAllActions();
							AddState(actions, 9);
							character.AnimController.CrossFadeOnAnimation("discuss_entry", .1f);
						},
						ExitTheTrigger: () => { character.AnimController.CrossFadeOnAnimation("Idle", .1f); },
						symbol: IconeManager.Icone(ICON.ICON_ACTION_SOCIAL), actionType: ACTION.TALK,
						AutoReservation: false)
					.Do(button => button.AutoExitAction = () =>
					{
						// && binds before ||. So the action ends after 10 units once the listener
						// has left index 9, or at once when both mental-health jauges are full.
						return button.Timer > 10 && CurrentAction.ActionTargetIndex != 9 || IsJaugeFull(JAUGE.MENTAL_HEALTH) && character.IsJaugeFull(JAUGE.MENTAL_HEALTH);
					})
					.Do(a => a.TriggerEachFrame += () =>
					{
						// Both sides gain the same per-frame amount. The blackboard total collects
						// it, and both logs record it on exit.
						character.AddJaugeValue(JAUGE.MENTAL_HEALTH, Time.deltaTime * TalkMoralGain.Value / 60);
						AddJaugeValue(JAUGE.MENTAL_HEALTH, Time.deltaTime * TalkMoralGain.Value / 60);
					})
					.Do(a => a.EnterTrigger += () => a.SetBB<float>("TotalMentalHealth", 0f))
					.Do(a => a.JaugeParameter = () => character.GetJaugeValue(JAUGE.MENTAL_HEALTH).Value)
					.Do(a => a.TriggerEachFrame += () => a.IncreamentBBFloat("TotalMentalHealth", Time.deltaTime * TalkMoralGain.Value / 60))
					.Do(a =>
					{
						
						a.ExitTrigger += () =>
						{
							character.AddLogMentalHealth(a.GetBB<float>("TotalMentalHealth"), "ACTION_DISCUTER");
							AddLogMentalHealth(a.GetBB<float>("TotalMentalHealth"), "ACTION_DISCUTER");
						};
					})
					.Do(a => a.EnterTrigger += () =>
					{
						character.GetJauge(JAUGE.MENTAL_HEALTH).JaugePreview =
							() => new CharacterJauge.CharJauge.SJaugePreview(100f);
					})
					.Do(a => a.ExitTrigger += () =>
					{
						character.GetJauge(JAUGE.MENTAL_HEALTH).JaugePreview =
							() => new CharacterJauge.CharJauge.SJaugePreview(0, CharacterJauge.CharJauge.JaugePreviewType.Transform);
					})
					.Do(a => a.EnterTrigger += () =>
					{
						GetJauge(JAUGE.MENTAL_HEALTH).JaugePreview =
							() => new CharacterJauge.CharJauge.SJaugePreview(100f);
					})
					.Do(a => a.ExitTrigger += () =>
					{
						GetJauge(JAUGE.MENTAL_HEALTH).JaugePreview =
							() => new CharacterJauge.CharJauge.SJaugePreview(0, CharacterJauge.CharJauge.JaugePreviewType.Transform);
					});
				
				// Walk within 4 units, face the listener over 0.5, then talk.
				return new List<CharAction>
				{
					MoveToSomeWhere(character, transform.position, 4),
					RotateToSomebody(character, this, .5f),
					discussion
				};

				// The listener faces the speaker and keeps talking until the speaker's current
				// action is no longer index 8.
				case 9:
					return new List<CharAction>
					{
						RotateToSomebody(this, character, .5f),
						new CharAction(this, character,
							EnterTrigger: () =>
							{
								AnimController.CrossFadeOnAnimation("discuss_entry", .1f);
							},
							ExitTheTrigger: () =>
							{
								AnimController.CrossFadeOnAnimation("Idle", .1f);
							},
							symbol: IconeManager.Icone(ICON.ICON_ACTION_SOCIAL), actionType: ACTION.TALK,
							ActionCanExit: () =>
							{
								return character.CurrentAction.ActionTargetIndex != 8;
							})
						.Do(a => a.JaugeParameter = () => GetJaugeValue(JAUGE.MENTAL_HEALTH).Value)
					};
				// Vomit: plays the animation, shows a 10-unit notification centred on the
				// character, and removes the balancing amount of hunger on exit.
				case 10:
					float vomiDebuff = EquilibrageManager.Value<float>(BalancingKey.ACTION_CHARACTER_VOMIT_POWER);
					return new CharAction(this, this,
							EnterTrigger: () =>
							{
								AnimController.CrossFadeOnAnimation("anim_vomite", .1f);
								Singleton<NotificationManager>.Access.NewNotification(10f, IconeManager.Icone(ICON.ICONEVENT_VOMITE), null,
									() => { Singleton<CameraController>.Access.CenterCamera(transform.position); }, "",
									Smart.Format(
										LocalizationManager.Translate("InteractableDescription", "NOTIF_VOMIT"),
										this));
							}, ExitTheTrigger: () => { AddJaugeValue(JAUGE.HUNGER, -vomiDebuff); },
							actionType: ACTION.VOMIT)
						.Do(a => a.AutoExitAction = () => a.Timer > 2 && !AnimController.CheckAnimatorState("anim_vomite"))
						.ToList();
				// Painkiller: the buff goes to character and the item comes from this inventory.
				// The action ends after 2 units once idle.
				case 11:
					return new CharAction(this, character, animationName: "anim_piqure_bras", symbol: IconeManager.Icone(ICON.ICON_ACTION_HEAL),
						IsStoppable: true)
						.Do(a => a.ExitTrigger += () =>
						{
							character.AddNewBuff(BUFFNAME.PAINKILLER, this, false, false);
							Inventory.AddItem(ITEM.PAINKILLER, -1);
						})
						.Do(button =>
						{
							button.AutoExitAction = () =>
							{
								return button.Timer > 2 && AnimController.IsIdle;
							};
						})
						.ToList();
				// Same flow as the painkiller, but it gives DOPING and uses one action-speed
				// boost.
				case 12:
					return new CharAction(this, character, animationName: "anim_piqure_bras", symbol: IconeManager.Icone(ICON.ICON_ACTION_HEAL),
							IsStoppable: true)
						.Do(a => a.ExitTrigger += () =>
						{
							character.AddNewBuff(BUFFNAME.DOPING, this, false, false);
							Inventory.AddItem(ITEM.BOOST_ACTION_SPEED, -1);
						})
						.Do(button =>
						{
							button.AutoExitAction = () =>
							{
								return button.Timer > 2 && AnimController.IsIdle;
							};
						})
						.ToList();
				// Walk within 2 units, then open the exchange panel. The action ends after 1 unit
				// once no panel is open.
				case 13:
					List<CharAction> ActionExchange = new List<CharAction>();
					ActionExchange.Add(MoveToSomeWhere(character, transform.position, 2f));
					ActionExchange.Add(new CharAction(character, this, EnterAction: () =>
					{
						Singleton<PannelManager>.Access.OpenExchangeCharacterPanel(character, this);
					},
						symbol: IconeManager.Icone(ICON.ACTION_EXCHANGE))
						.Do(a => a.AutoExitAction = () => a.Timer > 1 && !Singleton<PannelManager>.Access.IsPannelOpen()));
					return ActionExchange;

			}

			return null;
		}

		/// <summary>
		/// true writes mask 1 (bit 0) and false writes mask 4 (bit 2). The whole mask of each
		/// active mesh and skinned renderer under the character is replaced.
		/// </summary>
		public void SwitchInteriorLighting(bool value)
		{
			MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
			//L'interieur du vaisseau est au layer 0 et l'exterieur au layer 2
			foreach (var r in renderers)
				r.renderingLayerMask = value ? (uint)1 : (uint)4;
			SkinnedMeshRenderer[] skinnedRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach (var sr in skinnedRenderers)
				sr.renderingLayerMask = value ? (uint)1 : (uint)4;
		}
	}
}
