/*
 * Runs the room-building workflow from a station terminal. InstantiateGhosts places a phantom copy
 * of the chosen prefab at each free, compatible junction of the installed rooms. GhostValidation
 * turns a clicked phantom into stored list indices and starts the Construct action, which builds a
 * see-through copy with InstallTransparentRoom. That action then raises InstallProgression to 100
 * while fading the copy in, and InstallRoom puts the real room in place at the end.
 * InstallProgression is -1 whenever nothing is being built, and that value decides which buttons
 * are offered and whether a loaded game rebuilds the copy.
 */
using DG.Tweening;
using EasyButtons;
using FMODUnity;
using QFSW.QC;
using System;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Character;
using MimeRia.Room;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.VFX;

namespace MimeRia.Engine
{
	public class ControllerConstructor : ControllerEngine
	{
		/// <summary>
		/// Phantom rooms currently on display, one per compatible free junction; PhantomSelection
		/// stays true until DestroyGhosts clears this list.
		/// </summary>
		private List<ConstructibleRoom> _ghosts = new List<ConstructibleRoom>();
		public bool PhantomSelection => _ghosts.Count != 0;
		public Transform SlotNewRoom;
		/// <summary>
		/// Robot found under RefRoom during Initialization; every construction step (start,
		/// progress, cancel, end) is forwarded to it.
		/// </summary>
		private ConstructionRobot _refCalranex;
		/// <summary>
		/// See-through copy shown during an installation; null when none, destroyed on cancel and
		/// again by InstallRoom before the real room is created.
		/// </summary>
		private ConstructibleRoom _transparentRoom;
		public bool MouseHoverOneGhost => _ghosts.Exists(s => s.MouseHoverRoom);
		public Material ConstructionMaterial;
		public Shader ForceRefLitGraph;
		#region Synchronised

		/// <summary>
		/// Renderers of the copy filtered by shader name; each progress tick writes _Apparition
		/// into their materials, and destroyed entries are pruned first.
		/// </summary>
		private List<Renderer> _transparentRoomRenderer = new List<Renderer>();
		/// <summary>
		/// -1 means no installation; GhostValidation sets 0, the Construct action raises it, and
		/// exactly 100 means finished.
		/// </summary>
		public CustomFloat InstallProgression;
		public CustomInt PrefabToInstallIndex;
		public CustomInt DataToInstallIndex;
		public CustomInt RoomToInstallIndex;
		public CustomInt JunctionToInstallIndex;
		/// <summary>
		/// Unlike JunctionToInstallIndex, this indexes the new room's own Jonctions, not the host
		/// room's.
		/// </summary>
		public CustomInt GhostJunctionToInstallIndex;
		/// <summary>
		/// Set true by GhostValidation so the first Construct start sends robot instructions and
		/// builds the copy; later starts (resume) only speed the robot animator back up.
		/// </summary>
		public CustomBool CalranexHaveToBeInitialize;
		/// <summary>
		/// Both points are written by InstallTransparentRoom from the host junction position, the
		/// junction angle and the room footprint.
		/// </summary>
		public Vector3 ConstructionStart;
		public Vector3 ConstructionEnd;
		/// <summary>
		/// Host-room junction the new room attaches to, resolved from two stored indices each time
		/// it is read.
		/// </summary>
		public ConstructibleRoom.RoomJonction JunctionToPlug => Singleton<StationManager>.Access.InstalledRooms[RoomToInstallIndex.Value].Jonctions[JunctionToInstallIndex.Value];
		public GameObject PrefabToInstall => Singleton<StationManager>.Access.RoomPrefabs[PrefabToInstallIndex.Value];
		public RoomController RoomToInstall => Singleton<StationManager>.Access.InstalledRooms[RoomToInstallIndex.Value];
		public ModelRoom DataToInstall => Singleton<StationManager>.Access.RoomDatas[DataToInstallIndex.Value];

