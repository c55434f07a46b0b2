/*
 * Shows one room slot in one of three states chosen in Initialize. An empty slot shows an empty
 * symbol. A slot being installed shows a percentage. An installed slot shows the engine image, its
 * name and one upgrade button per engine upgrade. Update keeps the percentage current, and once
 * progress reaches 100 while the installed view is still hidden, it asks the parent panel to
 * rebuild everything. Hovering toggles the in-world highlight of the installed engine, and
 * destruction turns that highlight off.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using EasyButtons;
using MimeRia.Slot;
using UnityEngine.EventSystems;
using MimeRia.Engine;

public class UI_slotEngineRepresentation : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    #region set UI
    [SerializeField] public GameObject EmptySymbol;
    [SerializeField] public GameObject EngineRepresentation;
    [SerializeField] public GameObject ProgressInstallation;
    #endregion

    RoomSlot RefSlot;

    #region upgrade button
    [Space(20), CenteredHeader("Slot upgrade")]
    [SerializeField] public GameObject UpgradePrefab;
    [SerializeField] public Transform UpgradeMaster;
    [SerializeField] public List<UI_upgradeButton> _instanciedUpgradeButton;
    #endregion

    #region infos
    [Space(20), CenteredHeader("infos")]

    [SerializeField] public TMP_Text EngineName;
    public ControllerEngine RefEngine;


    #endregion

    private void Update()
    {
        // The percentage label is updated only while an engine is present and its progress is not
        // yet 100.
        if (RefSlot.InstalledEngine != null && RefSlot.Progress.Value != 100)
        {
            // The percentage text is expected on the third child of the progress object.
            ProgressInstallation.transform.GetChild(2).GetComponent<TMP_Text>().text = $"{RefSlot.Progress.Value .ToString()}%";
        }
        // Rebuilding through ResetUI destroys this view and creates a new one in the installed
        // state, so this check does not fire again for the same slot.
        if (RefSlot.InstalledEngine != null && !EngineRepresentation.activeInHierarchy && RefSlot.Progress.Value == 100.0f)
        {
            GetComponentInParent<UI_PannelConstructionMachines>().ResetUI();
        }

    }
    public void Initialize(ControllerTerminal terminal, RoomSlot slot)
	{
        RefSlot = slot;
        // The state number selects which of the three child objects is visible: 0 empty, 1
        // installing, 2 installed.
        int machineState;
        if (slot.InstalledEngine == null)
        {
            machineState = 0; //Vide
        }
        else if (slot.Progress.Value != 100)
        {
            machineState = 1; //En cours d'installation
        }
        else
        {
            machineState = 2; //Installée
        }

        EmptySymbol.SetActive(machineState == 0);
        ProgressInstallation.SetActive(machineState == 1);
        EngineRepresentation.SetActive(machineState == 2);

        if (machineState == 2) //Installée
        {
            EngineRepresentation.GetComponent<Image>().sprite = slot.InstalledEngine.EngineRepresentationUI;

            foreach (Upgrade upgrade in slot.InstalledEngine.Upgrades)
            {
                UI_upgradeButton temp = Instantiate(UpgradePrefab, UpgradeMaster).GetComponent<UI_upgradeButton>();

                _instanciedUpgradeButton.Add(temp);
                temp.Initialize(terminal, slot, upgrade);
            }
        }

        // Empty slots show no name. In the other two states the installed engine is non-null, so
        // its name can be read.
        EngineName.text = machineState == 0 ? "" : slot.InstalledEngine.InteractableName;

        if(slot.InstalledEngine != null)
        {
            // Set only for a filled slot, so the pointer handlers and OnDestroy skip empty slots.
            RefEngine = slot.InstalledEngine;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if(RefEngine != null)
        {
            RefEngine.GetComponent<HighLightInteractable>().ActiveHightLight(true, false);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (RefEngine != null)
        {
            RefEngine.GetComponent<HighLightInteractable>().ActiveHightLight(false, false);
        }
    }

    private void OnDestroy()
    {
        // Turns the world highlight off when the panel rebuilds or closes, so a hovered engine is
        // not left lit.
        if (RefEngine != null)
        {
            RefEngine.GetComponent<HighLightInteractable>().ActiveHightLight(false, false);
        }
    }
}
