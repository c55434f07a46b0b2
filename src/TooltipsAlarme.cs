/*
 * Shows a room's oxygen concentration in the shared bubble for an alarm. Level 1 adds the reading;
 * level 2 clears the bubble, re-adds the reading and appends the engine description. The value and
 * its color are read from the alarm's room each time the lambdas run.
 */
using UnityEngine;
using UnityEngine.Localization;
using MimeRia.Engine;


public class TooltipsAlarme : ToolTipsEngine
{
    private AlarmController _refAlarm;
    public LocalizedString ConcentrationOxyg;
    

    protected override void Start()
    {
        base.Start();
        _refAlarm = this.GetComponent<AlarmController>();
    }
    public override void ActiveLevel1()
    {
        var Instance = InfoBulleV2.Access;
        // Level 1 adds no engine name and does not clear first, unlike level 2.
        Instance.AddNewLine(Color.white, false, false, true, true, false);
        Instance.AddCstShortText(() => UtilityClass.Translate(ConcentrationOxyg), InfoBulleV2.FontType.TitiliumRegular, () => Color.white, false, false, false, false, false, 21.5f);
        // Below 30 the value turns Red, otherwise Green: 25.34 is shown as ": 25.3%" in Red.
        Instance.AddCstShortText(() => string.Format(": {0:F1}%", _refAlarm.RefRoom.Oxygen.Value), InfoBulleV2.FontType.TitiliumRegular, () => _refAlarm.RefRoom.Oxygen.Value < 30 ? Red : Green, true, false, false, false, false, 21.5f);
        Instance.ToggleBubble(true);

    }
    public override void ActiveLevel2()
    {
        var Instance = InfoBulleV2.Access;
        Instance.ClearInfobulle();
        Instance.AddNewLine(Color.white, false, false, true, true, false);
        Instance.AddCstShortText(() => UtilityClass.Translate(ConcentrationOxyg), InfoBulleV2.FontType.TitiliumRegular, () => Color.white, false, false, false, false, false, 21.5f);
        Instance.AddCstShortText(() => string.Format(": {0:F1}%", _refAlarm.RefRoom.Oxygen.Value), InfoBulleV2.FontType.TitiliumRegular, () => _refAlarm.RefRoom.Oxygen.Value < 30 ? Red : Green, true, false, false, false, false, 21.5f);

        AddEngineDescription(Instance);
        Instance.ToggleBubble(true);

    }
}