		//Synchronised Setter-----------------------------------------------------------------------------------------------
		public void SetRoomToInstallIndex(RoomController room) => RoomToInstallIndex.Value = Singleton<StationManager>.Access.InstalledRooms.IndexOf(room);
		/// <summary>
		/// List.IndexOf gives -1 when the item is not in RoomDatas.
		/// </summary>
		public void SetDataToInstallIndex(ModelRoom data) => DataToInstallIndex.Value = Singleton<StationManager>.Access.RoomDatas.IndexOf(data);
		public void SetPrefabToInstall(GameObject prefab) => PrefabToInstallIndex.Value = Singleton<StationManager>.Access.RoomPrefabs.IndexOf(prefab);
		#endregion
		/// <summary>
		/// Raised by InstallRoom after the new room is registered and initialised with its data.
		/// </summary>
		public UtilityClass.VoidEvent OnNewInstallation;
		/// <summary>
		/// Raised by GhostValidation before the cost check, so it fires even when the player cannot
		/// pay.
		/// </summary>
		public UtilityClass.VoidEvent OnNewGhostValidation;
		#region Initialize / Initialisation a l'appel du script
		/// <summary>
		/// Subscribes to left clicks and rebuilds an unfinished installation after a load.
		/// </summary>
		public override void Initialization(bool newGame, DataManager dataManager)
		{
			base.Initialization(newGame, dataManager);

			// Refreshes pathfinding at startup, which InstallRoom also does after each new room.
			Singleton<PathfindingManager>.Access.RefreshBothRoofAndInside();
			_refCalranex = RefRoom.GetComponentInChildren<ConstructionRobot>();
			if (newGame)
			{
				// A new game starts idle: no progression and no pending robot setup.
				InstallProgression.Value = -1;
				CalranexHaveToBeInitialize.Value = false;
			}
			else if (InstallProgression.Value != -1) //Au cas ou le pilote enregistre pendant une installation de salle
			{
				// A saved non-(-1) progression means a build was interrupted; the copy is rebuilt
				// after a delay, while the robot is not re-instructed here.
				this.InstructionWithDelay(3, () =>
				{
					InstallTransparentRoom();
					_transparentRoomRenderer = _transparentRoom.GetComponentsInChildren<Renderer>(true).Where(s => s.material.shader.name == "Shader Graphs/Lit_Graph_V1_fonctionnel").ToList();
				}
				);
			}
			Singleton<InputManager>.Access.OnLeftClick += OnLeftClick;
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Matches the subscription made in Initialization so the manager holds no handler for
			// a destroyed object.
			Singleton<InputManager>.Access.OnLeftClick -= OnLeftClick;
		}
		#endregion

		private void OnLeftClick(RaycastHit ray, bool mouseOnUI)
		{
			if (mouseOnUI) return;
			// Clicking empty space (not UI, not any phantom) cancels the phantom selection.
			if (PhantomSelection && !MouseHoverOneGhost)
			{
				DestroyGhosts();
				RuntimeManager.PlayOneShot("event:/UI/Mouse/Room/Cancel");
			}
		}
		#region fonctions d'interaction
		/// <summary>
		/// Builds the terminal's button list from state: nothing while reserved, Open when idle,
		/// Cancel and Resume during a build, and Relaunch whenever the reactor is off.
		/// </summary>
		public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
		{
			List<ActionButton> button = new List<ActionButton>();

			if (IsReserved.Value) return button;
			if (InstallProgression.Value == -1) button.Add(new ActionButton(LocalizationManager.Translate("Action", "OPEN_BUILDING_UI"), character, actionTarget, () => !_refCalranex.IsBreaked && Singleton<StationManager>.Access.RefReactor.Power.Value, null, () =>
			{
				OpenUIConstruction();
			}, SKILL.INFORMATIC, IconeManager.Icone(ICON.ICON_ACTION_BUILD)));

			if (InstallProgression.Value != -1)
			{
				// Cancel restores the host junction's decoration, refunds the full InstallCost
				// whatever the progress, returns to idle, removes the copy and tells the robot to
				// stop.
				UnityAction callback = () =>
				{
					JunctionToPlug.SwitchDeroration(true);
					RessourceManager.AddRessource(PrefabToInstall.GetComponent<ConstructibleRoom>().InstallCost);
					InstallProgression.Value = -1;

					if (_transparentRoom != null)
						Destroy(_transparentRoom.gameObject);
					_refCalranex.CancelCurrentInstallation();
				};

				button.Add(new ActionButton(LocalizationManager.Translate("Action", "ACTION_CANCEL"), character, actionTarget, () => Singleton<StationManager>.Access.RefReactor.Power.Value,
				null,
				callback, SKILL.NONE, IconeManager.Icone(ICON.ICON_ACTION_CANCEL)));

				// Resume re-enters the Construct state; since CalranexHaveToBeInitialize is false
				// by then, it only speeds the animator back up.
				button.Add(new ActionButton(LocalizationManager.Translate("Action", "RESUME"), character, actionTarget, () => !_refCalranex.IsBreaked && Singleton<StationManager>.Access.RefReactor.Power.Value, null, SetStateByIndex(character, (int)ConstructionState.Construct), SKILL.INFORMATIC, IconeManager.Icone(ICON.ICON_ACTION_BUILD)));
			}
			if (!Singleton<StationManager>.Access.RefReactor.Power.Value)
				button.Add(new ActionButton(LocalizationManager.Translate("Action", "RELAUNCH_REACTOR"), character, actionTarget, null, null, SetStateByIndex(character, (int)ConstructionState.RelaunchReactor), EquilibrageManager.Value<SKILL>(BalancingKey.ACTION_BLOCK_TERMINAL_RESTART_REACTOR_SKILL), IconeManager.Icone(ICON.ICON_ACTION_USE)));
			return button;				
		}
		#endregion

