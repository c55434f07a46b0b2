/*
 * Shows the same two-stage hover tooltip for a generic interactable, using a Symbol set in the
 * inspector. Unity's Invoke by method name schedules ActiveLevel1 at 0.1 s (empty here) and
 * ActiveLevel2 at 2 s. Mouse enter checks for a pointer over UI once, at entry, while the icon
 * pointer handler schedules without that check. Exit hides the bubble and cancels both pending
 * calls.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ToolTipsInteractableV3 : MonoBehaviour
{
    protected ControllerInteractable _refController;
    public Sprite Symbol;

    [Header("Level 2")]
    public bool
        ShowLevel2Name,
        ShowLevel2State,
        ShowLevel2Description;

    public Color Green { get { return new Color(96f / 255, 1, 0); } }
    public Color Red { get { return new Color(221f / 255, 0f, 0f); } }

    protected virtual void Start()
    {
        // Requires a ControllerInteractable on the same GameObject for the name, state and
        // description.
        _refController = GetComponent<ControllerInteractable>();
    }

    public void OnIconePointerEnter()
    {
        Invoke("ActiveLevel1",.1f);
        Invoke("ActiveLevel2", 2f);
    }

    public void OnIconePointerOut()
    {
        OnMouseExit();
    }

    public virtual void OnMouseEnter()
    {
        // Unlike ToolTipsEngine, the UI check happens only here, when the pointer enters, not when
        // the delays end.
        if (EventSystem.current.IsPointerOverGameObject())
            return;
        Invoke("ActiveLevel1", .1f);
        Invoke("ActiveLevel2", 2f);
    }

    public virtual void OnMouseExit()
    {
        Singleton<InfoBulleV2>.Access.ToggleBubble(false);
        // CancelInvoke with no argument drops every pending Invoke on this behaviour, so a tooltip
        // never appears after the pointer has left.
        CancelInvoke();
    }

    public virtual void ActiveLevel1()
    {
    }

    public virtual void ActiveLevel2()
    {
        InfoBulleV2 infobulle = Singleton<InfoBulleV2>.Access;
        infobulle.ClearInfobulle();
        if (ShowLevel2Name)
            AddEngineName(infobulle);

        if (ShowLevel2State)
            AddEngineState(infobulle);

        if (ShowLevel2Description)
            AddEngineDescription(infobulle);

        infobulle.ToggleBubble(true);
    }

    protected void AddEngineName(InfoBulleV2 infobulle)
    {
        infobulle.AddNewLine(Color.white, false, false, true, true, false);
        // The symbol is always added, unlike the engine tooltip, which skips a missing one.
        infobulle.AddNewImage(Symbol, Color.white, 40, 40);
        infobulle.AddHorizontalSpace(7);
        infobulle.AddCstShortText(
            () => _refController.InteractableName,
            InfoBulleV2.FontType.GilroyBold,
            () => Color.white,
            false, false, false, false, false, 22f);
    }

    protected void AddEngineState(InfoBulleV2 infobulle)
    {
        infobulle.AddNewLine(Color.white, false, false, true, true, false);
        infobulle.AddCstShortText(
            () => UtilityClass.Translate(_refController.LOC_State, _refController),
            InfoBulleV2.FontType.TitiliumRegular,
            () => Color.white,
            true, false, false, false, false, 22f);
    }

    protected void AddEngineDescription(InfoBulleV2 infobulle)
    {
        infobulle.AddYellowSeparator();
        infobulle.AddLongText(
            () => _refController.InteractableDescription,
            Color.yellow,
            false,
            410,
            true,
            false,
            false,
            20);
        infobulle.CurrentChild.gameObject.name = "engine description";
    }
}
