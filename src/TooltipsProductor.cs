/*
 * Builds the hover bubble for a production engine: name, then a block of rows showing the
 * production rate and the stored amount against capacity. Level 2 starts from an empty bubble and
 * also adds the time until storage is full and the upgrade section. Each inner row is added with
 * AddNewLine and followed by UpCurrentChild before the next row is added.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TooltipsProductor : ToolTipsEngine
{
    #region IMPLEMENTATION
    private ControllerProductor _refProductor;
    public UnityEngine.Localization.LocalizedString UnitWordProduction;
    public UnityEngine.Localization.LocalizedString UnitWordStorage;
    public UnityEngine.Localization.LocalizedString StateProductor3;
    protected override void Start()
    {
        base.Start();
        _refProductor = this.GetComponent<ControllerProductor>();

    }
    public override void ActiveLevel1()
    {
        var Instance = InfoBulleV2.Access;
        AddEngineName(Instance);
        // This first AddNewLine takes different flags from the row calls, and its child carries a
        // VerticalLayoutGroup whose spacing is set to 0 through the shared
        // HorizontalOrVerticalLayoutGroup base.
        Instance.AddNewLine(Color.white, false, false, false, true, false);
        (Instance.CurrentChild.GetComponent<VerticalLayoutGroup>() as HorizontalOrVerticalLayoutGroup).spacing = 0f;
        Instance.AddNewLine(Color.white, false, true, true, true, false);
        Instance.AddCstShortText(() => UtilityClass.Translate(UnitWordProduction, _refProductor), InfoBulleV2.FontType.TitiliumRegular, () => Color.white, false, false, false, false, false, 21.5f);
        // The rate is shown as returned, without fixed decimals.
        Instance.AddCstShortText(() => string.Format(" +{0}kg/min", _refProductor.ProductionPerMinute()), InfoBulleV2.FontType.TitiliumRegular, () => Green, true, false, false, false, false, 21.5f);
        Instance.UpCurrentChild();
        Instance.AddNewLine(Color.white, false, true, true, true, false);
        Instance.AddCstShortText(() => UtilityClass.Translate(UnitWordStorage, _refProductor), InfoBulleV2.FontType.TitiliumRegular, () => Color.white, false, false, false, false, false, 21.5f);
        // The color delegate is chosen here, once, from StoackageIsNearlyFull when the line is
        // built, so it stays fixed while the bubble is shown; the time row below checks the flag
        // inside its lambda instead.
        Instance.AddCstShortText(() => string.Format(" {0}kg/{1}kg", _refProductor.Quantity, _refProductor.Stockage), InfoBulleV2.FontType.TitiliumRegular, _refProductor.StoackageIsNearlyFull ? (Func<Color>)(() => Red) : () => Green, true, false, false, false, false, 21.5f);
        Instance.UpCurrentChild();


        AddEngineDescription(Instance);
        Instance.ToggleBubble(true);

    }
    public override void ActiveLevel2()
    {
        var Instance = InfoBulleV2.Access;
        // Level 2 clears first and repeats the level 1 rows before adding the time and upgrade
        // parts.
        Instance.ClearInfobulle();
        AddEngineName(Instance);
        Instance.AddNewLine(Color.white, false, false, false, true, false);
        (Instance.CurrentChild.GetComponent<VerticalLayoutGroup>() as HorizontalOrVerticalLayoutGroup).spacing = 0f;
        Instance.AddNewLine(Color.white, false, true, true, true, false);
        Instance.AddCstShortText(() => UtilityClass.Translate(UnitWordProduction, _refProductor), InfoBulleV2.FontType.TitiliumRegular, () => Color.white, false, false, false, false, false, 21.5f);
        Instance.AddCstShortText(() => string.Format(" +{0}kg/min", _refProductor.ProductionPerMinute()), InfoBulleV2.FontType.TitiliumRegular, () => Green, true, false, false, false, false, 21.5f);
        Instance.UpCurrentChild();

        Instance.AddNewLine(Color.white, false, true, true, true, false);
        Instance.AddCstShortText(() => UtilityClass.Translate(UnitWordStorage, _refProductor), InfoBulleV2.FontType.TitiliumRegular, () => Color.white, false, false, false, false, false, 21.5f);
        Instance.AddCstShortText(() => string.Format(" {0}kg/{1}kg", _refProductor.Quantity, _refProductor.Stockage), InfoBulleV2.FontType.TitiliumRegular, _refProductor.StoackageIsNearlyFull ? (Func<Color>)(() => Red) : () => Green, true, false, false, false, false, 21.5f);
        Instance.UpCurrentChild();

        Instance.AddNewLine(Color.white, false, true, true, true, false);
        Instance.AddCstShortText(() => UtilityClass.Translate(StateProductor3, _refProductor), InfoBulleV2.FontType.TitiliumRegular, () => Color.white, false, false, false, false, false, 21.5f);
        // Only Minutes and Seconds are formatted, each with two digits: 1 min 5 s shows " 01 min
        // 05 s", and the hours of the TimeSpan are not displayed.
        Instance.AddCstShortText(() => string.Format(" {0:00} min {1:00} s", _refProductor.TimeBeforeFullStorage.Minutes , _refProductor.TimeBeforeFullStorage.Seconds), InfoBulleV2.FontType.TitiliumRegular, () => _refProductor.StoackageIsNearlyFull ? Red : Green, true, false, false, false, false, 21.5f);
        Instance.UpCurrentChild();

        AddEngineUpgrade(Instance);
        AddEngineDescription(Instance);
        Instance.ToggleBubble(true);

    }
    #endregion
}
