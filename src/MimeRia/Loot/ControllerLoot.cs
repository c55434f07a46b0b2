/*
 * Represents a lootable container holding either a resource bundle or a 24-slot item inventory,
 * chosen by MODELOOT. LootManager creates it through the two-argument Initialization, which stores
 * the contents and toggles the matching visual. On loaded games the override Initialization
 * restores the model, inventory, resources and opened pose that Save wrote. AvailableButton picks
 * action index 0 (collect resources, then destroy the loot) or 1 (open the inventory panel) for
 * PossibleActionByIndex. Hover handlers show a delayed tooltip when an item loot is empty.
 */
using DG.Tweening;
using EasyButtons;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Camera;
using MimeRia.Character;
using MimeRia.Engine;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.Localization;

namespace MimeRia.Loot
{
	public class ControllerLoot : ControllerInteractable
	{
		#region PUBLIC VARIABLES
		/// <summary>
		/// Resource amounts granted when a resource loot is searched; the two-argument
		/// Initialization replaces the whole dictionary.
		/// </summary>
		public Dictionary<RESSOURCES, float> Ressources = new Dictionary<RESSOURCES, float>();
		public float lootDuration = 20.0f;


		public GameObject Ressource, ITEM_TOOL, ITEM_CONSOMABLE, Medical;
		public Transform OpenedDoorTool, OpenedDoorConso, OpenedDoorMedic;
		public CustomBool InventoryLoot;
		public CustomBool HasOpened;
		public enum MODELOOT { RESSOURCE, TOOL, CONSO, MEDIC }
		public MODELOOT Model;
		#endregion

		#region PRIVATE VARIABLES
		[SerializeField] private LocalizedString InspectLoot;
		public bool PlayerInitialLoot = false;
		#endregion

		public void Initialization(Dictionary<RESSOURCES, float> ressourceQuantity, MODELOOT model)
        {
			Ressources = ressourceQuantity;
			InventoryLoot.Value = model == MODELOOT.RESSOURCE;
			Model = model;
			RefreshAsset();
		}

		/// <summary>
		/// Exactly one of the four visuals is active, matching Model.
		/// </summary>
		private void RefreshAsset()
        {
			Ressource.SetActive(Model == MODELOOT.RESSOURCE);
			ITEM_TOOL.SetActive(Model == MODELOOT.TOOL);
			ITEM_CONSOMABLE.SetActive(Model == MODELOOT.CONSO);
			Medical.SetActive(Model == MODELOOT.MEDIC);
		}

