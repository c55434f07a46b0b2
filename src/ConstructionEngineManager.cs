/*
 * Drives a room terminal's construction panel by splitting the room's engine prefabs into three
 * categories (craftable, short of resources, held back by prerequisites), passing each list to its
 * category widget, and animating which category is expanded. Initialize must set Terminal before
 * Start runs, since Start reads the room through it. Start subscribes SortCraftable to the amount
 * of every resource any engine costs, so each stock change re-sorts and re-initializes all three
 * categories, and OnDestroy removes the same subscriptions. Tab clicks come back through
 * OnClickTabAction and either open the clicked category or collapse everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MimeRia.Camera;
using MimeRia.Engine;
using MimeRia.Room;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using EasyButtons;
using UnityEngine.UI;

#pragma warning disable 649
public class ConstructionEngineManager : MonoBehaviorGenerated
{
    public Image PanelIcon;
    public TMPro.TMP_Text Title;
    public List<ControllerEngine> BuildableEngines;
    public List<ControllerEngine> BuildablePrefabs;
    public List<ControllerEngine> UnbuildablePrefabs;
    public List<ControllerEngine> PrerequisitePrefabs;

    public ConstructionEngineCategory Craftable;
    public ConstructionEngineCategory Uncraftable;
    public ConstructionEngineCategory Prerequisite;

    [HideInInspector]
    public ConstructionEngineCategory CurrentTab;

    List<LayoutGroup> Layouts;
    public UnityAction<ConstructionEngineCategory> OnClickTabAction;

    [HideInInspector]
    public ControllerTerminal Terminal;

    public ConstructionEngineInstallManager InstallManager;
    public ConstructionEngineUpgradesManager UpgradeManager;
    public ConstructionEnginesUpgradesPanel UpgradePanel;

    [Button]
    public List<ControllerEngine> GetAllBuildableEngines()
    {
        // Reads the room data's engine prefab list and skips those whose engine Kind is PREVIEW;
        // each prefab must carry a ControllerEngine component.
        return Terminal.GetRoom.RoomData.RoomEnginePref.Where(e => e.GetComponent<ControllerEngine>().Kind != INTERACTABLE.PREVIEW).Select(e => e.GetComponent<ControllerEngine>()).ToList();
    }

    public void Initialize(ControllerTerminal terminal)
    {
        Terminal = terminal;
        Title.text = Terminal.GetRoom.RoomData.RoomName;
        PanelIcon.sprite = Terminal.GetRoom.RoomSymbol;
    }

    protected override void Start()
    {
        base.Start();

        // Category widgets receive this action and call it back with the clicked tab.
        OnClickTabAction += OnClickTab;

        Layouts = transform.GetComponentsInChildren<LayoutGroup>().ToList();
        Layouts.Reverse();

        // Craftable starts as the open tab, so UpdateAllTabs below expands it.
        CurrentTab = Craftable;

        BuildableEngines = GetAllBuildableEngines();
        BuildableEngines.ForEach(i => {
            i.InstallCost.ForEach(r => {
                // Registers once per cost entry, so a resource appearing in several engines' costs
                // gets several registrations; OnDestroy unregisters in exactly the same pattern.
                RessourceManager.Access.RessourceByType(r.Key).Amount.RegisterEvent(SortCraftable);
            });
        });

        // Initial sort; the two arguments stand for the new and old amounts an event would pass,
        // and SortCraftable ignores them.
        SortCraftable(0f, 0f);
        UpdateAllTabs();
        UpgradePanel.Initialize(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        BuildableEngines.ForEach(i => {
            i.InstallCost.ForEach(r => {
                RessourceManager.Access.RessourceByType(r.Key).Amount.UnRegisterEvent(SortCraftable);
            });
        });

        OnClickTabAction -= OnClickTab;
    }

    public void SortCraftable(float newValue, float oldValue)
    {
        // Buildable needs a free slot in the room, every Kind in AvailableIfInstalled already
        // installed, and enough resources for the install cost.
        BuildablePrefabs =
            new List<ControllerEngine>(BuildableEngines.Where(i =>
                Terminal.GetComponentInParent<RoomController>().SlotsRoom.Exists(s => s.SlotAvailable) && i.AvailableIfInstalled.TrueForAll(a => Terminal.GetRoom.SlotsRoom.Exists(s => s.InstalledEngine != null && s.InstalledEngine.Kind == a)) && RessourceManager.EnoughRessource(i.InstallCost)));

        // Same slot and prerequisite tests as above but with resources lacking, so no engine is in
        // both lists.
        UnbuildablePrefabs =
            new List<ControllerEngine>(BuildableEngines.Where(i =>
                !RessourceManager.EnoughRessource(i.InstallCost) && Terminal.GetComponentInParent<RoomController>().SlotsRoom.Exists(s => s.SlotAvailable) && i.AvailableIfInstalled.TrueForAll(a => Terminal.GetRoom.SlotsRoom.Exists(s => s.InstalledEngine != null && s.InstalledEngine.Kind == a)))
            );

        // Must be computed after the two lists above because it excludes their members; it then
        // needs a free slot or none of the required kinds installed, and an empty
        // AvailableIfInstalled passes the second test since TrueForAll on an empty list is true.
        PrerequisitePrefabs =
            new List<ControllerEngine>(BuildableEngines.Where(i =>
                !UnbuildablePrefabs.Contains(i) && !BuildablePrefabs.Contains(i) &&
                (Terminal.GetComponentInParent<RoomController>().SlotsRoom.Exists(s => s.SlotAvailable) || i.AvailableIfInstalled.TrueForAll(a => !Terminal.GetRoom.SlotsRoom.Exists(s => s.InstalledEngine != null && s.InstalledEngine.Kind == a))))
            );

        Craftable.Initialize(BuildablePrefabs, OnClickTabAction, this);
        Uncraftable.Initialize(UnbuildablePrefabs, OnClickTabAction, this, false);
        Prerequisite.Initialize(PrerequisitePrefabs, OnClickTabAction, this, false);
    }

    public void ClosePanel()
    {
        PannelManager.Access.CloseCurrentPannel();
    }

    public void OnClickTab(ConstructionEngineCategory engine)
    {
        // Clicking the tab that is already open collapses every tab and leaves no tab current.
        if (engine == CurrentTab)
        {
            CloseAllTabs();
            CurrentTab = null;
            return;
        }

        CurrentTab = engine;

        UpdateAllTabs();
    }

    public void ToggleAllTabsItems(bool active)
    {
        Craftable.ToggleAllItem(active);
        Uncraftable.ToggleAllItem(active);
        Prerequisite.ToggleAllItem(active);
    }

    [Button]
    public void UpdateAllTabs()
    {
        UpdateTab(Craftable, CurrentTab == Craftable);
        UpdateTab(Uncraftable, CurrentTab == Uncraftable);
        UpdateTab(Prerequisite, CurrentTab == Prerequisite);
    }

    public void CloseAllTabs()
    {
        UpdateTab(Craftable, false);
        UpdateTab(Uncraftable, false);
        UpdateTab(Prerequisite, false);
    }

    public void ClearAllSelection()
    {
        Craftable.ClearSelection();
        Uncraftable.ClearSelection();
        Prerequisite.ClearSelection();
    }

    public void UpdateTab(ConstructionEngineCategory tab, bool active)
    {
        RectTransform rectTransform = (RectTransform)tab.gameObject.transform;

        // Selection is cleared whenever a tab opens or closes, and the arrow is turned the
        // opposite way to active.
        tab.ClearSelection();
        tab.RotateArrow(!active);

        if (active)
        {
            tab.Refresh(true);
            // Each engine row takes 110 units plus 40 for the header; e.g. 3 engines give 370, and
            // the tween below caps the height at 605.
            float height = (tab.Engines.Count() * 110f) + 40f;
            if (height <= 605f - (rectTransform.GetSiblingIndex() * 40) && height > 605f)
            {
                height -= rectTransform.GetSiblingIndex() * 40;
            }
            // SetUpdate(true) makes the tween ignore time scale; layout groups are rebuilt on
            // every update so sibling tabs follow the changing height, and the scroll bar stays
            // hidden until the tween ends.
            DOTween.Sequence()
                .SetAutoKill()
                .SetUpdate(true)
                .SetEase(Ease.OutCubic)
                .OnStart(() => tab.ToggleScrollBar(false))
                .Append(rectTransform.DOSizeDelta(new Vector2(rectTransform.sizeDelta.x, height <= 605 ? height : 605), 0.3f))
                .OnUpdate(() => GetComponent<RectTransform>().RefreshLayoutGroupsImmediateAndRecursive())
                .OnComplete(() => tab.ToggleScrollBar(true))
                .Play();
        }
        else
        {
            // Collapsing shrinks the tab to its 40-unit header over 0.3 seconds.
            DOTween.Sequence()
                .SetAutoKill()
                .SetUpdate(true)
                .SetEase(Ease.OutCubic)
                .OnStart(() => tab.ToggleScrollBar(false))
                .Append(rectTransform.DOSizeDelta(new Vector2(rectTransform.sizeDelta.x, 40f), 0.3f))
                .OnUpdate(() => GetComponent<RectTransform>().RefreshLayoutGroupsImmediateAndRecursive())
                .OnComplete(() => tab.ToggleScrollBar(true))
                .Play();

            tab.Refresh(false);
        }
    }

}