		#region Fonction d'action
		/// <summary>
		/// Maps a ConstructionState index to the character action for it; unknown indices give an
		/// empty list.
		/// </summary>
		public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
		{
			switch (index)
			{
				case (int)ConstructionState.Construct:
					// Read once here and captured by the lambdas, so length, skill and impact stay
					// fixed for the whole action.
					ConstructibleRoom controllerRoomToInstall = PrefabToInstall.GetComponent<ConstructibleRoom>();
					return new CharAction(character, this, () =>
					{
						Singleton<IAController>.Access.Unlock(IAController.TUTO.BUILD);
						if (CalranexHaveToBeInitialize.Value)
						{
							_refCalranex.InstructionsNewInstallation(JunctionToPlug);
							InstallTransparentRoom();
							_transparentRoomRenderer = _transparentRoom.GetComponentsInChildren<Renderer>(true).Where(s => s.material.shader.name == "Shader Graphs/Lit_Graph_V1_fonctionnel").ToList();
							CalranexHaveToBeInitialize.Value = false;
						}
						else DOTween.To(() => _refCalranex.AnimatorRef.speed, x => _refCalranex.AnimatorRef.speed = x, 1, 2).SetAutoKill(true).Play();
					}, () =>
					{
						// Only an exact 100 finishes the room; any other stop eases the robot
						// animator speed to 0 over 2 units, leaving progress saved for Resume.
						if (InstallProgression.Value == 100)
						{
							InstallRoom();
							InstallProgression.Value = -1;
							_refCalranex.AutoUpdate = true;
							_refCalranex.InstructionsEndInstallation();
						}
						else
							DOTween.To(() => _refCalranex.AnimatorRef.speed, x => _refCalranex.AnimatorRef.speed = x, 0, 2).SetAutoKill(true).Play();
					}, () =>
					{
						// Progress only advances while the robot's first instruction is
						// construction, so travel or setup phases do not count.
						if (_refCalranex.CalranexInstructions[0].Instruction == ConstructionRobot.CalranexInstruction.CalranexInstruc.construction)
						{
							// Each frame adds speed × deltaTime × 100 / modified length; with
							// speed 1, deltaTime 0.02 and length 10 that is 0.2, so 100 is reached
							// after 500 frames.
							this.InstallProgression.Value += character.CharTaskSpeed * Time.deltaTime * 100 / character.ModifiedActionLength(controllerRoomToInstall.InstallLength, controllerRoomToInstall.InstallSkill, controllerRoomToInstall.InstallSkillImpact);
							if(InstallProgression.Value > 20) Singleton<IAController>.Access.Unlock(IAController.TUTO.EAT);
							// Floating-point steps rarely land on 100, so anything above 99.8 is
							// snapped to exactly 100, the value the completion test and end lambda
							// compare against.
							if (this.InstallProgression.Value >99.8)
							{
								this.InstallProgression.Value = 100;
								_refCalranex.UpdateCalranex(this.InstallProgression.Value, this);
							}
						}
						_refCalranex.UpdateCalranex(this.InstallProgression.Value, this);
						_transparentRoomRenderer.RemoveAll(r => r == null);
						// Progress 0–100 maps to _Apparition 0–1 on every material of every kept
						// renderer.
						_transparentRoomRenderer.ForEach(s => s.materials.ToList().ForEach(d => d.SetFloat("_Apparition", InstallProgression.Value / 100)));
					}, () =>
					{
						// The action also ends if the robot breaks, which falls into the pause
						// branch above because progress is not 100.
						return InstallProgression.Value == 100 || _refCalranex.IsBreaked;
					}, null, null, "Typing", true, IconeManager.Icone(ICON.ICON_ACTION_BUILD), () => InstallProgression.Value, true, controllerRoomToInstall.InstallSkill).Do(a =>
					{
						a.ProbaBuff.AddRange(CharacterBuff.BuffProba.Compute(character, SKILL.INFORMATIC, Kind.ToString(), ACTION.INSTALLATION.ToString()));
					}
					).AddMoveToAndAlignTo();
				// Powers the reactor back on after a skill-adjusted delay taken from balancing
				// values.
				case (int)ConstructionState.RelaunchReactor:
					SKILL skill = EquilibrageManager.Value<SKILL>(BalancingKey.ACTION_BLOCK_TERMINAL_RESTART_REACTOR_SKILL);
					float length = EquilibrageManager.Value<float>(BalancingKey.ACTION_BLOCK_TERMINAL_RESTART_REACTOR_LENGTH);
					return TriggerAction(character, character.ModifiedActionLength(length, skill, EquilibrageManager.Value<float>(BalancingKey.ACTION_BLOCK_TERMINAL_RESTART_REACTOR_SKILL_IMPACT)), () =>
					{
						Singleton<StationManager>.Access.RefReactor.Power.Value = true;
						Singleton<IAController>.Access.Unlock(IAController.TUTO.VALIDATION);
					}, null, skill).Do(a =>
					{
						a.Symbol = IconeManager.Icone(ICON.ICON_ACTION_USE);
					}).AddMoveToAndAlignTo();
				default:
					return new List<CharAction>();
			}
		}
		#endregion

