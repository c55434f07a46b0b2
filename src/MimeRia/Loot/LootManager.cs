/*
 * Spawns all loot at scene setup from a single prefab, using up a shared pool of candidate
 * positions so no two loots share a spot. First, for each rarity, it creates resource loots whose
 * contents are drawn from balancing keys. Then, for each item type except NOTHING, it creates item
 * loots whose 24 slots are filled with distinct random items at full stack.
 */
using EasyButtons;
using System;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Engine;
using UnityEngine;

namespace MimeRia.Loot
{
	public class LootManager : InstanceManager<ControllerLoot, LootManager>
	{
		#region DELEGATE-EVENT
		public UtilityClass.VoidEvent OnLootOpen;
		public Action<ControllerLoot> OnLootOpenWithData;
        #endregion

        #region PUBLIC VARIABLES
        public int NbLootedLoot { get { return LootedLootCounter.Value; } }

		public CustomInt LootedLootCounter;
		#endregion

		#region PRIVATE VARIABLES

		#endregion

		#region OVERRIDES
		public override void SpawnElements()
		{
			// A copy of the prefab's candidate positions; each spawn removes the position it uses.
			List<Transform> tempRef = new List<Transform>(Instances[0].PossiblePositions);
			List<string> lootRarity = new List<string>() { "COMMON", "RARE", "SUPER_RARE" };

			foreach(string rarity in lootRarity)
			{
				// The instance count is drawn once per rarity, before the loop.
				int nbInstance = EquilibrageManager.RandomInt("LOOT_RESSOURCE_"+rarity+"_NB_INSTANCE");
				for(int i = 0; i < nbInstance; i++)
				{
					Transform selected = tempRef[UnityEngine.Random.Range(0, tempRef.Count)];
					tempRef.Remove(selected);
					ControllerLoot loot = Spawn(Instances[0], selected.position, selected.eulerAngles);

					int numberDifferentRessource = EquilibrageManager.RandomInt("LOOT_RESSOURCE_" + rarity + "_NUMBER_RANDOM");
					int qty = EquilibrageManager.RandomInt("LOOT_RESSOURCE_" + rarity + "_QUANTITY");

					int[] posChooseRessource = UtilityClass.UniqueRandomArray(1, 4, numberDifferentRessource);

					Dictionary<RESSOURCES, float> currentLootRessource = new Dictionary<RESSOURCES, float>();
					for (int j = 0; j < numberDifferentRessource; j++)
					{
						// posChooseRessource supplies the suffix of each _RANDOM_ key. If two
						// chosen keys name the same resource, the later one overwrites the earlier
						// in the dictionary.
						RESSOURCES ressourceToAdd = EquilibrageManager.Value<RESSOURCES>("LOOT_RESSOURCE_" + rarity + "_RANDOM_"+ posChooseRessource[j]);
						// The total quantity is split evenly, divided by the resource's weight and
						// rounded up: qty 30, 3 resources and weight 2 give ceil(30 / 6) = 5.
						float ressourceToAddQuantity = Mathf.Ceil(qty / (numberDifferentRessource * EquilibrageManager.Value<float>("RESSOURCE_" + ressourceToAdd.ToString() + "_WEIGHT")));
						currentLootRessource[ressourceToAdd] = ressourceToAddQuantity;
					}

					loot.Initialization(currentLootRessource, ControllerLoot.MODELOOT.RESSOURCE);
				}
			}



			foreach (ITEM_TYPE TypeItem in ((ITEM_TYPE[])Enum.GetValues(typeof(ITEM_TYPE))).ToList().Where(item => item != ITEM_TYPE.NOTHING))
            {
				int nbItemInstance = EquilibrageManager.RandomInt("LOOT_ITEM_" + TypeItem.ToString() + "_NB_INSTANCE");
				for (int i = 0; i < nbItemInstance; i++)
				{
					Transform selected = tempRef[UnityEngine.Random.Range(0, tempRef.Count)];
					tempRef.Remove(selected);
					ControllerLoot loot = Spawn(Instances[0], selected.position, selected.eulerAngles);

					// The cast requires ITEM_TYPE values to line up numerically with MODELOOT.
					loot.Initialization(new Dictionary<RESSOURCES, float>(), (ControllerLoot.MODELOOT) TypeItem);

					// Slots are added here because Initialization does not create them for new
					// loots.
					for (int k = 0; k < 24; k++)
						loot.Inventory.Slots.Add(new InventorySlot(k, ITEM_SLOT.ANY));

					List<ITEM> itemPossibilities = (((ITEM[])Enum.GetValues(typeof(ITEM))).ToList().Where(item => ItemManager.ItemType(item) == TypeItem)).ToList();
					int nbItemQuantity = EquilibrageManager.RandomInt("LOOT_ITEM_" + TypeItem.ToString() + "_QUANTITY");
					// j indexes slots directly, so the drawn quantity must stay within 24. Each
					// pick is removed from the candidates, so once they run out the remaining
					// iterations change nothing.
					for (int j = 0; j < nbItemQuantity; j++)
					{
						if (itemPossibilities.Count != 0)
                        {
							ITEM takenFromPossibil = itemPossibilities[UnityEngine.Random.Range(0, itemPossibilities.Count())];
							loot.Inventory.Slots[j].CurrentItem = new Item(takenFromPossibil, 1);
							// The stack is set to the item's maximum right after creation.
							loot.Inventory.Slots[j].CurrentItem.Count = loot.Inventory.Slots[j].CurrentItem.MaxCount;
							itemPossibilities.Remove(takenFromPossibil);
						}
					}
				}
            }
		}
		#endregion
	}
}
