/*
 * Selectable item row. Initialize stores the item and panel and shows its icon and name; releasing
 * the pointer opens the panel's description view for that item.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class ArmoryItemPrefab : Selectable
{
    public Image Sprite;
    public TextMeshProUGUI Title;

    public ArmoryPanelManager ArmoryPanel;

    private Item Item;

    public void Initialize(Item item, ArmoryPanelManager armoryPanel)
    {
        Item = item;
        ArmoryPanel = armoryPanel;
        Sprite.sprite = item.Icon;
        Title.text = item.Name;
    }


    public override void OnPointerUp(PointerEventData eventData)
    {
        // Rows are made non-interactable through ToggleAllItem while a craft runs.
        if (!interactable) return;
        base.OnPointerUp(eventData);
        ArmoryPanel.ItemDescription.gameObject.SetActive(true);
        ArmoryPanel.ItemDescription.Initialize(Item);
    }
}