		/// <summary>
		/// Phantoms are cleared before the panel opens so a new choice starts with no old ghosts.
		/// </summary>
		public void OpenUIConstruction()
		{
			DestroyGhosts();
			Singleton<PannelManager>.Access.OpenModuleConstructionPannel();
		}

		#region PhantomConstruction
		[Button]
		public void InstallTransparentRoom()
		{
			_transparentRoom = Instantiate(PrefabToInstall, SlotNewRoom).GetComponent<ConstructibleRoom>();
			// Uses the same alignment call as InstallRoom, so the copy occupies the exact place
			// the real room will take.
			JunctionToPlug.RefRoom.AlignBToJunction(JunctionToPlug.RefRoom.Jonctions.IndexOf(JunctionToPlug), _transparentRoom, GhostJunctionToInstallIndex.Value);
			_transparentRoom.Jonctions[GhostJunctionToInstallIndex.Value].SwitchDeroration(false);
			JunctionToPlug.SwitchDeroration(false);
			_transparentRoom.EraseLightsAndEngines();

			ConstructionStart = JunctionToPlug.JunctionPosition();

			float rotation = JunctionToPlug.JonctionOrientation(); //En degré
			// The larger of the collider's x and z sizes is the distance the build spans.
			float scale = Mathf.Max(_transparentRoom.RoomCollider.size.z, _transparentRoom.RoomCollider.size.x);

			float coordMin = 0;
			float coordMax = 0;
			float coordRotate = 0;
			// Only exact right angles are handled; any other angle leaves coordMin, coordMax and
			// coordRotate at 0.
			switch (UtilityClass.Clamp0360(rotation))
			{
				case 0:
					coordMin = ConstructionStart.x;
					coordMax = ConstructionStart.x + scale;
					coordRotate = 0;
					break;
				case 90:
					coordMin = ConstructionStart.z;
					// At 90° the build runs toward -z: start z 5, scale 10 gives range 5 to -5.
					coordMax = ConstructionStart.z - scale;
					coordRotate = 270;
					break;
				case 180:
					coordMin = ConstructionStart.x;
					coordMax = ConstructionStart.x - scale;
					coordRotate = 0;
					break;
				case 270:
					coordMin = ConstructionStart.z;
					coordMax = ConstructionStart.z + scale;
					coordRotate = 270;
					break;
			}

			// Moves scale along the junction direction with z negated: 0° gives +x, 90° with scale
			// 10 gives (0,0,-10), matching the ranges above.
			ConstructionEnd = ConstructionStart + new Vector3(scale * Mathf.Cos(rotation * Mathf.Deg2Rad), 0, -scale * Mathf.Sin(rotation * Mathf.Deg2Rad));

			ConstructionMaterial.SetFloat("_CoordMin", coordMin);
			ConstructionMaterial.SetFloat("_CoordMax", coordMax);
			ConstructionMaterial.SetFloat("_Rotate", coordRotate);

			// Visual effects on the copy are removed outright.
			_transparentRoom.GetComponentsInChildren<VisualEffect>(true).ToList().ForEach(s => Destroy(s));
			// Renderers without HDRP/Lit lose their whole GameObject, including any children.
			foreach (var _renderer in _transparentRoom.GetComponentsInChildren<Renderer>(true).Where(s => s.material.shader.name != "HDRP/Lit"))
			{
				Destroy(_renderer.gameObject);
			}
			foreach (var _renderer in _transparentRoom.GetComponentsInChildren<Renderer>(true).Where(s => s.material.shader.name == "HDRP/Lit"))
			{
				List<Material> materials = new List<Material>();
				// One fresh ConstructionMaterial copy per material slot, so slot counts stay
				// equal.
				for (int i = 0; i < _renderer.sharedMaterials.Count(); i++)
					materials.Add(Instantiate(ConstructionMaterial));

				for (int i = 0; i < materials.Count; i++)
				{
					Color _BaseColor = _renderer.materials[i].GetColor("_BaseColor");
					Texture _BaseColorMap = _renderer.materials[i].GetTexture("_BaseColorMap");
					float _Metallic = _renderer.materials[i].GetFloat("_Metallic");
					float _MetallicRemapMin = _renderer.materials[i].GetFloat("_MetallicRemapMin");
					float _MetallicRemapMax = _renderer.materials[i].GetFloat("_MetallicRemapMax");
					float _Smoothness = _renderer.materials[i].GetFloat("_Smoothness");
					float _SmoothnessRemapMin = _renderer.materials[i].GetFloat("_SmoothnessRemapMin");
					float _SmoothnessRemapMax = _renderer.materials[i].GetFloat("_SmoothnessRemapMax");
					float _AORemapMin = _renderer.materials[i].GetFloat("_AORemapMin");
					float _AORemapMax = _renderer.materials[i].GetFloat("_AORemapMax");
					Texture _MaskMap = _renderer.materials[i].GetTexture("_MaskMap");
					Texture _NormalMap = _renderer.materials[i].GetTexture("_NormalMap");
					float _NormalScale = _renderer.materials[i].GetFloat("_NormalScale");
					Vector2 _tiling = _renderer.materials[i].mainTextureScale;
					Vector2 _offset = _renderer.materials[i].mainTextureOffset;
					float _UVBase = _renderer.materials[i].GetFloat("_UVBase");
					float _NormalMapSpace = _renderer.materials[i].GetFloat("_NormalMapSpace");

					// Starts at 0, the value progress 0 writes each tick.
					materials[i].SetFloat("_Apparition", 0);
					materials[i].SetColor("_BaseColor", _BaseColor);
					if (_BaseColorMap)
						materials[i].SetTexture("_BaseColorMap", _BaseColorMap);
					materials[i].SetFloat("_Metallic", _Metallic);
					materials[i].SetFloat("_MetallicRemapMin", _MetallicRemapMin);
					materials[i].SetFloat("_MetallicRemapMax", _MetallicRemapMax);
					materials[i].SetFloat("_Smoothness", _Smoothness);
					materials[i].SetFloat("_SmoothnessRemapMin", _SmoothnessRemapMin);
					materials[i].SetFloat("_SmoothnessRemapMax", _SmoothnessRemapMax);
					materials[i].SetFloat("_AORemapMin", _AORemapMin);
					materials[i].SetFloat("_AORemapMax", _AORemapMax);
					if (_MaskMap)
					{
						materials[i].SetTexture("_MaskMap", _MaskMap);
						// _UseMaskMap tells the construction material whether a mask texture was
						// copied.
						materials[i].SetInt("_UseMaskMap", 1);
					}
					else materials[i].SetInt("_UseMaskMap", 0);
					materials[i].SetTexture("_NormalMap", _NormalMap);
					materials[i].SetFloat("_NormalScale", _NormalScale);
					materials[i].SetVector("_TilingAndOffset", new Vector4(_tiling.x, _tiling.y, _offset.x, _offset.y));
					materials[i].doubleSidedGI = true;
					materials[i].SetFloat("_UVBase", _UVBase);
					// The source stores this as a float; the construction material receives an
					// int.
					materials[i].SetInt("_NormalMapSpace", (int)_NormalMapSpace);
				}
				_renderer.materials = materials.ToArray();
			}
			// The robot is updated after a short delay, once the copy exists.
			this.InstructionWithDelay(1, () =>
			_refCalranex.UpdateCalranex(this.InstallProgression.Value, this));
		}
		#endregion

