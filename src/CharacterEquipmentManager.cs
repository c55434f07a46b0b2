/*
 * Shows a character's two six-slot equipment sets, IVA and EVA, and switches between them with
 * toggle buttons and a sliding animation. In selected-controller mode it follows whichever
 * character CharacterManager has selected, refreshing on enable and on every selection change. In
 * the other mode it waits until Initialize supplies a controller, a root parent and callbacks.
 * During a drag it colours typed slots by whether they accept the dragged item, and it shows the
 * set that has a matching slot. A separate button slides the whole panel aside.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using MimeRia.Character;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.UI;

public class CharacterEquipmentManager : MonoBehaviour
{
    public bool DisableButtons;
    public bool DisableAnimation;
    public bool DisableItems;
    /// <summary>
    /// True tracks the globally selected character; false leaves setup to Initialize.
    /// </summary>
    public bool IsSelectedController = true;

    public ToggleButtonsEquipment IVAToggle;
    public ToggleButtonsEquipment EVAToggle;
    public CharacterEquipment IVA;
    public CharacterEquipment EVA;
    public TextMeshProUGUI Title;
    public Button ClosePannel;
    public RectTransform CharacterEquipementPanel;
    public GameObject ButtonOpenCharacterEquipementPanel;
    public Transform EVATranform;
    public Transform IVATranform;

    public ControllerChar Controller;

    [HideInInspector] public string Name = "";

    public bool IsEva { get; set; } = true;
    /// <summary>
    /// Starts true, so the first OpenEquipementPanel call slides the panel away.
    /// </summary>
    private bool IsCharacterEquipementPanelActive = true;
    public Inventory Inventory => Controller.Inventory;

    public Transform RootParent;

    public UnityAction<InventoryItem> OnBeginDragEvent;
    public UnityAction<InventoryItem> OnDoubleClick;
    public UnityAction OnEndDragEvent;

    /// <summary>
    /// In selected mode the slots receive whatever the callback fields currently hold, which is
    /// null unless assigned. The open-panel button is hidden when there is no panel to move or when
    /// buttons are disabled.
    /// </summary>
    private void OnEnable()
    {
        if (IsSelectedController == true)
        {
            RootParent = transform;

            UpdateEquipments(Controller, true);

            if (DisableItems == false)
            {
                UpdateToggles(CharacterManager.Access.GetSelectedCharacter().HasEvaSuite.Value);
            }
        }

        if (CharacterEquipementPanel == null || DisableButtons == true)
        {
            ButtonOpenCharacterEquipementPanel.SetActive(false);
        }

    }

    /// <summary>
    /// Does nothing in selected-controller mode. Otherwise it stores the callbacks and root before
    /// UpdateEquipments passes them to every slot.
    /// </summary>
    public void Initialize(ControllerChar controller, Transform rootParent, UnityAction<InventoryItem> onBeginDragEvent = null, UnityAction onEndDragEvent = null, UnityAction<InventoryItem> onDoubleClick = null)
    {
        if (IsSelectedController == false)
        {
            OnBeginDragEvent = onBeginDragEvent;
            OnEndDragEvent = onEndDragEvent;
            OnDoubleClick = onDoubleClick;
            RootParent = rootParent;
            Controller = controller;
            UpdateEquipments(Controller, true);
            UpdateToggles(Controller.HasEvaSuite.Value);
        }
    }

    /// <summary>
    /// Keeps the two toggles mutually exclusive, then slides the chosen set into view.
    /// </summary>
    public void UpdateToggles(bool isEva)
    {
        EVAToggle.isOn = isEva;
        EVAToggle.UpdateUI(isEva);
        IVAToggle.isOn = !isEva;
        IVAToggle.UpdateUI(!isEva);
        DoAnimation(isEva);
    }

    private void Start()
    {
        if (IsSelectedController == true)
        {
            CharacterManager.Access.OnNewCharacterSelection += UpdateEquipments;
        }
        ClosePannel.onClick.AddListener(OnClickButtonClose);
    }

    private void OnDestroy()
    {
        if (IsSelectedController == true)
        {
            CharacterManager.Access.OnNewCharacterSelection -= UpdateEquipments;
        }
        ClosePannel.onClick.RemoveListener(OnClickButtonClose);
    }

    private void OnClickButtonClose()
    {
        PannelManager.Access.CloseCurrentPannel();
    }

    /// <summary>
    /// In selected mode the controller argument is ignored and the selected character is read
    /// instead, so this same method also works as the selection-change handler. Both sets are
    /// rebuilt with the same character and callbacks.
    /// </summary>
    public void UpdateEquipments(ControllerChar controller, bool isSame)
    {
        var character = IsSelectedController == false ? controller : CharacterManager.Access.GetSelectedCharacter();

        Name = character.RefCharDesign.Stats.FirstName;

        Title.text = new LocalizedString("MainUI", "INVENTORY_CHARACTER_EQUIPMENT_TITLE").Translate(this);

        IVA.SetCharacter(this, character, false, RootParent, OnBeginDragEvent, OnEndDragEvent, OnDoubleClick, DisableItems);

        EVA.SetCharacter(this, character, true, RootParent, OnBeginDragEvent, OnEndDragEvent, OnDoubleClick, DisableItems);
    }

    /// <summary>
    /// The shown set moves to local x 0, and the other is parked at -350 for EVA or 350 for IVA.
    /// Both move together over half a second with snapping and ignore time scale.
    /// </summary>
    public void DoAnimation(bool isEva)
    {
        if (DisableAnimation == true)
        {
            return;
        }

        if (isEva)
        {
            DOTween.Sequence()
            .SetAutoKill(true)
            .SetUpdate(true)
            .Append(EVATranform.DOLocalMoveX(0, 0.5f, true))
            .Join(IVATranform.DOLocalMoveX(350, 0.5f, true))
            .Play();
        }
        else
        {
            DOTween.Sequence()
                  .SetAutoKill(true)
                  .SetUpdate(true)
                  .Append(EVATranform.DOLocalMoveX(-350, 0.5f, true))
                  .Join(IVATranform.DOLocalMoveX(0, 0.5f, true))
                  .Play();
        }
    }

    public void UpdateUI()
    {
        IVA.UpdateUIAll();
        EVA.UpdateUIAll();
    }

    /// <summary>
    /// Slides the panel to x -380 and at the same time tweens the parent's right offset to -380, so
    /// the parent shrinks with it; the reverse returns both to 0. The arrow is flipped around Y.
    /// </summary>
    public void OpenEquipementPanel(RectTransform Arrow)
    {
        if (IsCharacterEquipementPanelActive)
        {
            Arrow.rotation = Quaternion.Euler(0, 180, 0);
            IsCharacterEquipementPanelActive = false;
            DOTween.Sequence()
            .SetAutoKill(true)
            .SetUpdate(true)
            .Append(CharacterEquipementPanel.DOLocalMoveX(-380, 0.5f, true))
            .Join(DOTween.To(() => CharacterEquipementPanel.parent.GetComponent<RectTransform>().offsetMax,
                      x => CharacterEquipementPanel.parent.GetComponent<RectTransform>().offsetMax = x,
                      new Vector2(-380, CharacterEquipementPanel.parent.GetComponent<RectTransform>().offsetMax.y), 0.5f))
            .Play();
        }
        else
        {
            Arrow.rotation = Quaternion.Euler(0, 0, 0);
            IsCharacterEquipementPanelActive = true;
            DOTween.Sequence()
            .SetAutoKill(true)
            .SetUpdate(true)
            .Append(CharacterEquipementPanel.DOLocalMoveX(0, 0.5f, true))
            .Join(DOTween.To(() => CharacterEquipementPanel.parent.GetComponent<RectTransform>().offsetMax,
                      x => CharacterEquipementPanel.parent.GetComponent<RectTransform>().offsetMax = x,
                      new Vector2(0, CharacterEquipementPanel.parent.GetComponent<RectTransform>().offsetMax.y), 0.5f))
            .Play();
        }

    }

    /// <summary>
    /// is_currentEVA is true when no EVA slot has the dragged item's type, so EVA is shown only
    /// when one of its slots matches. For example, if the dragged item's type equals the EVA main
    /// tool slot, TrueForAll gives false, and UpdateToggles(true) shows EVA.
    /// </summary>
    public void OnDragToggleTab(InventoryItem currentItem)
    {
        var is_currentEVA = EVA.GetAllEquipments.TrueForAll(e => !(e.InventoryItem.CurrentSlot.Type == currentItem.CurrentSlot.CurrentItem.Type));

        UpdateToggles(!is_currentEVA);

        UpdateUI();
    }

    /// <summary>
    /// Slots typed ANY are left uncoloured. Every other slot in both sets turns yellow when its
    /// type equals the dragged item's type and red otherwise.
    /// </summary>
    public void OnDragColorItems(InventoryItem currentItem)
    {
        EVA.GetAllEquipments.ForEach(e =>
        {
            if (e.InventoryItem.CurrentSlot.Type != ITEM_SLOT.ANY)
            {
                if (e.InventoryItem.CurrentSlot.Type != currentItem.CurrentSlot.CurrentItem.Type)
                {
                    e.InventoryItem.OnDropColor.SetColorRed();
                }
                else
                {
                    e.InventoryItem.OnDropColor.SetColorYellow();
                }
            }

        });

        IVA.GetAllEquipments.ForEach(e =>
        {
            if (e.InventoryItem.CurrentSlot.Type != ITEM_SLOT.ANY)
            {
                if (e.InventoryItem.CurrentSlot.Type != currentItem.CurrentSlot.CurrentItem.Type)
                {
                    e.InventoryItem.OnDropColor.SetColorRed();
                }
                else
                {
                    e.InventoryItem.OnDropColor.SetColorYellow();
                }
            }
        });

    }

    /// <summary>
    /// Clears the colour on all twelve slots, including the ANY slots that OnDragColorItems leaves
    /// alone.
    /// </summary>
    public void ResetDragColor()
    {
        EVA.GetAllEquipments.ForEach(e => e.InventoryItem.OnDropColor.SetColorNone());
        IVA.GetAllEquipments.ForEach(e => e.InventoryItem.OnDropColor.SetColorNone());

    }

    #region Class

    /// <summary>
    /// Serializable, so its six slots can be set from the inspector.
    /// </summary>
    [Serializable]
    public class CharacterEquipment
    {
        public CharacterEquipmentSlot Module1;
        public CharacterEquipmentSlot Module2;
        public CharacterEquipmentSlot MainTool;
        public CharacterEquipmentSlot Consumable1;
        public CharacterEquipmentSlot Consumable2;
        public CharacterEquipmentSlot Consumable3;

        public void UpdateUIAll()
        {
            GetAllEquipments.ForEach(e => e.UpdateUI());
        }

        /// <summary>
        /// Builds a new list in fixed order on each access, so adding to or removing from the
        /// result does not change the set.
        /// </summary>
        public List<CharacterEquipmentSlot> GetAllEquipments
        {
            get
            {
                List<CharacterEquipmentSlot> characterEquipmentSlots = new List<CharacterEquipmentSlot>();
                characterEquipmentSlots.Add(Module1);
                characterEquipmentSlots.Add(Module2);
                characterEquipmentSlots.Add(MainTool);
                characterEquipmentSlots.Add(Consumable1);
                characterEquipmentSlots.Add(Consumable2);
                characterEquipmentSlots.Add(Consumable3);
                return characterEquipmentSlots;

            }
        }

        /// <summary>
        /// IVA slots map to inventory indices 0 to 5 and EVA slots to 6 to 11, in the order
        /// Module1, Module2, MainTool, Consumable1, Consumable2, Consumable3. For example, EVA
        /// Consumable2 reads index 10.
        /// </summary>
        public void SetCharacter(CharacterEquipmentManager equipment, ControllerChar controller, bool isEva, Transform rootParent, UnityAction<InventoryItem> onBeginDragEvent, UnityAction onEndDragEvent, UnityAction<InventoryItem> onDoubleClick, bool disableItems)
        {
            Module1.Initialize(equipment, controller, rootParent, isEva ? 6 : 0, onBeginDragEvent, onEndDragEvent, onDoubleClick, disableItems);
            Module2.Initialize(equipment, controller, rootParent, isEva ? 7 : 1, onBeginDragEvent, onEndDragEvent, onDoubleClick, disableItems);
            MainTool.Initialize(equipment, controller, rootParent, isEva ? 8 : 2, onBeginDragEvent, onEndDragEvent, onDoubleClick, disableItems);
            Consumable1.Initialize(equipment, controller, rootParent, isEva ? 9 : 3, onBeginDragEvent, onEndDragEvent, onDoubleClick, disableItems);
            Consumable2.Initialize(equipment, controller, rootParent, isEva ? 10 : 4, onBeginDragEvent, onEndDragEvent, onDoubleClick, disableItems);
            Consumable3.Initialize(equipment, controller, rootParent, isEva ? 11 : 5, onBeginDragEvent, onEndDragEvent, onDoubleClick, disableItems);

        }
    }

    #endregion
}
