/*
 * Shows a two-stage hover tooltip for the engine on the same GameObject. After
 * InfoBulleV2.TimingLevel1 the bubble is cleared. After TimingLevel2 it is rebuilt with the
 * sections enabled in the inspector, in the order name, state, upgrades, description. Mouse exit
 * hides the bubble and stops this behaviour's coroutines.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using MimeRia.Engine;

public class ToolTipsEngine : MonoBehaviour
{
    ControllerEngine _refController;
    [Header("Level 2")]
    public bool
        ShowLevel2Name,
        ShowLevel2State,
        ShowLevel2Description,
        ShowLevel2Upgrade;

    public Color Green { get { return new Color(96f / 255, 1, 0); } }
    public Color Red { get { return new Color(221f / 255, 0f, 0f); } }

    protected virtual void Start()
    {
        // Requires a ControllerEngine on the same GameObject; every section builder reads from it.
        _refController = GetComponent<ControllerEngine>();
    }

    public virtual void OnMouseEnter()
    {
        this.InvokeActionWithDelay(() =>
        {
            // The UI check runs when the delay ends, not on enter, so a panel opened during the
            // wait suppresses that stage.
            if (EventSystem.current.IsPointerOverGameObject())
                return;
            ActiveLevel1();
        }, InfoBulleV2.TimingLevel1);
        this.InvokeActionWithDelay(() =>
        {
            if (EventSystem.current.IsPointerOverGameObject())
                return;
            ActiveLevel2();
        }, InfoBulleV2.TimingLevel2);
    }

    public virtual void ActiveLevel1()
    {
        Singleton<InfoBulleV2>.Access.ClearInfobulle();
    }

    public virtual void ActiveLevel2()
    {
        InfoBulleV2 infobulle = Singleton<InfoBulleV2>.Access;
        infobulle.ClearInfobulle();

        if (ShowLevel2Name)
            AddEngineName(infobulle);

        if (ShowLevel2State)
            AddEngineState(infobulle);

        if (ShowLevel2Upgrade)
            AddEngineUpgrade(infobulle);

        if (ShowLevel2Description)
            AddEngineDescription(infobulle);

        infobulle.ToggleBubble(true);
    }

    protected void AddEngineName(InfoBulleV2 infobulle)
    {
        infobulle.AddNewLine(Color.white, false, false, true, true, false);
        // The engine symbol is optional; without it the name line starts with the spacing alone.
        if (_refController.EngineSymbol != null)
            infobulle.AddNewImage(_refController.EngineSymbol, Color.white, 40, 40);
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

    protected void AddEngineUpgrade(InfoBulleV2 infobulle)
    {
        infobulle.AddYellowSeparator();
        infobulle.AddNewLine(Color.white, false, false, false, true, false);
        foreach (var upgrade in _refController.Upgrades)
        {
            // Installed upgrades are drawn in white and the others in the same translucent grey
            // used for the row background.
            var IsUpgradeInstalled = upgrade.Installed ? Color.white : new Color(0.566f, 0.566f, 0.566f, 0.192f);
            infobulle.AddNewLine(new Color(0.566f, 0.566f, 0.566f, 0.192f), upgrade.Installed, true, true, false, false);
            // The row is fixed at 38 high and not stretched in width, to fit the 38×38 icon beside
            // the name.
            infobulle.CurrentChild.GetComponent<UnityEngine.UI.HorizontalLayoutGroup>().childForceExpandWidth = false;
            infobulle.CurrentChild.GetComponent<RectTransform>().sizeDelta = new Vector2(infobulle.CurrentChild.GetComponent<RectTransform>().sizeDelta.x, 38);
            infobulle.AddNewImage(upgrade.Symbol, IsUpgradeInstalled, 38, 38);
            // A 1×38 image with no sprite, tinted like the icon, drawn between the icon and the
            // name.
            infobulle.AddNewImage(null, IsUpgradeInstalled, 1, 38);
            infobulle.AddHorizontalSpace(3);
            infobulle.AddCstShortText(
                () => upgrade.Name,
                InfoBulleV2.FontType.TitiliumSemiBold,
                () => upgrade.Installed ? Color.white : new Color(0.566f, 0.566f, 0.566f, 0.192f),
                false,
                false,
                false,
                false,
                true,
                18f);
            // Called after each row, before the next upgrade's AddNewLine.
            infobulle.UpCurrentChild();
        }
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
        // Names the description element so it can be told apart in the hierarchy.
        infobulle.CurrentChild.gameObject.name = "engine description";
    }

    public virtual void OnMouseExit()
    {
        Singleton<InfoBulleV2>.Access.ToggleBubble(false);
        StopAllCoroutines();
    }
}
