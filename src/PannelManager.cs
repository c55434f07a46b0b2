/*
 * Runs the game's UI panels through two slots, a main panel and a front panel, each filled by
 * instantiating a prefab and faded with DOTween on unscaled time so fades still play while the
 * clock is paused. Most main-panel openers go through AddToQueuePannel, which opens at once,
 * queues the opener by name, or closes a panel whose name matches. Closing the main panel runs the
 * oldest queued opener. Front panels hold events, options and the end screen, and Update gives
 * them first claim on the close input. Opening can pause the clock, blur and change the HUD, and
 * closing undoes these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Character;
using MimeRia.Clock;
using MimeRia.Engine;
using MimeRia.Room;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using MimeRia.Camera;
using DG.Tweening;
using UnityEngine.Events;
using EasyButtons;
using UnityEngine.Localization;

public class PannelManager : Singleton<PannelManager>
{
    public GameObject HUD;
    public GameObject Blur;
    public GameObject PrefabModuleUI;
    public GameObject PrefabRoomUI;
    public GameObject PrefabEventUI;
    public GameObject PannelLootUI;
    public GameObject OptionPannel;
    public GameObject PrefabScorePannel;
    public GameObject UITopBar;
    public GameObject SkillPannel;
    public GameObject VictoryConditionPannel;

    public GameObject ArmoryPanel;

    public GameObject Event169;

    public GameObject Exchange; 

    public GameObject LootPanel;

    public GameObject ExchangeCharacter;

    public GameObject EndPannel;

    /// <summary>
    /// Slot contents, null when empty. NewPannel and NewFrontPannel fill a slot only when it is
    /// null, and the close methods null it after destroying the object.
    /// </summary>
    private GameObject _instanciedPannel, _instanciedFrontPannel;
    /// <summary>
    /// FIFO of (prefab name, opener) pairs. The name is only used to skip duplicates, and
    /// CloseCurrentPannel runs and removes entry 0.
    /// </summary>
    private List<Tuple<string, UnityAction>> _waitingPannel;

    // Input
    private PlayerControls _playerControls;

    /// <summary>
    /// Set by every NewPannel call from its closePanelOnCharSelection argument, so it describes
    /// whichever main panel opened last.
    /// </summary>
    bool ClosePanelOnCharSelection;

    /// <summary>
    /// One choice shown by an event panel and handed to UI_PannelEvent.Initialize; the
    /// constructor's locked argument is stored as disable.
    /// </summary>
    [Serializable]
    public class UnityActionString
    {
        public UnityAction action;
        public LocalizedString text;
        public LocalizedString tooltip;
        public ControllerChar character;
        public SKILL skill;
        public bool disable;
        public UnityActionString(UnityAction _action, LocalizedString _text = null, LocalizedString _tooltip = null, bool locked = false, SKILL skill = SKILL.NONE, ControllerChar character = null)
        {
            action = _action;
            text = _text;
            tooltip = _tooltip;
            disable = locked;
            this.skill = skill;
            this.character = character;
        }
    }

    #region Mono
    public GameObject GetCurrentPannel()
    {
        return _instanciedPannel;
    }

    public bool IsPannelOpen()
    {
        return _instanciedPannel != null;
    }

    /// <summary>
    /// The queue is rebuilt on each enable, so openers still waiting when the object was disabled
    /// are dropped. The selection subscription is paired with the unsubscribe in OnDisable.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        _waitingPannel = new List<Tuple<string, UnityAction>>();
        _playerControls = InputManager.Access.InputControls;
        CharacterManager.Access.OnNewCharacterSelection += OnNewCharSelected;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        CharacterManager.Access.OnNewCharacterSelection -= OnNewCharSelected;
    }

    /// <summary>
    /// Invoked first thing in EndGame, before any panel is closed or opened.
    /// </summary>
    public UnityAction OnEndGame;
    #endregion

    /// <summary>
    /// Closes the main panel, without resuming game speed, only when alreadySelected is false and
    /// the panel was opened with closePanelOnCharSelection.
    /// </summary>
    public void OnNewCharSelected(ControllerChar character, bool alreadySelected)
    {
        if (!alreadySelected && ClosePanelOnCharSelection) CloseCurrentPannel(false);
    }

    /// <summary>
    /// The flag is inverted relative to the components: true turns the HUD's Image and Mask off and
    /// false turns them on. Closing panels passes true, and panels opened with showHUD false turn
    /// them on.
    /// </summary>
    public void ToggleHUD(bool active, float time = .25f)
    {
        HUD.GetComponent<Image>().enabled = !active;
        HUD.GetComponent<Mask>().enabled = !active;
    }
    public void ToggleBlur(bool active)
    {
        Blur.SetActive(active);
    }

    /// <summary>
    /// True only when the main panel's root carries a StationStorageManager. The loot panel has one
    /// on its root; the exchange panel finds its storage among the children.
    /// </summary>
    public bool IsUILootInventory()
    {
        return _instanciedPannel != null && _instanciedPannel.GetComponent<StationStorageManager>() != null;
    }
    /// <summary>
    /// The close input works in priority order: a front panel closes first, then the main panel,
    /// and with nothing open it opens the options panel. Pressing the input twice from an empty
    /// screen therefore opens and then closes options.
    /// </summary>
    private void Update()
    {
        if (_playerControls.Game.CloseCurrentPannel.triggered)
        {
            if (_instanciedFrontPannel != null)
            {
                CloseCurrentFrontPannel();
            }
            else if (_instanciedPannel != null)
            {
                CloseCurrentPannel();
            }
            else
            {
                OpenOptionPannel();
            }
        }

    }

    #region Creation pannel
    /// <summary>
    /// With fadeOut the panel fades over 0.15s and the cleanup (resume speed, re-enable input, HUD,
    /// blur, callback) runs in OnComplete. Without fadeOut it is destroyed at once and the block
    /// below does the cleanup synchronously. When no front panel exists the callback runs
    /// immediately.
    /// </summary>
    public void CloseCurrentFrontPannel(bool resumeSpeed = true, bool fadeOut = true, UnityAction callback = null)
    {
        if (_instanciedFrontPannel != null)
        {
            if (fadeOut)
            {
                // The CanvasGroup comes from NewFrontPannel; SetUpdate(true) keeps the fade on
                // unscaled time while the game is paused.
                _instanciedFrontPannel.GetComponent<CanvasGroup>().DOFade(0, .15f).SetUpdate(true).OnComplete(() =>
                {
                    Destroy(_instanciedFrontPannel);
                    _instanciedFrontPannel = null;
                    if (resumeSpeed) ClockController.Access.ResumeLastGameSpeed();
                    InputManager.Access.IgnoreInput = false;
                    ToggleHUD(true);
                    ToggleBlur(false);
                    callback?.Invoke();
                    
                }).Play();
            }
            else
            {
                Destroy(_instanciedFrontPannel);
                _instanciedFrontPannel = null;
            }
        }
        else
        {
            callback?.Invoke();
        }
        // Runs whether or not a panel existed, so an immediate close of an empty slot still
        // restores input, HUD and blur.
        if (!fadeOut)
        {
            if (resumeSpeed) ClockController.Access.ResumeLastGameSpeed();
            InputManager.Access.IgnoreInput = false;
            ToggleHUD(true);
            ToggleBlur(false);
        }
    }
    /// <summary>
    /// Same flow as the front close, with three differences: speed is not resumed by default, the
    /// immediate path only resumes when GameSpeed is non-zero, and after cleanup the oldest queued
    /// opener runs. That opener fills the slot before the callback runs.
    /// </summary>
    public void CloseCurrentPannel(bool resumeSpeed = false, bool fadeOut = true, UnityAction callback = null)
    {
        if (_instanciedPannel != null)
        {
            if (fadeOut)
            {
                _instanciedPannel.GetComponent<CanvasGroup>().DOFade(0, .15f).SetUpdate(true).OnComplete(() =>
                {
                    Destroy(_instanciedPannel);
                    _instanciedPannel = null;
                    if (resumeSpeed) ClockController.Access.ResumeLastGameSpeed();
                    InputManager.Access.IgnoreInput = false;
                    ToggleHUD(true);
                    ToggleBlur(false);
                    if (_waitingPannel.Count > 0)
                    {
                        // The opener runs before RemoveAt. A NewPannel inside it sees an empty
                        // slot because _instanciedPannel was nulled just above.
                        _waitingPannel[0].Item2();
                        _waitingPannel.RemoveAt(0);
                    }
                    callback?.Invoke();
                }).Play();
            }
            else
            {
                Destroy(_instanciedPannel);
                _instanciedPannel = null;
            }
        }
        else
        {
            callback?.Invoke();
        }
        if (!fadeOut)
        {
            if (resumeSpeed && ClockController.Access.GameSpeed.Value != 0) ClockController.Access.ResumeLastGameSpeed();
            InputManager.Access.IgnoreInput = false;
            ToggleHUD(true);
            ToggleBlur(false);
            if (_waitingPannel.Count > 0)
            {
                _waitingPannel[0].Item2();
                _waitingPannel.RemoveAt(0);
            }
        }
    }
    /// <summary>
    /// Does nothing if a main panel exists. Callers read _instanciedPannel right after this call,
    /// so they expect the slot to have been empty. The new instance starts at alpha 0 and fades to
    /// 1 over 0.25s. instantiateInParent places it beside this manager instead of under it.
    /// </summary>
    private void NewPannel(GameObject prefabPannel, bool instantiateInParent = false, bool pauseGame = false, bool blur = false, bool showHUD = true, bool closePanelOnCharSelection = false)
    {
        if (_instanciedPannel == null)
        {
            ClosePanelOnCharSelection = closePanelOnCharSelection;
            ToggleHUD(showHUD);
            ToggleBlur(blur);
            if (pauseGame) ClockController.Access.PauseGame();
            _instanciedPannel = Instantiate(prefabPannel, instantiateInParent ? transform.parent : transform);
            CanvasGroup group = _instanciedPannel.AddComponent<CanvasGroup>();
            group.alpha = 0;
            group.DOFade(1, .25f).SetUpdate(true).Play();
        }
    }
    /// <summary>
    /// Front-slot version of NewPannel. It does not touch ClosePanelOnCharSelection, so front
    /// panels never close on character selection.
    /// </summary>
    private void NewFrontPannel(GameObject prefabPannel, bool instantiateInParent = false, bool pauseGame = false, bool blur = false, bool showHUD = true)
    {
        if (_instanciedFrontPannel == null)
        {
            ToggleHUD(showHUD);
            ToggleBlur(blur);
            if (pauseGame) ClockController.Access.PauseGame();
            _instanciedFrontPannel = Instantiate(prefabPannel, instantiateInParent ? transform.parent : transform);
            CanvasGroup group = _instanciedFrontPannel.AddComponent<CanvasGroup>();
            group.alpha = 0;
            group.DOFade(1, .25f).SetUpdate(true).Play();
        }
    }

    /// <summary>
    /// Three cases for a name not already queued. With no main panel the opener runs now. A
    /// different panel queues the opener until that panel closes. A panel whose instance name
    /// contains pName is closed, which makes repeated requests toggle, since Unity names clones
    /// "Name(Clone)". A name already waiting is ignored.
    /// </summary>
    public void AddToQueuePannel(string pName, UnityAction action)
    {
        if (!_waitingPannel.Exists(p => p.Item1 == pName))
        {
            if (_instanciedPannel == null) action();
            else if (!_instanciedPannel.name.Contains(pName)) _waitingPannel.Add(new Tuple<string, UnityAction>(pName, action));
            else CloseCurrentPannel();
        }
    }

    /// <summary>
    /// Opens the module prefab through the queue; it closes on character change.
    /// </summary>
    public void OpenModuleConstructionPannel()
    {
        AddToQueuePannel(PrefabModuleUI.name, () =>
        {
            NewPannel(PrefabModuleUI, showHUD:true, closePanelOnCharSelection:true);
        });
    }
    /// <summary>
    /// [Button] from EasyButtons exposes the method in the inspector. The terminal is handed to the
    /// new panel right after it spawns.
    /// </summary>
    [Button]
    public void OpenCreationEngineUI(ControllerTerminal terminal)
    {
        AddToQueuePannel(PrefabRoomUI.name, () =>
        {
            NewPannel(PrefabRoomUI, showHUD: true, closePanelOnCharSelection: true);
            _instanciedPannel.GetComponent<ConstructionEngineManager>().Initialize(terminal);
        });
    }

    /// <summary>
    /// Event popup in the front slot. By default it pauses, blurs and turns the HUD Image and Mask
    /// on, through showHUD false.
    /// </summary>
    [Button]
    public void NewEvent(Sprite artwork, string title, string description, List<UnityActionString> actions, bool pauseGame = true, bool blur = true, bool showHUD = false)
    {
        NewFrontPannel(PrefabEventUI, pauseGame: pauseGame, blur: blur, showHUD: showHUD);
        _instanciedFrontPannel.GetComponent<UI_PannelEvent>().Initialize(artwork, title, description, actions);
    }

    /// <summary>
    /// Same as NewEvent but spawns the Event169 prefab; both share the UI_PannelEvent initializer.
    /// </summary>
    public void NewEvent169(Sprite artwork, string title, string description, List<UnityActionString> actions, bool pauseGame = true, bool blur = true, bool showHUD = false)
    {
        NewFrontPannel(Event169, pauseGame: pauseGame, blur: blur, showHUD: showHUD);
        _instanciedFrontPannel.GetComponent<UI_PannelEvent>().Initialize(artwork, title, description, actions);
    }

    /// <summary>
    /// Translates title and description, then delegates to the string overload. Its showHUD default
    /// is true, unlike the string overload.
    /// </summary>
    public void NewEvent(Sprite artwork, LocalizedString title, LocalizedString description, List<UnityActionString> actions, bool pauseGame = true, bool blur = true, bool showHUD = true)
    {
        NewEvent(artwork, title.Translate(this), description.Translate(this), actions, pauseGame, blur, showHUD);
    }
    /// <summary>
    /// A null mainTitle is passed on as an empty string.
    /// </summary>
    public void NewVideoEvent(VideoClip video, LocalizedString title, LocalizedString description, List<UnityActionString> actions, LocalizedString mainTitle = null, bool pauseGame = true, bool blur = true, bool showHUD = false)
    {
        NewFrontPannel(PrefabEventUI, pauseGame: pauseGame, blur: blur, showHUD: showHUD);
        _instanciedFrontPannel.GetComponent<UI_PannelEvent>().InitializeForVideo(video, title.Translate(), description.Translate(), actions, mainTitle == null ? "" : mainTitle.Translate());
    }

    /// <summary>
    /// The order matters. OnEndGame fires first. The immediate front close empties the slot
    /// synchronously so NewFrontPannel can spawn the end panel; without it NewFrontPannel would do
    /// nothing. The end panel is moved to the last sibling so it draws above other panels. Input is
    /// ignored last, because the immediate close had just turned it back on.
    /// </summary>
    [Button]
    public void EndGame(bool loose)
    {
        OnEndGame?.Invoke();
        // The end panel replaces a front panel still open (the third flight computer's success box).
        CloseCurrentFrontPannel(false, false);
        NewFrontPannel(EndPannel, pauseGame: true, blur: true, showHUD: false);
        _instanciedFrontPannel.GetComponent<RectTransform>().SetAsLastSibling();
        _instanciedFrontPannel.GetComponent<EndPannel>().Initialize(loose);

        // The FMOD emitter starts its event when the object starts and stops it when the object is
        // destroyed; defeat or victory music is chosen from loose.
        var emitter = (FMODUnity.StudioEventEmitter)Instantiate(new GameObject()).AddComponent(typeof(FMODUnity.StudioEventEmitter));
        emitter.PlayEvent = FMODUnity.EmitterGameEvent.ObjectStart;
        emitter.StopEvent = FMODUnity.EmitterGameEvent.ObjectDestroy;
        emitter.Event = loose ? "event:/Musics/Defeat" : "event:/Musics/Victory2";
        CameraInterference.Access.Desactivate();
        InputManager.Access.IgnoreInput = true;
        InputManager.Access.SetCamCursor(InputManager.CameraCursor.Normal);
    }

    /// <summary>
    /// Spawns beside the manager and moves to the last sibling so it draws over everything else.
    /// Game input stays ignored until a front close sets IgnoreInput back to false.
    /// </summary>
    [Button]
    public void OpenOptionPannel()
    {
        NewFrontPannel(OptionPannel, pauseGame: true, blur: true, showHUD: false, instantiateInParent: true);
        _instanciedFrontPannel.GetComponent<RectTransform>().SetAsLastSibling();
        _instanciedFrontPannel.GetComponent<UI_OptionPannel>().Initialize();
        InputManager.Access.IgnoreInput = true;
    }

    /// <summary>
    /// Bypasses the queue. If the skill panel is open it toggles closed. Otherwise any main panel
    /// is closed and the skill panel opens in the callback, immediately when nothing was open or
    /// after the 0.15s fade. It stays open across character changes.
    /// </summary>
    public void OpenSkillPannel(ControllerChar controller, CrewQuarterPanel.Panel activePanel = CrewQuarterPanel.Panel.Stats)
    {
        if (_instanciedPannel != null && _instanciedPannel.name.Contains(SkillPannel.name))
        {
            CloseCurrentPannel();
        }
        else
        {

            CloseCurrentPannel(callback: () =>
            {
                NewPannel(SkillPannel, blur: false, closePanelOnCharSelection: false);
                _instanciedPannel.GetComponent<RectTransform>().SetAsLastSibling();
                _instanciedPannel.GetComponent<CrewQuarterPanel>().Init(controller, activePanel);
            });
        }
    }
    /// <summary>
    /// Same toggle, using the currently selected character and the Stats tab.
    /// </summary>
    public void OpenSkillPannel()
    {
        if (_instanciedPannel != null && _instanciedPannel.name.Contains(SkillPannel.name))
        {
            CloseCurrentPannel();
        }
        else
        {
            CloseCurrentPannel(callback: () =>
            {
                NewPannel(SkillPannel, blur: false, closePanelOnCharSelection: false);
                _instanciedPannel.GetComponent<RectTransform>().SetAsLastSibling();
                _instanciedPannel.GetComponent<CrewQuarterPanel>().Init(CharacterManager.Access.GetSelectedCharacter(), CrewQuarterPanel.Panel.Stats);
            });
        }
    }

    /// <summary>
    /// Queued opener. The inner name check closes the armory if it is already the open panel when
    /// the opener runs. The equipment view is bound to craftTableController.CurrentChar, and its
    /// drag highlighting feeds the storage view.
    /// </summary>
    public void OpenArmoryPanel(ControllerChar controller, CraftTableController craftTableController)
    {
        AddToQueuePannel(ArmoryPanel.name, () =>
        {
            if (_instanciedPannel != null && _instanciedPannel.name.Contains(ArmoryPanel.name))
            {
                CloseCurrentPannel();
                return;
            }
            NewPannel(ArmoryPanel, closePanelOnCharSelection: true);
            CharacterEquipmentManager equipment = _instanciedPannel.GetComponentInChildren<CharacterEquipmentManager>();
            StationStorageManager storage = _instanciedPannel.GetComponentInChildren<StationStorageManager>();
            _instanciedPannel.GetComponent<RectTransform>().SetAsLastSibling();
            _instanciedPannel.GetComponent<ArmoryPanelManager>().Initialize(controller, craftTableController);
            equipment.Initialize(craftTableController.CurrentChar, _instanciedPannel.transform, storage.OnDragColorItems, storage.ResetDragColor);
        });
    }

    /// <summary>
    /// The panel holds two CharacterEquipmentManager children, taken in hierarchy order: index 0 is
    /// controller and index 1 is target. Both get the same drag and drop callbacks, so each drag
    /// highlights and resets both sides.
    /// </summary>
    public void OpenExchangeCharacterPanel(ControllerChar controller, ControllerChar target)
    {
        AddToQueuePannel(ExchangeCharacter.name, () =>
        {
            if (_instanciedPannel != null && _instanciedPannel.name.Contains(ExchangeCharacter.name))
            {
                CloseCurrentPannel();
                return;
            }
            NewPannel(ExchangeCharacter, closePanelOnCharSelection: true);
            _instanciedPannel.GetComponent<RectTransform>().SetAsLastSibling();
            List<CharacterEquipmentManager> equipments  = _instanciedPannel.GetComponentsInChildren<CharacterEquipmentManager>().ToList();
            UnityAction<InventoryItem> colorItems = (InventoryItem it) => {
                equipments[0].OnDragColorItems(it);
                equipments[0].OnDragToggleTab(it);
                equipments[1].OnDragColorItems(it);
                equipments[1].OnDragToggleTab(it);};
            UnityAction resetColor = () =>
            {
                equipments[0].ResetDragColor();
                equipments[1].ResetDragColor();
                equipments[0].UpdateUI();
                equipments[1].UpdateUI();
            };
            UnityAction<InventoryItem> action = (InventoryItem it) =>
            {
                // An item moves either way only when CanAddItems accepts the whole stack;
                // otherwise nothing moves. Both UIs refresh either way.
                if (it.Inventory == equipments[0].Inventory)
                {
                    // The source is the slot owner: a stack of 5 moves to side 1 only if
                    // CanAddItems accepts all 5. The receiver's AddItem with false runs before the
                    // source's with true.
                    if (equipments[1].Inventory.CanAddItems(it.CurrentSlot.CurrentItem.EnumName, it.CurrentSlot.CurrentItem.Count))
                    {
                        equipments[1].Inventory.AddItem(it.CurrentSlot, false);
                        equipments[1].OnDragToggleTab(it);
                        equipments[0].Inventory.AddItem(it.CurrentSlot, true);
                    }
                }
                else if (equipments[0].Inventory.CanAddItems(it.CurrentSlot.CurrentItem.EnumName, it.CurrentSlot.CurrentItem.Count))
                {
                    equipments[0].Inventory.AddItem(it.CurrentSlot, false);
                    equipments[1].Inventory.AddItem(it.CurrentSlot, true);
                }
                equipments[1].UpdateUI();
                equipments[0].UpdateUI();
            };
            equipments[0].Initialize(controller, _instanciedPannel.transform, colorItems, resetColor, action);
            equipments[1].Initialize(target, _instanciedPannel.transform, colorItems, resetColor, action);
        });
    }

    /// <summary>
    /// The storage side is the station inventory from StationManager. The listener added at the end
    /// refreshes the equipment view whenever the storage UI updates.
    /// </summary>
    public void OpenExchangePanel(ControllerChar controller)
    {
        AddToQueuePannel(Exchange.name, () =>
        {
            if (_instanciedPannel != null && _instanciedPannel.name.Contains(Exchange.name))
            {
                CloseCurrentPannel();
                return;
            }
            NewPannel(Exchange, closePanelOnCharSelection: true);
            _instanciedPannel.GetComponent<RectTransform>().SetAsLastSibling();
            CharacterEquipmentManager equipment = _instanciedPannel.GetComponentInChildren<CharacterEquipmentManager>();
            StationStorageManager storage = _instanciedPannel.GetComponentInChildren<StationStorageManager>();
            UnityAction<InventoryItem> colorItems = (InventoryItem it) => { equipment.OnDragColorItems(it); equipment.OnDragToggleTab(it); storage.OnDragColorItems(it); } ;
            UnityAction resetColor = () => { storage.ResetDragColor(); equipment.ResetDragColor(); };
            // A drop on a storage item tries to move it to the character, and any other item tries
            // the storage. Both views refresh afterwards whatever the result.
            UnityAction<InventoryItem> action = (InventoryItem it) =>
            {
                // Items move between storage and the character only when the whole stack fits.
                if (it.Inventory == storage.Inventory.Inventory)
                {
                    if (equipment.Inventory.CanAddItems(it.CurrentSlot.CurrentItem.EnumName, it.CurrentSlot.CurrentItem.Count))
                    {
                        equipment.Inventory.AddItem(it.CurrentSlot, false);
                        equipment.OnDragToggleTab(it);
                        storage.Inventory.Inventory.AddItem(it.CurrentSlot, true);
                    }
                }
                else if (storage.Inventory.Inventory.CanAddItems(it.CurrentSlot.CurrentItem.EnumName, it.CurrentSlot.CurrentItem.Count))
                {
                    storage.Inventory.Inventory.AddItem(it.CurrentSlot, false);
                    equipment.Inventory.AddItem(it.CurrentSlot, true);
                }
                equipment.UpdateUI();
                storage.Inventory.UpdateAll();
            };

            equipment.Initialize(controller, _instanciedPannel.transform, colorItems, resetColor, action);
            storage.Initialize(StationManager.Access.Inventory, _instanciedPannel.transform, 60, 12, colorItems, resetColor, action);
            storage.Inventory.OnUpdateUIEvent.AddListener(() => equipment.UpdateUI());

        });
    }
    /// <summary>
    /// Same pairing as the exchange panel, but the storage is the given inventory limited by
    /// maxItems. It is read from the panel root, which is what IsUILootInventory checks.
    /// </summary>
    public void OpenLootPanel(Inventory inventory, ControllerChar controller, int maxItems)
    {
        AddToQueuePannel(LootPanel.name, () =>
        {
            if (_instanciedPannel != null && _instanciedPannel.name.Contains(LootPanel.name))
            {
                CloseCurrentPannel();
                return;
            }
            NewPannel(LootPanel, closePanelOnCharSelection: true);
            _instanciedPannel.GetComponent<RectTransform>().SetAsLastSibling();

            CharacterEquipmentManager equipment = _instanciedPannel.GetComponentInChildren<CharacterEquipmentManager>();
            StationStorageManager storage = _instanciedPannel.GetComponent<StationStorageManager>();

            UnityAction<InventoryItem> colorItems = (InventoryItem it) => { equipment.OnDragColorItems(it); equipment.OnDragToggleTab(it); storage.OnDragColorItems(it); } ;
            UnityAction resetColor = () => { storage.ResetDragColor(); equipment.ResetDragColor(); };
            // An item owned by the loot inventory moves to the character only if the whole stack
            // fits. A character item moves into the loot inventory only if it fits there.
            // Otherwise nothing changes, and both views redraw either way.
            UnityAction<InventoryItem> action = (InventoryItem it) =>
            {
                if (it.Inventory == storage.Inventory.Inventory)
                {
                    if (equipment.Inventory.CanAddItems(it.CurrentSlot.CurrentItem.EnumName, it.CurrentSlot.CurrentItem.Count))
                    {
                        equipment.Inventory.AddItem(it.CurrentSlot, false);
                        equipment.OnDragToggleTab(it);
                        storage.Inventory.Inventory.AddItem(it.CurrentSlot, true);
                    }
                }
                else if (storage.Inventory.Inventory.CanAddItems(it.CurrentSlot.CurrentItem.EnumName, it.CurrentSlot.CurrentItem.Count))
                {
                    storage.Inventory.Inventory.AddItem(it.CurrentSlot, false);
                    equipment.Inventory.AddItem(it.CurrentSlot, true);
                }
                equipment.UpdateUI();
                storage.Inventory.UpdateAll();
            };
            
            equipment.Initialize(controller, _instanciedPannel.transform, colorItems, resetColor, action);
            storage.Initialize(inventory, _instanciedPannel.transform, maxItems, 2, colorItems, resetColor, action);
            storage.Inventory.OnUpdateUIEvent.AddListener(() => equipment.UpdateUI());
        });
    }

    #region Victory Condition 
    /// <summary>
    /// Uses the same toggle and close-then-open flow as OpenSkillPannel, with no queue. It stays
    /// open across character changes.
    /// </summary>
    public void OpenVictoryConditionPannel()
    {
        if (_instanciedPannel != null && _instanciedPannel.name.Contains(VictoryConditionPannel.name))
        {
            CloseCurrentPannel();
        }
        else
        {
            CloseCurrentPannel(callback: () =>
            {
                NewPannel(VictoryConditionPannel, blur: false, closePanelOnCharSelection: false);
                _instanciedPannel.GetComponent<RectTransform>().SetAsLastSibling();
            });
        }
    }
    #endregion
    #endregion
}
