/*
 * Builds the reactor's tooltip from the ControllerGenerator on the same object, fetched at Start.
 * Both levels add the engine name, a blank line, a state line and the description, then show the
 * bubble. The state line's text and color are delegates, so they follow Power after the bubble is
 * built: green for on, red for off. Level 2 differs only by clearing the bubble first.
 */
using EasyButtons;
using MimeRia.Engine;
using UnityEngine.Events;
using UnityEngine.Localization;

public class TooltipsReactor : ToolTipsEngine
{
    ControllerGenerator _refReactor;
    protected override void Start()
    {
        base.Start();
        // A generator must sit on the same object; otherwise the state delegates would hit a null
        // reference when evaluated.
        _refReactor = GetComponent<ControllerGenerator>();
    }

    public override void ActiveLevel1()
    {
        InfoBulleV2 Access = Singleton<InfoBulleV2>.Access;

        AddEngineName(Access);
        // create an empty line above all
        Access.AddNewLine(UnityEngine.Color.white, false, false, true, true, false);
        Access.AddCstShortText(() => LocalizationManager.Translate("Engine state",_refReactor.Power.Value? "REACTOR_ON" : "REACTOR_OFF"), InfoBulleV2.FontType.TitiliumBold, () => _refReactor.Power.Value ? UnityEngine.Color.green: UnityEngine.Color.red, false, false, false, false, true, 21.5f);
        AddEngineDescription(Access);
        Access.ToggleBubble(true);
    }
    public override void ActiveLevel2()
    {
        InfoBulleV2 Access = Singleton<InfoBulleV2>.Access;

        // Clearing first means level 2 replaces any earlier content instead of appending to it.
        Access.ClearInfobulle();
        AddEngineName(Access);
        // create an empty line above all
        Access.AddNewLine(UnityEngine.Color.white, false, false, true, true, false);

        Access.AddCstShortText(() => LocalizationManager.Translate("Engine state",_refReactor.Power.Value? "REACTOR_ON" : "REACTOR_OFF"), InfoBulleV2.FontType.TitiliumBold, () => _refReactor.Power.Value ? UnityEngine.Color.green: UnityEngine.Color.red, false, false, false, false, true, 21.5f);


        AddEngineDescription(Access);
        Access.ToggleBubble(true);
    }
}