		#region Construction
		/// <summary>
		/// Replaces the copy with the real room, registers it, and unlocks the next tutorial step.
		/// </summary>
		public void InstallRoom()
		{
			if (_transparentRoom != null)
				Destroy(_transparentRoom.gameObject);

			ConstructibleRoom constructibleRoomInstantiate = Instantiate(PrefabToInstall, SlotNewRoom).GetComponent<ConstructibleRoom>();
			JunctionToPlug.RefRoom.AlignBToJunction(JunctionToPlug.RefRoom.Jonctions.IndexOf(JunctionToPlug), constructibleRoomInstantiate, GhostJunctionToInstallIndex.Value); 
			constructibleRoomInstantiate.Jonctions[GhostJunctionToInstallIndex.Value].SwitchDeroration(false);
			JunctionToPlug.SwitchDeroration(false);
			// Pathfinding is refreshed after a delay, not immediately.
			this.InstructionWithDelay(1,
			() =>
			{
				Singleton<PathfindingManager>.Access.RefreshBothRoofAndInside();
			}, false);

			// Appended at the end, so indices already stored into InstalledRooms keep pointing at
			// the same rooms.
			Singleton<StationManager>.Access.InstalledRooms.Add(constructibleRoomInstantiate.GetComponent<RoomController>());
			constructibleRoomInstantiate.InstallRoom(DataToInstall);
			OnNewInstallation?.Invoke();
			// At most one tutorial unlocks per installation, in the order TRANSFORMATION, ENGINE,
			// PROTOCOLES.
			if (!Singleton<IAController>.Access.IsUnlock(IAController.TUTO.TRANSFORMATION))
				Singleton<IAController>.Access.Unlock(IAController.TUTO.TRANSFORMATION);
			else if (!Singleton<IAController>.Access.IsUnlock(IAController.TUTO.ENGINE))
				Singleton<IAController>.Access.Unlock(IAController.TUTO.ENGINE);
			else if (!Singleton<IAController>.Access.IsUnlock(IAController.TUTO.PROTOCOLES))
				Singleton<IAController>.Access.Unlock(IAController.TUTO.PROTOCOLES);
		}
		#endregion
		#region Gestions des phantoms
		[Button]
		public bool JonctionCompatibility(ConstructibleRoom.RoomJonction jonction, ConstructibleRoom.RoomJonction.JonctionKind roomToPluggType)
		{
			switch (roomToPluggType)
			{
				case ConstructibleRoom.RoomJonction.JonctionKind.A:
					return jonction.Type == ConstructibleRoom.RoomJonction.JonctionKind.A;
				case ConstructibleRoom.RoomJonction.JonctionKind.B:
					return jonction.Type == ConstructibleRoom.RoomJonction.JonctionKind.Bopp;
				case ConstructibleRoom.RoomJonction.JonctionKind.Bopp:
					return jonction.Type == ConstructibleRoom.RoomJonction.JonctionKind.B;
				default:
					return false;
			}
		}
		/// <summary>
		/// True as soon as any of the prefab's junction kinds fits any available junction of any
		/// installed room; false for a prefab with no junctions.
		/// </summary>
		public bool CheckPrefabConstructible(GameObject prefabRoom)
		{
			
			foreach (ConstructibleRoom.RoomJonction ghostJonction in prefabRoom.GetComponent<ConstructibleRoom>().Jonctions)
			{
				if (Singleton<StationManager>.Access.InstalledRooms.SelectMany(r => r.AvailableJonctions).ToList().Exists(j => JonctionCompatibility(j, ghostJonction.Type))) 
					return true;
			}
			return false;
		}
		[Button]
		public void InstantiateGhosts(GameObject prefabRoom, ModelRoom modelRoom)
		{
			DestroyGhosts();
			SetPrefabToInstall(prefabRoom);
			foreach (ConstructibleRoom room in Singleton<StationManager>.Access.InstalledRooms)
			{
				foreach (ConstructibleRoom.RoomJonction availablejonction in room.Jonctions.FindAll(s=>s.Available))
				{
					if (prefabRoom.GetComponent<ConstructibleRoom>().Jonctions.Exists(s => JonctionCompatibility(availablejonction, s.Type)))
					{
						ConstructibleRoom newRoom = Instantiate(prefabRoom, SlotNewRoom).GetComponent<ConstructibleRoom>();
						ConstructibleRoom.RoomJonction newRoomJonction = newRoom.Jonctions.Find(s => JonctionCompatibility(availablejonction, s.Type));
						room.AlignBToJunction(room.Jonctions.IndexOf(availablejonction), newRoom, newRoom.Jonctions.IndexOf(newRoomJonction));
						// Both junctions hide their decoration while plugged; DestroyGhosts
						// restores the host side.
						newRoomJonction.SwitchDeroration(false);
						availablejonction.SwitchDeroration(false);
						newRoom.ConfigurePhantomRoom(modelRoom);
						_ghosts.Add(newRoom);
					}
				}
			}
		}
		public void DestroyGhosts()
		{
			// For each phantom, host junctions it is plugged to get their decoration back before
			// the phantom is destroyed.
			foreach (ConstructibleRoom ghost in _ghosts)
			{
				foreach (ConstructibleRoom.RoomJonction ghostJonction in ghost.Jonctions.Where(s => s.PluggedTo() != null))
				{
					ghostJonction.PluggedTo().SwitchDeroration(true);
				}
				Destroy(ghost.gameObject);
			}
			_ghosts.Clear();
		}

