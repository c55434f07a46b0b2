/*
 * Runs the station storage panel as a singleton around an InventoryStorage view. Start fills the
 * view from StationManager's inventory when no items exist yet. Initialize lets a caller supply
 * another inventory, limits and drag or double-click callbacks instead. While an item is dragged,
 * OnDragColorItems tints it by comparing slot types, and ResetDragColor clears the tint on all
 * items.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

using MimeRia.Character;
using MimeRia.Room;
public class StationStorageManager : Singleton<StationStorageManager>
{
	public InventoryStorage Inventory;

	public void ClosePanel()
	{
		Singleton<PannelManager>.Access.CloseCurrentPannel();
	}
	/// <summary>
	/// maxItems and emptySpaceMin go straight to InventoryStorage.Initialize, which defines what
	/// they mean.
	/// </summary>
	public void Initialize(Inventory inventory,Transform RootParent,int maxItems = 60, int emptySpaceMin = 12, UnityAction<InventoryItem> onBeginDragEvent = null, UnityAction onEndDragEvent = null, UnityAction<InventoryItem> onDoubleClick = null)
	{
		Inventory.Initialize(inventory, maxItems, emptySpaceMin,RootParent, onBeginDragEvent, onEndDragEvent,onDoubleClick);
	}

	protected override void Start()
	{
		base.Start();

		// An empty item list is the signal that no caller has initialised the view yet, so it
		// falls back to the station inventory.
		if (Inventory.Items.Count == 0)
		{
			Initialize(Singleton<StationManager>.Access.Inventory, Singleton<StationManager>.Access.transform);
		}
	}

	/// <summary>
	/// Each iteration recolours the dragged item rather than the slot it is tested against. Its
	/// final colour therefore comes from the last slot whose type differs: red when that slot needs
	/// a specific type, yellow when it accepts ITEM_SLOT.ANY.
	/// </summary>
	public void OnDragColorItems(InventoryItem currentItem)
	{
		for (int i = 0; i < Inventory.Items.Count; i++)
		{

			if (currentItem.CurrentSlot.CurrentItem.Type != Inventory.Items[i].CurrentSlot.Type && Inventory.Items[i].CurrentSlot.Type != ITEM_SLOT.ANY)
			{
				currentItem.OnDropColor.SetColorRed();

			}
			
			else if (currentItem.CurrentSlot.CurrentItem.Type != Inventory.Items[i].CurrentSlot.Type)
			{
				currentItem.OnDropColor.SetColorYellow();

			}			
		}
	}
	public void ResetDragColor()
	{
		for (int i = 0; i < Inventory.Items.Count; i++)
		{
			Inventory.Items[i].OnDropColor.SetColorNone();
		}
	}
}
