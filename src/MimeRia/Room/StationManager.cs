/*
 * Holds the station's room prefabs, room data, interactables, installed rooms and storage
 * inventory, and saves and restores them. Initialization first collects the rooms already under
 * this object and adds storage slots. On a loaded game it fills slots from the saved item list and
 * instantiates saved rooms from two parallel index lists. After a delay it installs those rooms,
 * then after a further delay refreshes pathfinding. Save writes the three keys Initialization
 * reads, so keys and index order must stay in step.
 */
using System;
using System.Linq;

using System.Collections.Generic;

using UnityEngine;
using MimeRia.Character;
using MimeRia.Engine;


namespace MimeRia.Room
{
	/// <summary>
	/// StationManager is a Singleton of the Station.
	/// It stocks the RoomsPrefabs that can be installed.
	/// </summary>
	public class StationManager : Singleton<StationManager>
	{
		[InspectorLabel("Station")] public List<GameObject> RoomPrefabs;
		[InspectorLabel("Station")] public List<ModelRoom> RoomDatas;
		[InspectorLabel("Station")] public List<GameObject> Interactables;
		[InspectorLabel("Station")] public List<RoomController> InstalledRooms;

		[InspectorLabel("Station")] public Inventory Inventory;
		[InspectorLabel("Station")] public ControllerGenerator RefReactor;
		[InspectorLabel("Station")] public ControllerConstructor RefConstructor;

		public Action OnNewEngineInstallation, OnNewUpgradeInstallation; // controllerEngine constructed

		// Return the next type of interactable wanted
		public ControllerInteractable GetInteractable(INTERACTABLE type)
		{
			if (!Interactables.Exists(i => i.GetComponent<ControllerInteractable>().Kind == type))
			{
				return null;
			}

			return Interactables.First(i => i.GetComponent<ControllerInteractable>().Kind == type).GetComponent<ControllerInteractable>();
		}
		/// <summary>
		/// Rebuilt from every installed room on each access. IsEngineInstalled rejects NONE, so it
		/// is false for NONE; GetEngineInstalled throws through First when nothing matches, so
		/// check IsEngineInstalled first.
		/// </summary>
		public List<ControllerEngine> AllInstalledEngine => InstalledRooms.SelectMany(s => s.AllInstalledEngine).ToList();
		public bool IsEngineInstalled(INTERACTABLE type) => AllInstalledEngine.Exists(a => a.Kind == type && a.Kind != INTERACTABLE.NONE);
		public ControllerEngine GetEngineInstalled(INTERACTABLE type) => AllInstalledEngine.First(a => a.Kind == type && a.Kind != INTERACTABLE.NONE);

		public override void Initialization(bool newGame, DataManager dataManager)
		{
			base.Initialization(newGame, dataManager);

			InstalledRooms = GetComponentsInChildren<RoomController>().ToList();

			// Saved entries are restored by slot index; entries past the last slot have no slot to
			// go to.
			// Universal (ANY) slots: the station's storage takes any item (Inventory.AddItem and
			// CanAddItems look for ANY slots).
			for (int i = 0; i < 66; i++) // CAREFULLl
			{
				Inventory.Slots.Add(new InventorySlot(i, ITEM_SLOT.ANY));
			}

			if (!newGame)
			{
				if (Inventory.Slots.Count > 0)
				{
					var inventory = LoadProperty<List<Tuple<ITEM, int>>>("inventaire");

					// Copies only up to the shorter of the saved list and the slot list; NONE
					// entries leave their slot empty.
					for (int i = 0; i < Mathf.Min(inventory.Count(), Inventory.Slots.Count); i++)
					{
						if (inventory[i].Item1 != ITEM.NONE)
						{
							Inventory.Slots[i].CurrentItem = new Item(inventory[i].Item1, inventory[i].Item2);
						}
					}
				}

				var roomPrefabIndex = LoadProperty<List<int>>("roomPrefabIndex");
				var roomDataIndex = LoadProperty<List<int>>("roomDataIndex");

				// Entry 0 is not instantiated: loading starts at index 1 and appends after the
				// rooms already found among the children, reading prefab and data at the same
				// position.
				for (int i = 1; i < roomPrefabIndex.Count(); i++)
				{

					RoomController rc = Instantiate(RoomPrefabs[roomPrefabIndex[i]], transform).GetComponent<RoomController>();
					rc.RoomData = RoomDatas[roomDataIndex[i]];
					InstalledRooms.Add(rc);
				}


				this.InstructionWithDelay(2,
				() =>
				{
					// Also starts at 1; each room's plugged junctions have decoration switched off
					// on both sides before the room is installed with its RoomData.
					for (int i = 1; i < InstalledRooms.Count(); i++)
					{
						foreach (var roomJonction in InstalledRooms[i].Jonctions.FindAll(s => s.PluggedTo() != null))
						{
							roomJonction.SwitchDeroration(false);
							roomJonction.PluggedTo().SwitchDeroration(false);
						}

						InstalledRooms[i].InstallRoom(InstalledRooms[i].RoomData);
					}

					this.InstructionWithDelay(10, () =>
					{
						Singleton<PathfindingManager>.Access.RefreshBothRoofAndInside();
					});
				});
			}
		}

		public override void Save(DataManager dataManager)
		{
			base.Save(dataManager);

			if (Inventory.Slots.Count > 0)
			{
				List<Tuple<ITEM, int>> inventoryData = new List<Tuple<ITEM, int>>();
				Inventory.Slots.ForEach((slot) => inventoryData.Add(new Tuple<ITEM, int>(slot.CurrentItem.EnumName, slot.CurrentItem.Count)));
				SaveProperty(inventoryData, "inventaire");
			}

			// Takes the first prefab whose name is contained in the room's name, so an instance
			// named 'Hub(Clone)' matches 'Hub'; list order decides when one prefab name contains
			// another.
			SaveProperty(InstalledRooms.Select(r => RoomPrefabs.IndexOf(RoomPrefabs.Find(s => r.name.Contains(s.name)))).ToList(), "roomPrefabIndex");
			SaveProperty(InstalledRooms.Select(r => RoomDatas.IndexOf(r.RoomData)).ToList(), "roomDataIndex");
		}
	}
}
