/*
 * Rebuilds the room construction panel for a terminal. It creates one slot view per room slot,
 * alternating left and right prefabs, and one install button per engine prefab the room offers,
 * skipping preview kinds. InitializeUI destroys everything made by a previous call before
 * building. ResetUI repeats the build with the stored terminal, and slot views use it to refresh
 * themselves when an installation finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using EasyButtons;
using TMPro;
using MimeRia.Engine;
using MimeRia.Slot;
using MimeRia.Room;

public class UI_PannelConstructionMachines : MonoBehaviour
{
    #region engine slot
    [Space(20), CenteredHeader("Engine slot")]
    public GameObject SlotPrefabLeft;
    public GameObject SlotPrefabRight;
    public Transform SlotPrefabParent;
    public List<UI_slotEngineRepresentation> _instanciedSlot;
    #endregion

    #region button create machine
    [Space(20), CenteredHeader("Boutton nouvelle machine")]
    public GameObject ButtonNewEnginePrefab;
    public List<UI_InstallNewEngine> _instanciedButtonNewEngine;

    public Transform ButtonInstallMaster;
    #endregion

    private ControllerTerminal refTerminal;

    [Button]
    public void ResetUI()
    {
        // Reuses the terminal passed to the last InitializeUI call.
        InitializeUI(refTerminal);
    }

    public void ClosePannel()
    {
        PannelManager.Access.CloseCurrentPannel();
    }

    [Button]
    public void InitializeUI(ControllerTerminal terminal)
	{
        refTerminal = terminal;
        foreach (var instancie in _instanciedSlot)
        {
            Destroy(instancie.gameObject);

        }
        _instanciedSlot.Clear();

        foreach (var button in _instanciedButtonNewEngine)
        {
            // Unity's overloaded equality reports destroyed objects as null, so buttons already
            // destroyed elsewhere are skipped.
            if (button != null)
                Destroy(button.gameObject);
        }
        _instanciedButtonNewEngine.Clear();

        RoomController room = terminal.GetRoom;
        for (int i = 0; i < room.SlotsRoom.Count; i++)
        {
            RoomSlot slot = room.SlotsRoom[i];

            // Even indices take the left prefab and odd indices the right, so slots 0 and 2 go
            // left and slots 1 and 3 go right.
            var _tempController = Instantiate(i % 2 == 0 ? SlotPrefabLeft : SlotPrefabRight, SlotPrefabParent).GetComponent<UI_slotEngineRepresentation>();
            _instanciedSlot.Add(_tempController);
            _tempController.Initialize(terminal, slot);
        }


        foreach (var engine in room.RoomData.RoomEnginePref)
        {
            // Engines of the preview kind are never offered as install buttons.
            if (engine.GetComponent<ControllerEngine>().Kind != INTERACTABLE.PREVIEW)
            {
                UI_InstallNewEngine temp = Instantiate(ButtonNewEnginePrefab, ButtonInstallMaster).GetComponent<UI_InstallNewEngine>();
                _instanciedButtonNewEngine.Add(temp);
                temp.Initialize(engine, terminal);

            }
        }
    }
}
