using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using MimeRia.Engine;

/// <summary>
/// Builds the EVA module's tooltip at two levels from the ControllerModuleEVA on the same
/// GameObject. Level 1 appends the name, the state line and the description to the bubble as it
/// stands. Level 2 clears it first, removes the spacing, enlarges the state line and adds upgrades.
/// The state colour is a delegate, so it shows green or red from HasEva as it is when evaluated.
/// </summary>
public class TooltipsEVA : ToolTipsEngine
{

    private ControllerModuleEVA _refEva;
    public LocalizedString StateEVaInside;

    public LocalizedString StateAverageO2;
    
    protected override void Start()
    {
        base.Start();

        // _refEva is set only here, so the Active methods rely on Start having run.
        _refEva = GetComponent<ControllerModuleEVA>();
    }
    public override void ActiveLevel1()
    {
        var infobulle = Singleton<InfoBulleV2>.Access;
        
        AddEngineName(infobulle);

        infobulle.AddNewLine();
        infobulle.AddCstShortText(() => LocalizationManager.Translate("Engine state", "STATE_EVA_MODULE_1", _refEva), font: InfoBulleV2.FontType.TitiliumBold, color: () => _refEva.HasEva.Value ? Color.green : Color.red);


        AddEngineDescription(infobulle);
        infobulle.ToggleBubble();
    }

    public override void ActiveLevel2()
    {
        
        var infobulle = Singleton<InfoBulleV2>.Access;
        infobulle.ClearInfobulle();
        AddEngineName(infobulle);

        infobulle.AddNewLine(horizontalLine: true);
            
        infobulle.CurrentChild.GetComponent<VerticalLayoutGroup>().spacing = 0;
        infobulle.AddCstShortText(() => LocalizationManager.Translate("Engine state", "STATE_EVA_MODULE_1", _refEva), font: InfoBulleV2.FontType.TitiliumBold, color: () => _refEva.HasEva.Value ? Color.green : Color.red, fontSize: 20);

        AddEngineUpgrade(infobulle);
        AddEngineDescription(infobulle);
        infobulle.ToggleBubble();
            
    }
}
