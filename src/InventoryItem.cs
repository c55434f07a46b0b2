/*
 * Drives one inventory slot in the UI: it draws the slot's item, shows a tooltip, and turns
 * pointer input into item drags between slots. Pressing a non-empty slot spawns a drag ghost.
 * Dragging moves the ghost with the mouse or, with no ghost, forwards the event to the enclosing
 * ScrollRect. Dropping on another widget merges equal stacks or swaps items through
 * Inventory.MoveItemToAnotherInventory, then both widgets redraw. Initialize must run before any
 * slot is read. In equipment mode the slot always comes from RefCharacter's inventory instead of
 * the inventory passed in.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using MimeRia.Character;
using TMPro;
public class InventoryItem : ToolTipsUI, IPointerDownHandler, IPointerClickHandler, IPointerExitHandler, IPointerUpHandler, IDragHandler, IDropHandler, IBeginDragHandler, IEndDragHandler
{
    #region variable
    /// <summary>
    /// When false, OnDrop accepts only items whose Type equals this widget's Type; when true, any
    /// item is accepted.
    /// </summary>
    public bool IsStorage = true;
    public int ItemIndex = -1;
    public ITEM_SLOT Type;
    public Color BorderColor;
    public Color TextColor;
    public bool IsDragging;
    public bool IsEquipementInventory = false;
    public UnityAction<InventoryItem> OnBeginDragEvent;
    public UnityAction<InventoryItem> OnDoubleClick;
    public UnityAction OnEndDragEvent;
    public GameObject ItemDrag;
    public GameObject DefaultIcon;
    public ItemDragColor OnDropColor;
    public Image Border;
    public Image Icon;
    public Image CountBackground;
    public TextMeshProUGUI CountText;
    /// <summary>
    /// Blocks every pointer handler and greys the icon in UpdateUI; MoveItem swaps this flag along
    /// with the items.
    /// </summary>
    public bool DisableItem = false;
    public Transform RootParent;
    public ControllerChar RefCharacter;

    //Private
    private Inventory _inventory;
    /// <summary>
    /// The drag ghost exists from pointer-down until DestroyDrag. Handlers test it for null to tell
    /// an item drag from a scroll drag.
    /// </summary>
    private GameObject OnDragItem;
    private ScrollRect ScrollRect;
    private bool IsPointerDown;
    private InventoryStorage _inventoryStorage;
    public InventorySlot CurrentSlot
    {
        get
        {
            // Evaluated on each access, so the widget always reflects whatever slot is currently
            // at ItemIndex.
            return !IsEquipementInventory ? Inventory.Slots[ItemIndex] : RefCharacter.Inventory.Slots[ItemIndex];
        }
    }
    public Inventory Inventory
    {
        get
        {
            return !IsEquipementInventory ? _inventory : RefCharacter.Inventory;
        }
    }
    public bool IsEmpty
    {
        get
        {
            return CurrentSlot.CurrentItem.EnumName == ITEM.NONE;
        }
    }
    protected override float TimingLevel1
    {
        get
        {
            return 0f;
        }
    }
    protected override float TimingLevel2
    {
        get
        {
            return 0f;
        }
    }
    #endregion

    #region init
    public void Initialize(Inventory inventory, int itemIndex, Transform parent, InventoryStorage inventoryStorage, UnityAction<InventoryItem> onBeginDragEvent, UnityAction onEndDragEvent, UnityAction<InventoryItem> onDoubleClick = null, bool isEquipment = false, ControllerChar controller = null)
    {
        RefCharacter = controller;
        IsEquipementInventory = isEquipment;
        OnBeginDragEvent = onBeginDragEvent;
        OnEndDragEvent = onEndDragEvent;
        OnDoubleClick = onDoubleClick;
        RootParent = parent;
        ItemIndex = itemIndex;
        _inventory = inventory;
        _inventoryStorage = inventoryStorage;
    }
    protected override void Start()
    {
        base.Start();
        // Null when the widget is not inside a ScrollRect; the forwarding calls use ?. to cover
        // that case.
        ScrollRect = GetComponentInParent<ScrollRect>();
        CountBackground.color = BorderColor;
        CountText.color = TextColor;
    }
    protected void OnDestroy()
    {
        IsPointerDown = false;
        IsDragging = false;
        // Stops a pending WaitForEndDrag, so its delayed callback does not fire after destruction.
        StopAllCoroutines();
    }
    #endregion

    #region action
    public void OnPointerDown(PointerEventData eventData)
    {
        // Ignores disabled widgets, and repeated clicks that arrive while a ghost already exists.
        if (DisableItem || (eventData.clickCount > 0 && OnDragItem != null))
            return;

        if (IsEmpty == false)
        {
            IsPointerDown = true;
            OnDragItem = Instantiate(ItemDrag);
            EventSystem.current.SetSelectedGameObject(OnDragItem);
            // IsDragging is only set after this call, so unless it is left over from an earlier
            // press, this call takes the ScrollRect branch. The ghost is parented and styled when
            // the event system raises OnBeginDrag once the pointer moves.
            OnBeginDrag(new PointerEventData(EventSystem.current));
            IsDragging = true;
        }
    }

    public override void ActiveLevel1()
    {
        infobulle.ClearInfobulle();
        infobulle.GetComponent<VerticalLayoutGroup>().spacing = 0;
        infobulle.AddNewLine(Color.white, false, false, true);
        infobulle.AddNewImage(CurrentSlot.CurrentItem.Icon, Color.white, 40f, 40f);
        infobulle.AddHorizontalSpace(3);
        // Name and description are passed as delegates, so they are read from CurrentSlot when
        // invoked rather than now.
        infobulle.AddCstShortText(() => CurrentSlot.CurrentItem.Name, InfoBulleV2.FontType.GilroyBold, () => Color.white, true, false, false, false, false, 24);
        infobulle.AddVerticalSpace(8);
        infobulle.AddLongText(() => { return CurrentSlot.CurrentItem.Description; }, Color.white, true, 410, false, false, false, 21.5f);
    }
    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (DisableItem)
            return;

        if (eventData.dragging)
        {
            InventoryItem item = eventData.pointerDrag.GetComponentInParent<InventoryItem>();
            if (item != null)
            {
                // Turns the drop highlight white when the dragged item's Type fits this slot or
                // the slot accepts ANY.
                if (item.CurrentSlot.CurrentItem.Type == CurrentSlot.Type || CurrentSlot.Type == ITEM_SLOT.ANY)
                    OnDropColor.SetColorWhite();
            }
        }

        // Empty slots skip the base call, so they show no tooltip.
        if (CurrentSlot.IsEmpty)
            return;

        base.OnPointerEnter(eventData);
    }
    public override void OnPointerExit(PointerEventData eventData)
    {
        if (DisableItem)
            return;

        if (eventData.dragging)
        {
            InventoryItem item = eventData.pointerDrag.GetComponentInParent<InventoryItem>();
            if (item != null)
            {
                // On leaving, an ANY slot's highlight is cleared, and a slot matching the dragged
                // item's Type is set back to yellow.
                if (CurrentSlot.Type == ITEM_SLOT.ANY)
                    OnDropColor.SetColorNone();
                if (item.CurrentSlot.CurrentItem.Type == CurrentSlot.Type)
                    OnDropColor.SetColorYellow();
            }
        }

        if (CurrentSlot.IsEmpty)
            return;

        base.OnPointerExit(eventData);

        // A press that never produced a ghost is cancelled when the pointer leaves.
        if (OnDragItem == null && IsPointerDown)
        {
            StopAllCoroutines();
            IsDragging = false;
        }
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        if (DisableItem)
            return;

        if (eventData.clickCount == 2)
        {
            infobulle.ToggleBubble(false);
            OnDoubleClick?.Invoke(this);
        }
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        if (DisableItem)
            return;

        DestroyDrag();

        // Flags are cleared after 0.05 s of unscaled time, so handlers raised later for the same
        // release, such as OnDrop checking IsDragging, still see them set. The real-time wait also
        // runs when Time.timeScale is 0.
        StartCoroutine(WaitForEndDrag());
    }
    private System.Collections.IEnumerator WaitForEndDrag()
    {
        yield return new WaitForSecondsRealtime(.05f);
        IsPointerDown = false;
        IsDragging = false;
        OnEndDragEvent?.Invoke();
    }

    public void UpdateUI()
    {
        if (CurrentSlot.CurrentItem.EnumName != ITEM.NONE)
        {
            Icon.sprite = CurrentSlot.CurrentItem.Icon;
            Icon.color = (Color)UtilityClass.HexColor(255, 255, 255, 255);
        }
        else
        {
            Icon.sprite = null;
            Icon.color = (Color)UtilityClass.HexColor(255, 255, 255, 0);
        }

        // The badge appears only for stacks above one, and the text reads count over maximum, such
        // as 3/5.
        CountBackground.gameObject.SetActive(CurrentSlot.CurrentItem.Count > 1 && CurrentSlot.CurrentItem.EnumName is not ITEM.NONE);
        CountText.text = CurrentSlot.CurrentItem.Count + "/" + CurrentSlot.CurrentItem.MaxCount;
        DefaultIcon.SetActive(IsEmpty);
        if (IsEmpty)
        {
            Icon.sprite = null;
            Icon.color = (Color)UtilityClass.HexColor(255, 255, 255, 0);
        }
        else
        {
            Icon.sprite = CurrentSlot.CurrentItem.Icon;
            Icon.color = (Color)UtilityClass.HexColor(255, 255, 255, 255);
        }
        // Applied after the icon is set, so disabled non-empty slots outside equipment mode end up
        // dark grey.
        if (DisableItem && !IsEmpty && !IsEquipementInventory)
            Icon.color = (Color)UtilityClass.HexColor(50, 50, 50, 255);
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (DisableItem && eventData.clickCount > 0 && OnDragItem != null)
            return;
        if (IsDragging && OnDragItem != null)
        {
            // Reparenting to RootParent and moving the ghost last makes it draw above the slots.
            // Turning off raycastTarget keeps it from hiding the widget under the pointer, which
            // must receive OnDrop.
            OnDragItem.transform.SetParent(RootParent);
            OnDragItem.transform.SetAsLastSibling();
            OnDragItem.GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1.2f);
            OnDragItem.GetComponent<Image>().sprite = Icon.sprite;
            OnDragItem.GetComponent<Image>().raycastTarget = false;
            OnBeginDragEvent?.Invoke(this);
        }
        else
        {
            ScrollRect?.OnBeginDrag(eventData);
        }
    }
    public void OnDrag(PointerEventData eventData)
    {
        if (DisableItem)
            return;

        if (IsDragging && OnDragItem != null)
        {
            OnDragItem.transform.position = Input.mousePosition;
        }
        else
        {
            ScrollRect?.OnDrag(eventData);
        }
    }
    public void OnDrop(PointerEventData eventData)
    {
        if (DisableItem)
            return;

        // Unlike the hover handlers, this reads InventoryItem from pointerDrag itself, not from
        // its parents.
        InventoryItem item = eventData.pointerDrag.GetComponent<InventoryItem>();
        if (item == null || item.IsEmpty)
            return;

        if (item.IsDragging && item.OnDragItem != null)
        {
            if (IsStorage == false)
            {
                if (Type == item.CurrentSlot.CurrentItem.Type)
                    MoveItem(item);
            }
            else
                MoveItem(item);

            OnDropColor.SetColorNone();
        }
    }
    private void MoveItem(InventoryItem item)
    {
        if (item == this)
        {
            item.DestroyDrag();
            return;
        }
        // Equal items merge by editing counts directly; unlike the swap branch, no OnAdd or
        // OnRemove hook runs here.
        if (item.CurrentSlot.CurrentItem.EnumName == CurrentSlot.CurrentItem.EnumName)
        {
            // Uses the source's MaxCount. With a maximum of 5, dropping a source of 4 onto a
            // target of 3 makes 7, so the target fills to 5 and 2 stay in the source. If the sum
            // fits, the target takes everything and the source becomes an empty Item.
            if (item.CurrentSlot.CurrentItem.Count + CurrentSlot.CurrentItem.Count > item.CurrentSlot.CurrentItem.MaxCount)
            {
                int i = item.CurrentSlot.CurrentItem.Count + CurrentSlot.CurrentItem.Count;
                item.CurrentSlot.CurrentItem.Count = i - CurrentSlot.CurrentItem.MaxCount;
                CurrentSlot.CurrentItem.Count = item.CurrentSlot.CurrentItem.MaxCount;
            }
            else
            {
                CurrentSlot.CurrentItem.Count += item.CurrentSlot.CurrentItem.Count;
                item.CurrentSlot.CurrentItem = new Item();
            }
        }
        else
        {
            // Different items swap through the inventory model, which runs both sides' item hooks;
            // DisableItem travels with the items.
            Inventory.MoveItemToAnotherInventory(item.Inventory, item.CurrentSlot, Inventory, CurrentSlot);
            (item.DisableItem, DisableItem) = (DisableItem, item.DisableItem);
        }
        DefaultIcon.SetActive(false);
        // Icons are swapped here first; the UpdateUI calls below then reload both from their
        // slots.
        Sprite sprite = Icon.sprite;
        Icon.sprite = item.Icon.sprite;
        Icon.color = (Color)UtilityClass.HexColor(255, 255, 255, 255);

        if (item.IsEmpty)
        {
            item.DefaultIcon.SetActive(true);
            item.Icon.sprite = null;
            item.Icon.color = (Color)UtilityClass.HexColor(255, 255, 255, 0);
        }
        else
        {
            item.DefaultIcon.SetActive(false);
            item.Icon.sprite = sprite;
            item.Icon.color = (Color)UtilityClass.HexColor(255, 255, 255, 255);
        }
        UpdateUI();
        item.UpdateUI();
        // Lets the owning storage refresh anything that depends on the contents.
        _inventoryStorage?.OnUpdateUIEvent?.Invoke();
        item.DestroyDrag();
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        if (DisableItem)
            return;
        
        // Ends an item drag by removing the ghost, or otherwise hands the end of a scroll drag to
        // the ScrollRect. OnEndDragEvent is raised in both cases.
        if (IsDragging && OnDragItem != null)
        {
            DestroyDrag();
        }
        else
        {
            ScrollRect?.OnEndDrag(eventData);
        }
        OnEndDragEvent?.Invoke();
    }
    public void DestroyDrag()
    {
        if (OnDragItem != null)
            Destroy(OnDragItem);
    }
    #endregion
}
