/*
 * Builds one collapsible armory tab. Initialize stores the items, the click callback and the
 * panel, destroys any item rows from an earlier call, then spawns one ArmoryItemPrefab row per
 * item under Content. Pointer enter and exit go through Refresh to recolor the background, title
 * and arrow. On exit the tab stays highlighted only while the panel's CurrentTab is this tab.
 * Initialize must run before any pointer exit or click, because those read Controller and OnClick.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class ArmoryCategoryPrefab : MonoBehaviour
{
    public TMP_Text Title;
    public Image Background;
    public ScrollRect ScrollView;
    public RectTransform Arrow;
    
    public Color Base, Hover;
    public Transform Content;
    public GameObject ArmoryItemPrefab;

    public List<GameObject> ItemsPrefabs = new List<GameObject>();
    public List<Item> Items = new List<Item>();
    public UnityEngine.Events.UnityAction<ArmoryCategoryPrefab> OnClick;

    private ArmoryPanelManager Controller;

    public void RotateArrow(bool rotate)
    {
        // True turns the arrow 90 degrees around z; false puts it back to 0.
        Arrow.localEulerAngles = rotate ? new Vector3(0, 0, 90) : new Vector3(0, 0, 0);
    }

    public void OnPointerEnter()
    {
        Refresh(true, true);
    }

    public void OnPointerExit()
    {
        Refresh(Controller.CurrentTab == this);
    }

    public void Refresh(bool active, bool hover = false)
    {
        // Inactive tabs get a fixed dark grey. Active tabs get Hover when hover is true, otherwise
        // Base. OnPointerEnter always passes active true, so even an inactive tab lights up while
        // hovered.
        Background.color = active ? hover ? Hover : Base : UtilityClass.HexToColor("2f2f2f");
        Title.color = active ? Color.black : EquilibrageManager.GetColor(COLOR.GRIS_SOURIS);
        Arrow.GetComponent<Image>().color = active ? Color.black : EquilibrageManager.GetColor(COLOR.GRIS_SOURIS);
    }


    public void Initialize(List<Item> items, UnityEngine.Events.UnityAction<ArmoryCategoryPrefab> onClick, ArmoryPanelManager armoryPanel)
    {
        Controller = armoryPanel;
        OnClick = onClick;
        Items = items;

        // Old rows are destroyed first, so calling Initialize again replaces the list instead of
        // adding to it.
        ItemsPrefabs.ForEach(i => Destroy(i));
        ItemsPrefabs.Clear();

        foreach(Item item in items)
        {
            GameObject tmp = Instantiate(ArmoryItemPrefab, Content);
            tmp.GetComponent<ArmoryItemPrefab>().Initialize(item, armoryPanel);
            ItemsPrefabs.Add(tmp);
        }
    }

    public void ToggleAllItem(bool active)
    {
        // Used to lock or unlock every row; ArmoryItemPrefab ignores clicks while interactable is
        // false.
        ItemsPrefabs.ForEach(i => i.GetComponent<ArmoryItemPrefab>().interactable = active);
    }

    public void ToggleScrollBar(bool active)
    {
        ScrollView.enabled = active;
    }

    public void OnPointerClick()
    {
        OnClick.Invoke(this);
    }
}