		/// <summary>
		/// Turns a clicked phantom into a paid installation; if the cost can't be met nothing else
		/// changes.
		/// </summary>
		public void GhostValidation(ConstructibleRoom ghost = null)
		{
			ConstructibleRoom roomToInstall = PrefabToInstall.GetComponent<ConstructibleRoom>();
			OnNewGhostValidation?.Invoke();
			if (!RessourceManager.EnoughRessource(roomToInstall.InstallCost))
				return;
			RessourceManager.Pay(roomToInstall.InstallCost);
			// The phantom's plugged junction locates both the host room and the host junction
			// index, so this runs before DestroyGhosts removes the phantom.
			GhostJunctionToInstallIndex.Value = ghost.Jonctions.IndexOf(ghost.Jonctions.Find(s => s.PluggedTo() != null));
			SetRoomToInstallIndex(ghost.Jonctions[GhostJunctionToInstallIndex.Value].PluggedTo().RefRoom as RoomController);
			SetDataToInstallIndex(ghost.RoomData);
			JunctionToInstallIndex.Value = RoomToInstall.Jonctions.IndexOf(ghost.Jonctions[GhostJunctionToInstallIndex.Value].PluggedTo());

			// 0 leaves the idle state, so AvailableButton switches to Cancel and Resume.
			InstallProgression.Value = 0;
			DestroyGhosts();
			CalranexHaveToBeInitialize.Value = true;
			ControllerChar character = Singleton<GlobalRef>.Access.SelectedChar;
			// The Construct action is started straight away on the currently selected character.
			SetStateByIndex(character, (int)ConstructionState.Construct).Invoke();
			Singleton<MELRONIA.Dialogues>.Access.ValidationDialogue(character, SKILL.INFORMATIC);
		}
		#endregion
		[Button]
		public void ShizzDebug(float value)
		{
			Debug.Log(UtilityClass.Clamp0360(value));
		}
	}
}
