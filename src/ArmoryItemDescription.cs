/*
 * Drives the detail panel for one craftable item. Initialize picks the quantity: the table's count
 * while a craft runs, otherwise 1. Update then calls UpdateHUD every frame, which rebuilds the
 * resource and machine rows and switches buttons by the table's crafting state. Add and Remove
 * change Count and recompute TimeSpan as CraftLength × Count. StartCraft checks stock, inventory
 * space and prerequisites, subscribes OnCraftEnd to the table, locks all tab rows and hands the
 * order to the table. OnCraftEnd or StopCraft then unsubscribe and unlock.
 */
using System.Collections.Generic;
using MimeRia.Room;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ArmoryItemDescription : MonoBehaviour
{
    public TMP_Text ItemDescription;
    public GameObject BuffPrefab, MachinePrfab, MaterialPrefab;

    public TextMeshProUGUI TitleText, TypeText;
    public Image TypeIcon, ItemIcon;
    public TextMeshProUGUI TimeText;
    public Transform BuffTransform, MaterialTransform;

    public Image RequiredIcon;
    public Transform RequiredMachineTransform;

    public TextMeshProUGUI CountText;
    public Button AddButton, RemoveButton;

    public Button StartButton, StopButton;
    public Toggle AutoEquip;
    /// <summary>
    /// Resource and machine rows spawned by UpdateHUD; all are destroyed and rebuilt on every call.
    /// </summary>
    private List<GameObject> InstanciatedPrefabs = new List<GameObject>();
    /// <summary>
    /// Quantity ordered; RemoveCount keeps it at 1 or more.
    /// </summary>
    private int Count = 1;
    private System.TimeSpan TimeSpan;
    public Item Item;

    /// <summary>
    /// Every table access goes through the panel singleton, so the panel must exist while this
    /// component runs.
    /// </summary>
    CraftTableController Table => Singleton<ArmoryPanelManager>.Access.TableController;

    /// <summary>
    /// Return true 
    /// if ressources needed <= ressources in inventory
    /// and if place available in inventory
    /// </summary>
    public bool IsCraftable => Item.Craftable.Resources.TrueForAll(i => Singleton<RessourceManager>.Access.RessourceValue(i.Resource) >= i.Cost * Count)
                                && Singleton<StationManager>.Access.Inventory.CanAddItems(Item.EnumName, Count);

    public bool IsPrerequisitesComplete => Item.Craftable.IsPrerequisitesComplete;

    /// <summary>
    /// Reads only the Minutes and Seconds components of TimeSpan. The minutes word is cut to its
    /// first three characters and the seconds word to its first character. For example, 90 s gives
    /// "1" + three letters + " 30" + one letter.
    /// </summary>
    private string TimerSplit()
    {
        // Under one minute only seconds are shown; 45 s gives "45" followed by one letter.
        if (TimeSpan.Minutes == 0)
            return TimeSpan.Seconds.ToString() + LocalizationManager.Translate("MainUI", "UI_SECONDS").Remove(1);

        // Whole minutes drop the seconds part; 120 s gives "2", three letters and a trailing
        // space.
        if (TimeSpan.Seconds <= 0)
            return TimeSpan.Minutes.ToString() + LocalizationManager.Translate("MainUI", "UI_MINUTES").Remove(3) + " ";


        return TimeSpan.Minutes.ToString() + LocalizationManager.Translate("MainUI", "UI_MINUTES").Remove(3) + " " + TimeSpan.Seconds.ToString() + LocalizationManager.Translate("MainUI", "UI_SECONDS").Remove(1);
    }

    public void Initialize(Item item )
    {
        Item = item;
        // While a craft is running, TimeSpan is left alone because UpdateHUD reads the remaining
        // time from the table.
        if (Table.IsCrafting.Value)
        {
            Count = Table.NbItemToCraft.Value;
        }
        else
        {
            Count = 1;
            // Example: CraftLength 30 with Count 1 gives 30 s.
            TimeSpan = System.TimeSpan.FromSeconds(Item.Craftable.CraftLength * Count);
        }
        UpdateHUD();
    }

    private void Start()
    {
        
        // Listeners are added once here and removed in OnDestroy, so reopening the panel does not
        // stack them.
        StartButton.onClick.AddListener(StartCraft);
        StopButton.onClick.AddListener(StopCraft);
        AddButton.onClick.AddListener(AddCount);
        RemoveButton.onClick.AddListener(RemoveCount);
    }

    private void Update()
    {
        // Rebuilding every frame keeps stock colors, the timer and button states current while a
        // craft runs.
        UpdateHUD();
    }

    private void OnDestroy()
    {
        StartButton.onClick.RemoveListener(StartCraft);
        StopButton.onClick.RemoveListener(StopCraft);
        AddButton.onClick.RemoveListener(AddCount);
        RemoveButton.onClick.RemoveListener(RemoveCount);
    }

    /// <summary>
    /// Runs through the table's EndCraftCallback after StartCraft subscribed it. It unlocks the
    /// tabs only if the panel still exists, then posts a notification such as "Name x 3".
    /// </summary>
    private void OnCraftEnd()
    {
        if (Singleton<ArmoryPanelManager>.Access != null)
        {
            Singleton<ArmoryPanelManager>.Access.ToggleAllTabsItems(true);
            Singleton<ArmoryPanelManager>.Access.Refresh();
        }
        
        Singleton<NotificationManager>.Access.NewNotification(10, Item.Icon, null, null,
        "", Item.Name + " x " + Count.ToString());
        // Unsubscribes itself so a later craft does not call it twice, then resets the quantity
        // and timer to one item.
        Table.EndCraftCallback -= OnCraftEnd;
        Count = 1;
        TimeSpan = System.TimeSpan.FromSeconds(Item.Craftable.CraftLength * Count);
    }

    /// <summary>
    /// Cancels through the table, unlocks every tab row and drops the end callback, so no
    /// notification fires for the stopped craft.
    /// </summary>
    private void StopCraft()
    {
        Singleton<ArmoryPanelManager>.Access.TableController.StopCraft();
        Singleton<ArmoryPanelManager>.Access.ToggleAllTabsItems(true);
        Singleton<ArmoryPanelManager>.Access.Refresh();
        Table.EndCraftCallback -= OnCraftEnd;
    }

    private void AddCount()
    {

        
            // No upper bound is applied here; the Start button is disabled by IsCraftable once
            // stock or inventory space run short. Example: CraftLength 30 and Count 3 give 90 s.
            Count++;
            TimeSpan = System.TimeSpan.FromSeconds(Item.Craftable.CraftLength * Count);
        
    }

    private void RemoveCount()
    {
        // Keeps the quantity at 1 or more; the time is not recomputed when nothing changes.
        if (Count == 1)
            return;
        
            Count--;
            TimeSpan = System.TimeSpan.FromSeconds(Item.Craftable.CraftLength * Count);
    }

    public void StartCraft()
    {
        
        // Checked again here because StartCraft is public and does not depend on the button's
        // interactable state.
        if (IsCraftable && IsPrerequisitesComplete)
        {
            // Subscribed before the order is placed; OnCraftEnd and StopCraft remove it again.
            Table.EndCraftCallback += OnCraftEnd;
            // Locks every item row so no other item can be picked while this craft runs.
            Singleton<ArmoryPanelManager>.Access.ToggleAllTabsItems(false);
            Singleton<ArmoryPanelManager>.Access.Refresh();
            Table.NewCraft(Item.EnumName, Item.Craftable.CraftLength, Count);
            // The panel closes after a craft starts; the table now holds the craft state.
            Singleton<PannelManager>.Access.CloseCurrentPannel(false, true);
        }
    }

    

    public void UpdateHUD()
    {
        if (Table.IsCrafting.Value)
        {
            // While crafting, the timer shows the table's ItemLengthTime, read as seconds.
            TimeSpan = System.TimeSpan.FromSeconds(Table.ItemLengthTime.Value);
        }
        ItemDescription.text = Item.Description;

        TitleText.text = Item.Name;
        TypeText.text = Item.TypeName;
        ItemIcon.sprite = Item.Icon;
        TypeIcon.sprite = Item.TypeIcon();

        TimeText.text = TimerSplit();
        CountText.text = Count.ToString();

        

        // While crafting only Stop is visible; when idle, Start, Add and Remove are shown instead.
        StopButton.gameObject.SetActive(Table.IsCrafting.Value);
        StartButton.gameObject.SetActive(!Table.IsCrafting.Value);
        AddButton.gameObject.SetActive(!Table.IsCrafting.Value);
        RemoveButton.gameObject.SetActive(!Table.IsCrafting.Value);

        InstanciatedPrefabs.ForEach(i => Destroy(i));
        InstanciatedPrefabs.Clear();

        // Start is enabled only when stock, inventory space and prerequisites all pass for the
        // current Count.
        StartButton.interactable = IsCraftable && IsPrerequisitesComplete;

        Item.Craftable.Resources.ForEach(r =>
        {
            // Zero-cost resources get no row.
            if (r.Cost == 0)
                return;
            GameObject tmp = Instantiate(MaterialPrefab, MaterialTransform);
            float currentStock = Singleton<RessourceManager>.Access.RessourceByType(r.Resource).Amount.Value;
            // Green when stock covers Cost × Count, red otherwise. For example, cost 5, count 2
            // and stock 8 give a red "8/10".
            tmp.GetComponentInChildren<TextMeshProUGUI>().text = (r.Cost * Count) <= currentStock ?
                                                                 "<Color=\"green\">" + currentStock + "/" + (r.Cost * Count) + "</Color> " + Singleton<RessourceManager>.Access.RessourceName(r.Resource)
                                                                 : "<Color=\"red\">" + currentStock + "/" + (r.Cost * Count) + "</Color> " + Singleton<RessourceManager>.Access.RessourceName(r.Resource);
            tmp.GetComponentInChildren<Image>().sprite = IconeManager.IconeRessource(r.Resource);
            InstanciatedPrefabs.Add(tmp);
        });

        // Hides the whole machine section when every prerequisite is NONE, and also when the list
        // is empty, since TrueForAll on an empty list is true.
        RequiredMachineTransform.parent.gameObject.SetActive(
            !Item.Craftable.Prerequisites.TrueForAll(i => i == INTERACTABLE.NONE)
        );

        Item.Craftable.Prerequisites.ForEach(r =>
        {
            if (r != INTERACTABLE.NONE)
            {
                GameObject tmp = Instantiate(MachinePrfab, RequiredMachineTransform);
                // Each required machine shows as ready in green if StationManager reports it
                // installed, otherwise as not ready in red.
                tmp.GetComponentInChildren<TextMeshProUGUI>().text = Singleton<StationManager>.Access.GetInteractable(r).InteractableName + ": " + (Singleton<StationManager>.Access.IsEngineInstalled(r) ? ": <Color=\"green\">" + LocalizationManager.Translate("MainUI", "PANEL_ARMORY_READY") + "</Color>" : ": <Color=\"red\">" + LocalizationManager.Translate("MainUI", "PANEL_ARMORY_NOT_READY") + "</Color>");
                InstanciatedPrefabs.Add(tmp);
            }
        });
    }
}
