/*
 * Renders one engine entry in a construction category list. It shows the engine's symbol and name,
 * a count of same-kind engines already installed in the terminal's room, and one resource badge
 * per install cost entry that compares stock with cost in green or red. Hover and exit only
 * recolor the background, while a click passes the item to the callback given at Initialize, which
 * decides selection. Initialize must run before pointer exit, since exit reads
 * ConstructionEnginePanel.
 */
using System.Collections.Generic;
using System.Linq;
using MimeRia.Engine;
using MimeRia.Room;
using MimeRia.Slot;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#pragma warning disable 649
public class ConstructionEngineItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public Color Base;
    public Color Hover;
    public Image Background;
    public Image Sprite;
    public TMPro.TextMeshProUGUI Title;
    public GameObject NumberEngine;
    public Transform Content;
    public GameObject Ressource;
    public ConstructionEngineManager ConstructionEnginePanel;

    List<LayoutGroup> Layouts;
    public ControllerEngine Engine;

    public UnityAction<ConstructionEngineItem> OnClick;

    public void Initialize(ControllerEngine engine, ConstructionEngineManager constructionEnginePanel, UnityAction<ConstructionEngineItem> onClick)
    {
        OnClick = onClick;
        Engine = engine;
        ConstructionEnginePanel = constructionEnginePanel;
        Sprite.sprite = engine.EngineSymbol;
        Title.text = engine.InteractableName;
        // Counts installed engines in the room whose Kind matches this one; e.g. two slots holding
        // this kind and one empty slot give 2, while 0 leaves the NumberEngine badge untouched.
        int numberEngine = constructionEnginePanel.Terminal.GetRoom.SlotsRoom.Where(s => s.InstalledEngine != null).Select(s => s.InstalledEngine).Where(p => p.Kind == engine.Kind).Count();
        if (numberEngine > 0)
        {
            NumberEngine.SetActive(true);
            NumberEngine.GetComponentInChildren<TMPro.TMP_Text>().text = numberEngine.ToString();
        }
        engine.InstallCost.ForEach(e => {
            GameObject number = Instantiate(Ressource, Content);
            ToolTipsUISimple tooltip = number.GetComponent<ToolTipsUISimple>();
            tooltip.useIcon = true;
            tooltip.useText = true;
            tooltip.iconSprite = RessourceManager.Access.RessourceSymbol(e.Key);
            tooltip.textValues.text = RessourceManager.Access.RessourceName(e.Key);
            // The label reads current stock over required amount, e.g. 30/50, and turns green only
            // when stock is at least the cost.
            number.GetComponentInChildren<TMPro.TMP_Text>().text = RessourceManager.Access.RessourceValue(e.Key).ToString() + "/" + e.Value.ToString();
            number.GetComponentInChildren<TMPro.TMP_Text>().color = RessourceManager.Access.RessourceValue(e.Key) >= (float)e.Value ? EquilibrageManager.GetColor(COLOR.VERT_FLUO) : EquilibrageManager.GetColor(COLOR.ROUGE_FLUO);
            number.GetComponentInChildren<Image>().sprite = IconeManager.IconeRessource(e.Key);
        });
        // Rebuilds the panel's layout groups right away so the badges just added are laid out with
        // the rest.
        constructionEnginePanel.GetComponent<RectTransform>().RefreshLayoutGroupsImmediateAndRecursive();
    }

    public void OnPointerEnter(PointerEventData eventDat)
    {
        Refresh(true, true);
    }

    public void OnPointerExit(PointerEventData eventDat)
    {
        // On exit the item keeps the Base color only if it is the current item of the open tab;
        // otherwise it becomes transparent.
        Refresh(ConstructionEnginePanel.CurrentTab.CurrentItem == this, false);
    }

    public void OnPointerClick(PointerEventData eventDat)
    {
        OnClick?.Invoke(this);
    }

    public void Refresh(bool active, bool hover = false)
    {
        // Active and hovered gives Hover, active alone gives Base, and inactive gives a fully
        // transparent color, so OnPointerEnter lights any item, selected or not.
        Background.color = active ? hover ? Hover : Base : UtilityClass.HexColor(0f, 0f, 0f, 0f);
    }
}
