/*
 * Builds one toggle button per entry of DataManager.CharData in the same order, so a button's
 * index in portraits is its character's index. It counts selections. At three, unselected buttons
 * are greyed out and stop receiving raycasts; deselecting one of the three restores them. Each
 * change raises an event carrying that character's CharDesignData.
 */
using UnityEngine.Events;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIStep2SelectionButton : MonoBehaviour
{
    public GameObject PortraitPrefab;
    public int NumberOfPortraitsToSelect => Singleton<DataManager>.Access.CharData.Count;
    public int SelectedPortrait;
    public UnityEvent<MimeRia.Character.CharDesignData> OnSelectionAction;
    public UnityEvent<MimeRia.Character.CharDesignData> OnUnSelectionAction;
    private List<UI_Menu_BTN_Controller> portraits = new();
    private void Start()
    {
        for (int i = 0; i < Singleton<DataManager>.Access.CharData.Count; i++)
        {
            UI_Menu_BTN_Controller element = Instantiate(PortraitPrefab, transform).GetComponent<UI_Menu_BTN_Controller>();
            // Assumes the sixth Image in the prefab's hierarchy (index 5) is the portrait image;
            // reordering the prefab's images puts the sprite on a different one.
            element.GetComponentsInChildren<Image>()[5].sprite = Singleton<DataManager>.Access.CharData[i].CharSO.CharacterSpritePortrait;
            element.Do(a =>
            {
                a.OnSelected.AddListener(OnSelected);
                a.OnUnSelected.AddListener(OnUnSelected);
            });
            portraits.Add(element);
        }
    }
    public void OnSelected(UI_Menu_BTN_Controller button)
    {
        // The count is raised before the check, so the third pick is the one that locks the
        // remaining buttons.
        SelectedPortrait++;
        if (SelectedPortrait == 3)
            portraits.ForEach(p =>
            {
                if (!p.IsSelected)
                {
                    p.GetComponent<Image>().raycastTarget = false;
                    p.GetComponentsInChildren<Image>()[5].color = Color.gray;
                }
            });
        // The button's position in portraits gives the matching CharData index, relying on the
        // creation order used in Start.
        OnSelectionAction?.Invoke(Singleton<DataManager>.Access.CharData[portraits.FindIndex(b => b == button)].CharSO);
    }
    public void OnUnSelected(UI_Menu_BTN_Controller button)
    {
        // The check happens before the decrement, so only leaving the full state unlocks buttons:
        // for example, 3 selected triggers the unlock, then the count drops to 2.
        if (SelectedPortrait == 3)
            portraits.ForEach(p =>
            {
                if (!p.IsSelected)
                {
                    p.GetComponent<Image>().raycastTarget = true;
                    p.GetComponentsInChildren<Image>()[5].color = Color.white;
                }
            });
        SelectedPortrait--;
        OnUnSelectionAction?.Invoke(Singleton<DataManager>.Access.CharData[portraits.FindIndex(b => b == button)].CharSO);
    }
}