		public override void Save(DataManager dataManager)
		{
			base.Save(dataManager);
			SaveSerializedField(Ressources);
			SaveProperty(Model, "Model");
			// The inventory is saved as (item, count) pairs in slot order, and only when slots
			// exist; Initialization reads them back by the same index.
			if (Inventory.Slots.Count > 0)
			{
				List<Tuple<ITEM, int>> inventoryData = new List<Tuple<ITEM, int>>();
				Inventory.Slots.ForEach(slot => inventoryData.Add(new Tuple<ITEM, int>(slot.CurrentItem.EnumName, slot.CurrentItem.Count)));
				SaveProperty(inventoryData, "inventaire");
			}
		}
		public override void Initialization(bool newGame, DataManager dataManager)
		{
            base.Initialization(newGame, dataManager);

			if (newGame && PlayerInitialLoot)
			{
                // Adds every resource whose INITIAL_QUANTITY key exists and is non-zero.
                // Dictionary.Add throws if the resource is already in Ressources, so Ressources
                // has to start without those keys.
                foreach (RESSOURCES ressource in Enum.GetValues(typeof(RESSOURCES)))
                {
					if ((EquilibrageManager.KeyExist("RESSOURCE_" + ressource.ToString() + "_INITIAL_QUANTITY")) && EquilibrageManager.Value<float>("RESSOURCE_" + ressource.ToString() + "_INITIAL_QUANTITY") != 0)
                    {
						Ressources.Add(ressource, EquilibrageManager.Value<float>("RESSOURCE_" + ressource.ToString() + "_INITIAL_QUANTITY"));
					}
				}
				HasOpened.Value = false;
			}

			if (!newGame)
			{
				Model = LoadProperty<MODELOOT>("Model");
				// Item loots get their 24 slots rebuilt before the saved contents are placed,
				// matching how LootManager creates them; resource loots add none here.
				if (Model != MODELOOT.RESSOURCE)
				{
					for (int i = 0; i < 24; i++)
						Inventory.Slots.Add(new InventorySlot(i, ITEM_SLOT.ANY));
				}
				if (Inventory.Slots.Count > 0)
				{
					var inventoryData = LoadProperty<List<Tuple<ITEM, int>>>("inventaire");
					// Indexes slots by saved position; entries past the 24th have no slot to go to.
					for (int i = 0; i < Mathf.Min(inventoryData.Count(), Inventory.Slots.Count); i++)
					{
						// A saved NOTHING entry becomes an empty Item, not an item of type
						// NOTHING.
						if (inventoryData[i].Item1 != ITEM.NOTHING)
							Inventory.Slots[i].CurrentItem = new Item(inventoryData[i].Item1, inventoryData[i].Item2);
						else
							Inventory.Slots[i].CurrentItem = new Item();

					}
				}
				LoadSerializedField(ref Ressources);
				// Replays the open animation with zero duration so the door loads already open.
				if (HasOpened.Value)
					PlayAnimationOpen(true);
				RefreshAsset();
			}

			StartCoroutine(ClampLootEntrance());
		}
		public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
		{
			List<ActionButton> actions = new List<ActionButton>();
			if (IsReserved.Value) return actions;

			// The label gets the localized LOOT_EMPTY suffix only for item loots whose slots are
			// all empty; TrueForAll is also true when there are no slots. The chosen state is 0
			// for a resource loot and 1 otherwise.
			actions.Add(new ActionButton(UtilityClass.Translate(InspectLoot) +
								((Model == MODELOOT.RESSOURCE ||
								!Inventory.Slots.TrueForAll(i => i.IsEmpty)) ? "" :
								" (" + LocalizationManager.Translate("MainUI", "LOOT_EMPTY") + ")"),
						character, actionTarget, () => (true),
						SetActionState: SetStateByIndex(character, Model == MODELOOT.RESSOURCE ? 0 : 1,
							selectedChar: false, loadingMode: false,
							position: -1, forceProgrammation: true), symbol: IconeManager.Icone(ICON.ICON_ACTION_SEARCH)));
				 
			return actions;
		}

		#region State
		public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
		{
			switch (index)
			{
				case 0: //Search
					return new CharAction(character, this,
					EnterTrigger: delegate ()
					{
						// Unity's overloaded == makes this true once the object is destroyed, so a
						// late trigger does nothing.
						if (this == null) return;

						// FTUE
						if (Ressources.ContainsKey(RESSOURCES.CARBON_NANOTUBE)) 
							Singleton<IAController>.Access.Unlock(IAController.TUTO.RESSOURCES);

						System.Text.StringBuilder text = new System.Text.StringBuilder("");
						// Credits the resources and lists them in the notification; clicking the
						// notification centers the camera on the searching character. The loot is
						// then removed from LootManager and destroyed, so it can be searched only
						// once.
						RessourceManager.AddRessource(Ressources);
						foreach (var ress in Ressources)
							text.AppendLine("+" + ress.Value.ToString() + " " + RessourceManager.Access.RessourceName(ress.Key));


						NotificationManager.Access.NewNotification(10, IconeManager.Icone(ICON.INVENTORY), null, () =>
						{
							CameraController.Access.CenterCamera(character.transform.position);
						}, "", text.ToString(), 0);

						LootManager.Access.RemoveElement(this);
						Destroy(gameObject); 
					},
					ExitTheTrigger: null,
					TriggerAction: null,
					autoExitAction: () => (true),
					ActionCanExit: null,
					CanEnterAction: null,
					animationName: "",
					AutoReservation: true,
					symbol: IconeManager.Icone(ICON.ICON_ACTION_SEARCH)).AddMoveToAndAlignTo();

				case 1: //Open
					// The action ends on its own once the loot panel is closed.
					return new CharAction(character, this,
					EnterTrigger: delegate ()
					{
						PannelManager.Access.OpenLootPanel(Inventory, character, 12);
						Singleton<IAController>.Access.Unlock(IAController.TUTO.INVENTORY);
						// Setting HasOpened makes Initialization replay the open pose after
						// loading.
						HasOpened.Value = true; PlayAnimationOpen();
					},
					ExitTheTrigger: null,
					TriggerAction: null,
					autoExitAction: () => (!PannelManager.Access.IsUILootInventory()),
					ActionCanExit: null,
					CanEnterAction: null,
					animationName: "",
					AutoReservation: true,
					symbol: IconeManager.Icone(ICON.ICON_ACTION_SEARCH)).AddMoveToAndAlignTo();
			}
			// Unknown indexes yield no actions.
			return new List<CharAction>();
		}
		private void PlayAnimationOpen(bool gameLoading = false)
        {
			switch (Model)
			{
				// The resource model has no door, so nothing animates.
				default:
					return;
				case MODELOOT.TOOL:
					// Each door rotates on one axis and keeps its other two current angles;
					// gameLoading uses a zero duration to snap to the end pose.
					OpenedDoorTool.DOLocalRotate(new Vector3(0, 
						OpenedDoorTool.localEulerAngles.y, OpenedDoorTool.localEulerAngles.z),
						gameLoading ? 0 : 1.5f).Play();
					break;
				case MODELOOT.CONSO:
					OpenedDoorConso.DOLocalRotate(new Vector3(OpenedDoorConso.localEulerAngles.x,
						-60, OpenedDoorConso.localEulerAngles.z),
						gameLoading ? 0 : 1.5f).Play();
					OpenedDoorConso.DOLocalMoveY(0.75f, gameLoading ? 0 : 1.5f).Play();
					break;
				case MODELOOT.MEDIC:
					OpenedDoorMedic.DOLocalRotate(new Vector3(-135,
						OpenedDoorMedic.localEulerAngles.y, OpenedDoorMedic.localEulerAngles.z),
						gameLoading ? 0 : 1.5f).Play();
					break;
			}
        }
		#endregion

