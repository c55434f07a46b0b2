/*
 * Drives a build-menu button for one room prefab. Initialize stores the prefab and its model, and
 * installs two delegates. OnClicked starts placement, and IsAvailable requires both enough
 * resources for the room's install cost and the constructor accepting the prefab. Pointer events
 * and Refresh re-query IsAvailable each time and restyle the button through HighLigth. A click
 * does nothing while the room is unavailable.
 */
using EasyButtons;
using FMODUnity;
using System;
using MimeRia.Room;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class UI_BlockInstallButtonController : UI_HelpBubble
{
    #region Variables

    [SerializeField] Image Background;
    [SerializeField] List<TMP_Text> Text;
    [SerializeField] Outline Outline;
    [SerializeField] Color BGUnavailable;
    [SerializeField] Color BGAvailable;
    [SerializeField] Color OutlineUnavailable;
    [SerializeField] Color OutlineAvailable;
    [SerializeField] Color TextUnavailable;
    [SerializeField] Color TextAvailable;
    [SerializeField] Color redColor;
    [SerializeField] Color greenColor;

    [SerializeField] private string tooltipSkill = string.Empty;
    [SerializeField] private int skillCount;

    /// <summary>
    /// Both delegates are assigned in Initialize. Refresh and the pointer handlers invoke
    /// IsAvailable directly, so Initialize must be called first.
    /// </summary>
    public UnityAction OnClicked;
    public Func<bool> IsAvailable;

    public ModelRoom RefModule;

    public GameObject RefRoomPrefab;

    public string CurrentSkillName;
    public string CharName;
    public int CurrentSkillLevel;
    #endregion

    #region Unity API

    public void Initialize(GameObject refRoomPrefab, ModelRoom refModule)
    {
        RefRoomPrefab = refRoomPrefab;

        RefModule = refModule;

        // The lambdas read the RefRoomPrefab and RefModule fields when they run, not when they are
        // created. Changing the fields later retargets both delegates.
        OnClicked = () => LaunchInstallation(RefRoomPrefab, RefModule);

        IsAvailable = () => RoomAvailableForConstruction(RefRoomPrefab);
    }
    
    /// <summary>
    /// The EasyButtons [Button] attribute exposes this method as a button in the inspector.
    /// </summary>
    [Button]
    public void Refresh()
    {
        // Restyles the button for its resting state: available without outline (0) or unavailable
        // (2).
        HighLigth(IsAvailable.Invoke() ? 0 : 2);
    }

    [Button]
    public void HighLigth(int value)
    {
        switch (value)
        {
            case 0:
                {
                    Text.ForEach(t => t.color = TextAvailable);
                    Background.color = BGAvailable;
                    Outline.enabled = false;
                    break;
                }
            case 1:
                {
                    Text.ForEach(t => t.color = TextAvailable);
                    Background.color = BGAvailable;
                    Outline.enabled = true;
                    Outline.effectColor = OutlineAvailable;
                    break;
                }
            case 2:
                {
                    Text.ForEach(t => t.color = TextUnavailable);
                    Background.color = BGUnavailable;
                    Outline.enabled = true;
                    Outline.effectColor = OutlineUnavailable;
                    break;
                }
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // The base click handling, the click sound and OnClicked only run when the room can be
        // built right now.
        if (IsAvailable.Invoke())
        {
            base.OnPointerClick(eventData);
            
            RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnClick");
            OnClicked?.Invoke();
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        // The base enter handler is not called here; the method only restyles the button and plays
        // the hover sound.
        HighLigth(IsAvailable.Invoke() ? 1 : 2);
        RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnHover");
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        // Restores the resting style for the current availability before the base exit handling
        // runs.
        HighLigth(IsAvailable.Invoke() ? 0 : 2);
        base.OnPointerExit(eventData);
    }

    #endregion

    #region Main Methods

    /// <summary>
    /// Asks the constructor for ghost placements of the room, then closes the current panel.
    /// </summary>
    private void LaunchInstallation(GameObject roomPrefab, ModelRoom refModelRoom)
    {
        Singleton<GlobalRef>.Access.Constructor.InstantiateGhosts(roomPrefab, refModelRoom);
        Singleton<PannelManager>.Access.CloseCurrentPannel(false, true, null);
    }
    #endregion

    #region Utilities

    private bool RoomAvailableForConstruction(GameObject roomPrefab)
    {
        // The prefab must carry a RoomController, because its InstallCost is read before the
        // constructor check. The && operator skips the constructor check when resources fall
        // short.
        return RessourceManager.EnoughRessource(roomPrefab.GetComponent<RoomController>().InstallCost)
            && Singleton<GlobalRef>.Access.Constructor.CheckPrefabConstructible(roomPrefab);
    }
    #endregion
}
