/*
 * Fills one install button for a candidate engine prefab with its name, symbol, per-resource costs
 * and an install time scaled by the selected character. On each hover and click it decides whether
 * the engine can be built. Initialize captures the terminal in two closures: Available, which is
 * re-evaluated on each call, and OnClicked, which shows placement phantoms in the room and closes
 * the panel. Highlight paints a buildable engine yellow and black on hover or white at rest, and
 * greys everything otherwise. The base help bubble's pointer events are extended to drive
 * Highlight and to gate clicks on Available.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MimeRia.Engine;
using MimeRia.Character;
using EasyButtons;
using System;
using System.Text;

public class UI_InstallNewEngine : UI_HelpBubble
{
    [SerializeField] public GameObject RessourcePrefab;

    [SerializeField] public Transform ContentRessource;
    [SerializeField] public Image Background;
    [SerializeField] public Image InstallTimeSymbol;
    [SerializeField] public Image EngineSymbol;

    [SerializeField] public TMP_Text EngineName;
    [SerializeField] public TMP_Text InstallTime;

    public Color Yellow;
    public Color Black;
    public Color Transparent;
    public Color Grey;
    public Color GreyBG;

    /// <summary>
    /// Assigned in Initialize. Highlight and the click handler both call it, so neither may run
    /// before Initialize.
    /// </summary>
    Func<bool> Available;
    UnityAction OnClicked;

    ControllerEngine currentController;

    StringBuilder tooltips = new StringBuilder();

    /// <summary>
    /// Cost icons and labels are collected in Initialize so Highlight can recolour them together
    /// with the rest of the button.
    /// </summary>
    List<Image> ressourcesImage = new List<Image>();
    List<TMP_Text> textsImage = new List<TMP_Text>();

    [SerializeField] Color redColor;
    [SerializeField] Color greenColor;
    [SerializeField] string tooltipSkill = string.Empty;
    [SerializeField] int skillCount;

    public string CurrentSkillName;
    public string CharName;
    public int CurrentSkillLevel;

    public void Initialize(GameObject prefabToInstall, ControllerTerminal terminal)
    {
        currentController = prefabToInstall.GetComponent<ControllerEngine>();
        // The shown time is the character's task speed multiplied by the action length adjusted
        // for the install skill and its impact, then rounded. For example, a speed of 0.5 times an
        // adjusted length of 30 shows 15.
        InstallTime.text = Mathf.RoundToInt(CharacterManager.Access.
            GetSelectedCharacter().CharTaskSpeed *
            (CharacterManager.Access.GetSelectedCharacter().
            ModifiedActionLength(currentController.InstallLength, currentController.InstallSkill,
            currentController.InstallSkillImpact))) + "";

        EngineName.text = currentController.InteractableName;
        EngineSymbol.sprite = currentController.EngineSymbol;

        foreach (var ressource in currentController.InstallCost)
        {
            UI_LootRessourceController temp = Instantiate(RessourcePrefab, ContentRessource).GetComponentInChildren<UI_LootRessourceController>();
            temp.Initialize(RessourceManager.Access.RessourceSymbol(ressource.Key), System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(RessourceManager.Access.RessourceName(ressource.Key)), ressource.Value);
            // Moving each new entry to the front lists the costs in reverse order of InstallCost.
            temp.transform.SetAsFirstSibling();

            ressourcesImage.Add(temp.GetComponent<Image>());
            // The label is the first TMP_Text found under the entry's parent object.
            textsImage.Add(temp.transform.parent.GetComponentInChildren<TMP_Text>());
        }

        // Every engine kind listed in AvailableIfInstalled must already be installed in some slot
        // of the room. This is computed once here, not on each availability check.
        bool preInstalledCondition = true;
        foreach (var engine in currentController.AvailableIfInstalled)
        {
            if (!terminal.GetRoom.SlotsRoom.Exists(x => x.InstalledEngine != null && x.InstalledEngine.Kind == engine))
                preInstalledCondition = false;
        }

        Available = () =>
        {
            // Re-checked on every call: there must be a free slot in the parent room, the engine
            // must not be disabled, the prerequisite result above must hold, and there must be
            // enough resources for the cost.
            return terminal.GetComponentInParent<MimeRia.Room.RoomController>().SlotsRoom.Exists(s => s.SlotAvailable) && !currentController.IsDisabled && preInstalledCondition && RessourceManager.EnoughRessource(currentController.InstallCost);
        };

        OnClicked = () =>
        {
            // The terminal state for index 0 is created here but handed to the phantom placement
            // instead of being invoked directly.
            terminal.GetRoom.EnableEnginePhantoms(true, prefabToInstall,
                terminal.SetStateByIndex(CharacterManager.Access.GetSelectedCharacter(), 0, true, false, -1, false));

            PannelManager.Access.CloseCurrentPannel();
        };

        // Runs only after Available is assigned, because Highlight calls it.
        Highlight(false);

        Tooltip = () =>
        {
            return currentController.InteractableNameAndDescription;
        };
    }

    [Button]
    public void Highlight(bool active)
    {

        // Hover colours apply only to a buildable engine; anything else stays grey whatever the
        // value of active.
        if (Available() && !currentController.IsDisabled)
        {
            Background.color = active ? Yellow : Transparent;
            ressourcesImage.ForEach(r => r.color = active ? Black : Color.white);
            InstallTimeSymbol.color = active ? Black : Color.white;
            EngineSymbol.color = active ? Black : Color.white;
            EngineName.color = active ? Black : Color.white;
            textsImage.ForEach(t => t.color = active ? Black : Color.white);
            InstallTime.color = active ? Black : Color.white;
        }
        else
        {
            Background.color = GreyBG;
            ressourcesImage.ForEach(r => r.color = Grey);
            InstallTimeSymbol.color = Grey;
            EngineSymbol.color = Grey;
            EngineName.color = Grey;
            textsImage.ForEach(t => t.color = Grey);
            InstallTime.color = Grey;
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        // After the base handler runs, clicks on an unavailable engine are ignored.
        if (Available())
        {
            OnClicked();
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        Highlight(true);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        Highlight(false);
    }

    public void OnPointerMove(PointerEventData eventData)
    {

        // Re-highlights only when the raycast hits this object itself, not a child such as a cost
        // entry.
        if (eventData.pointerCurrentRaycast.gameObject == this.gameObject)
        {
            Highlight(true);
        }
    }

    string InfoBulleConstruction()
    {
        tooltips.Clear();
        tooltips.Append("<b><color=#FFEE00>" + currentController.InteractableName + "</color></b>");
        tooltips.Append(Environment.NewLine);
        tooltips.Append(currentController.InteractableDescription);
        return tooltips.ToString();
    }
}
