/*
 * Drives the room construction panel. InitializeModules or InitializeConnectors rebuild the room
 * buttons from the matching ModelRoom list and auto-select the first one. OnButtonClicked shows
 * the chosen room's details, or the work-in-progress view when the room is disabled. For each size
 * prefab it adds an option row through NewOptionSize and sets up the matching install button.
 * Rows, cost icons and cost texts are tracked in lists, so each new selection destroys the
 * previous ones.
 */
using System.Collections.Generic;
using DG.Tweening;
using EasyButtons;
using MimeRia;
using MimeRia.Character;
using MimeRia.Room;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class UI_ConstructionRoomController : MonoBehaviour
{
    [Space(20)][CenteredHeader("Modules boutton")]
    [SerializeField] List<ModelRoom> Modules, Connectors;

	[SerializeField] private GameObject ButtonSallePrefab;
	[SerializeField] private List<UI_ButtonSalleController> ButtonOptionBlock = new List<UI_ButtonSalleController>();
    public UI_ButtonSalleController SelectedButton;
	public GameObject prefabRoomButton, workInProgress;
	public Transform MasterRoomButton;
    [Space(20)][CenteredHeader("Ref info salle")]
    public Transform ParentSymbolCost;
    public GameObject SymbolCostPrefab, TextCostPrefab;
    [SerializeField] private GameObject PrefabOption;
    [SerializeField] private Transform ParentOptionRoom;
    [SerializeField] private TMP_Text SelectedRoomName, SelectedRoomDes;
    [SerializeField] private Image SelectedRoomSymbol;
    /// <summary>
    /// Option rows made by NewOptionSize for the current room; while the list is empty,
    /// NewOptionSize knows it is building the first row.
    /// </summary>
    private List<GameObject> ListOptionSize = new List<GameObject>();[Space(20)][CenteredHeader("Boutton installation")]
    [SerializeField] private GameObject MasterOneButton, MasterTwoButton;
    [SerializeField] private LocalizedString Small, Medium, Large;
    /// <summary>
    /// Cost icons and cost texts made by NewOptionSize; they are destroyed at the start of each
    /// OnButtonClicked.
    /// </summary>
    List<GameObject> ressourcePrefabs = new List<GameObject>();
    [Button]
    public void InitializeConnectors()
    {
        InitialIzeModules(Connectors);
        // Auto-selecting the first button needs a non-empty room list; with no rooms, indexing
        // ButtonOptionBlock throws.
        ButtonOptionBlock[0].OnClicked.Invoke();
    }
	[Button]
	public void InitializeModules()
	{
        InitialIzeModules(Modules);
        ButtonOptionBlock[0].OnClicked.Invoke();
	}

    public void InitialIzeModules(List<ModelRoom> listRoom)
    {
        foreach (var item in ButtonOptionBlock)
        {
            Destroy(item.gameObject);
        }

        ButtonOptionBlock.Clear();
        
        foreach (var moduleSelection in listRoom)
        {
            var newButton = Instantiate(prefabRoomButton, MasterRoomButton).GetComponent<UI_ButtonSalleController>();

            // Each lambda captures its own newButton, so a click passes that button to
            // OnButtonClicked; the room's IsDisabled flag is passed through as the button's
            // disabled state.
            newButton.Initialize(moduleSelection, moduleSelection.Symbol, UtilityClass.Translate(moduleSelection.RoomNameLOC),
                () => OnButtonClicked(newButton), moduleSelection.IsDisabled);
            ButtonOptionBlock.Add(newButton);
        }
    }

    public void OnButtonClicked(UI_ButtonSalleController button)
    {
        ressourcePrefabs.ForEach(r=>Destroy(r));
        ressourcePrefabs.Clear();
        
        SelectedButton = button;

		foreach (UI_ButtonSalleController item in ButtonOptionBlock)
		{
			item.HighLigth(false);
		}

        button.HighLigth(true);
        // Disabled rooms hide the size options and show workInProgress instead; their details and
        // install buttons are still filled.
        ParentOptionRoom.gameObject.SetActive(!button.IsDisabled());
        workInProgress.gameObject.SetActive(button.IsDisabled());
        SelectedRoomName.text = button.RefModule.RoomName;
        SelectedRoomDes.text = button.RefModule.RoomDescription;
        SelectedRoomSymbol.sprite = button.RefModule.Symbol;
        
        var prefabsBySize = button.RefModule.PrefabBySize;

        // One size prefab uses the one-button block and two use the two-button block; any other
        // count hides both blocks, while the install buttons are still read from MasterTwoButton.
        MasterOneButton.SetActive(prefabsBySize.Count == 1);
        MasterTwoButton.SetActive(prefabsBySize.Count == 2);

        var installButtons = button.RefModule.PrefabBySize.Count == 1
            ? MasterOneButton.GetComponentsInChildren<UI_BlockInstallButtonController>(true)
            : MasterTwoButton.GetComponentsInChildren<UI_BlockInstallButtonController>(true);

        foreach (var item in ListOptionSize)
        {
            Destroy(item);
        }
        // Clearing here, before the loop, means the first NewOptionSize call sees an empty list
        // and rebuilds the cost icon column.
        ListOptionSize.Clear();
        for (int i = 0; i < prefabsBySize.Count; i++)
        {
            var controllerRoom = prefabsBySize[i].Prefab.GetComponent<RoomController>();
            
            // Install time is the selected character's CharTaskSpeed times ModifiedActionLength
            // for the room's length, skill and impact, rounded; a speed of 1.5 with a modified
            // length of 20 gives 30 s.
            NewOptionSize(controllerRoom.SlotsRoom.Count, Mathf.RoundToInt(CharacterManager.Access.GetSelectedCharacter().CharTaskSpeed * 
                CharacterManager.Access.GetSelectedCharacter().ModifiedActionLength(controllerRoom.InstallLength, controllerRoom.InstallSkill, controllerRoom.InstallSkillImpact)), controllerRoom.InstallCost);
            
            // Size i is paired with install button i, so the chosen block needs at least as many
            // buttons as the room has size prefabs.
            installButtons[i].Initialize(prefabsBySize[i].Prefab, button.RefModule);
            installButtons[i].Refresh();
        }
    }
	
    [Button]
    public void NewOptionSize(int slotNumber, int installTime, Dictionary<RESSOURCES, float> costs)
    {
        GameObject o = Instantiate(PrefabOption, ParentOptionRoom);

        // The slot count picks the size label: 4 is Small, 6 is Medium, 7 and 8 are Large. Any
        // other count leaves the first two child texts as the prefab has them.
        switch (slotNumber)
        {
            case 4:
                o.transform.GetChild(0).GetComponent<TMP_Text>().text = UtilityClass.Translate(Small).ToUpper();
                o.transform.GetChild(1).GetComponent<TMP_Text>().text = slotNumber.ToString();
                break;
            case 6:
                o.transform.GetChild(0).GetComponent<TMP_Text>().text = UtilityClass.Translate(Medium).ToUpper();
                o.transform.GetChild(1).GetComponent<TMP_Text>().text = slotNumber.ToString();
                break;
            case 7:
                o.transform.GetChild(0).GetComponent<TMP_Text>().text = UtilityClass.Translate(Large).ToUpper();
                o.transform.GetChild(1).GetComponent<TMP_Text>().text = slotNumber.ToString();
                break;
            case 8:
                o.transform.GetChild(0).GetComponent<TMP_Text>().text = UtilityClass.Translate(Large).ToUpper();
                o.transform.GetChild(1).GetComponent<TMP_Text>().text = slotNumber.ToString();
                break;
        }

        o.transform.GetChild(2).GetComponent<TMP_Text>().text = string.Format("{0} s", installTime.ToString());

        // Each cost key adds a text cell to this row. Only the first row also adds an icon to the
        // shared column, so the icon column appears once.
        foreach (var c in costs)
        {       
            GameObject g;
            if (ListOptionSize.Count == 0)
            {
                g = Instantiate(SymbolCostPrefab, ParentSymbolCost);
                g.GetComponentInChildren<Image>().sprite = IconeManager.IconeRessource(c.Key);
                // Each foreach iteration has its own c, so every tooltip names its own resource.
                g.GetComponentInChildren<UI_HelpBubble>().Tooltip = () => RessourceManager.Access.RessourceName(c.Key);
                ressourcePrefabs.Add(g);
            }
            // Red when the held amount is below the requirement, green otherwise. Holding 40
            // against 50.4 shows 40/50 in red, with the requirement rounded by RoundToInt.
            string colorCost = RessourceManager.Access.RessourceValue(c.Key) < c.Value ? "<color="+ EquilibrageManager.GetColorHex(COLOR.ROUGE_FLUO) : "<color="+EquilibrageManager.GetColorHex(COLOR.VERT_FLUO);
            g = Instantiate(TextCostPrefab, o.transform);
            g.GetComponentInChildren<TMP_Text>().text = colorCost + ">" + RessourceManager.Access.RessourceValue(c.Key).ToString() + "/" + Mathf.RoundToInt(c.Value).ToString()+"</color>";
            ressourcePrefabs.Add(g);
        }
        
        ListOptionSize.Add(o);
    }

    [Button]
    public void RefreshInstallButton(int numberOption)
    {
        // An option count of 1 shows the one-button block; any other count shows the two-button
        // block.
        MasterOneButton.SetActive(numberOption == 1);
        MasterTwoButton.SetActive(numberOption != 1);
    }


    public void ClosePannel()
    {
        PannelManager.Access.CloseCurrentPannel();
    }
}