		IEnumerator ClampLootEntrance()
		{
			// Samples after a one-second delay, then moves the entrance onto the nearest NavMesh
			// point within 2 units; a failure only logs.
			yield return new WaitForSeconds(1f);
			if (NavMesh.SamplePosition(Entrance.transform.position, out var hit, 2, NavMesh.AllAreas))
				_entrance.position = hit.position;
			else
				Debug.Log("Fail loot etrance clamp :  " + this.gameObject.name + " || sibbling number " + this.transform.GetSiblingIndex());
		}

		[Button]
		public void DebugClampLootEntrance(int distance)
		{
			if (NavMesh.SamplePosition(Entrance.transform.position, out var hit, distance, NavMesh.AllAreas))
				_entrance.position = hit.position; 
			else
				Debug.Log("Fail loot etrance clamp");

		}

		[Button]
		public void ClampPosition()
		{
			// The loot's own collider is off during the downward raycast from 100 units above, so
			// the ray lands on what is beneath the loot. The collider is restored afterwards.
			GetComponent<Collider>().enabled = false;
			if (Physics.Raycast(transform.position + new Vector3(0, 100, 0), Vector3.down, out var hit))
				transform.position = hit.point;
			GetComponent<Collider>().enabled = true;
		}

		#region INFOBULLE
		public void OnMouseEnter()
		{
			if(EventSystem.current.IsPointerOverGameObject()) return;

			this.InvokeActionWithDelay(() =>
			{
				ActiveLevel1();
			}, InfoBulleV2.TimingLevel1);

			this.InvokeActionWithDelay(() =>
			{
				ActiveLevel2();
			}, InfoBulleV2.TimingLevel2);
			
		}

		public void OnMouseExit()
		{
			InfoBulleV2.Access.ToggleBubble(false);
			// StopAllCoroutines halts every coroutine on this component, including
			// ClampLootEntrance if it is still waiting.
			StopAllCoroutines();
		}

		public void ActiveLevel1()
        {
			// The tooltip appears only for item loots with every slot empty; otherwise nothing is
			// shown.
			if (Model == MODELOOT.RESSOURCE || Inventory.Slots.Exists(i => !i.IsEmpty)) return;
			InfoBulleV2.Access.ClearInfobulle();
			InfoBulleV2.Access.AddNewLine(Color.white);

			InfoBulleV2.Access.AddCstShortText(() => " (" + LocalizationManager.Translate("MainUI", "LOOT_EMPTY") + ")",
				InfoBulleV2.FontType.GilroyBold,
				() => Color.white, false, false, false,
				false, false, 22);

			InfoBulleV2.Access.ToggleBubble(true);
		}

		public void ActiveLevel2()
        {
			// Both delay levels show the same content.
			ActiveLevel1();
		}
		#endregion
	}
}
