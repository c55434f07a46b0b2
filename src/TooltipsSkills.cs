/*
 * Skill tooltip: level 1 shows the localized skill name with a signed, colored bonus, and level 2
 * repeats it, then appends a separator and a localized description. UISimple holds the per-text
 * settings used by this tooltip and the simple tooltip.
 */
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class TooltipUISkill : ToolTipsUI
{
    public UISimple textValues;
    public UISimple descriptionValues;
    public int bonus;
    public override void ActiveLevel1()
    {
        infobulle.ClearInfobulle();
        // A zero bonus adds nothing; +3 appends " +3" inside a green rich-text color tag, and -2
        // appends "-2" in a second color, its minus sign coming from ToString.
        string bonusStr = "";
        if (bonus > 0)
        {
            bonusStr = "<color=#00FF00> +" + bonus.ToString() + "</color>";
        }
        else if (bonus < 0)
        {
            bonusStr = "<color=#E92D08>" + bonus.ToString() + "</color>";
        }
        // bonusStr is captured as built here, so later changes to bonus appear only on the next
        // ActiveLevel1.
        infobulle.AddLongText(() => UtilityClass.Translate(textValues.textLocalized, textValues.formateur) + bonusStr,
            textValues.fontColor, textValues.refreshEachFrame, 410f, textValues.italic, textValues.underline, textValues.upercase, textValues.fontSize);
        base.ActiveLevel1();
    }
    public override void ActiveLevel2()
    {
        ActiveLevel1();
        infobulle.AddYellowSeparator();
        infobulle.AddLongText(() => UtilityClass.Translate(descriptionValues.textLocalized, descriptionValues.formateur), descriptionValues.fontColor, descriptionValues.refreshEachFrame, 410f, descriptionValues.italic, descriptionValues.underline, descriptionValues.upercase, descriptionValues.fontSize);
        base.ActiveLevel2();
    }
}

[System.Serializable]
public class UISimple
{

    #region PARAMETERS
    public bool isLocalized = false;
    public LocalizedString textLocalized = null;
    public MonoBehaviour formateur = null;
    public string text = string.Empty;
    public bool refreshEachFrame = false;

    public bool bold = false;
    public bool italic = false;
    public bool underline = false;
    public bool upercase = false;
    public float fontSize = 20;
    public Color fontColor = Color.white;
    public InfoBulleV2.FontType fontType = InfoBulleV2.FontType.GilroyBold;
    #endregion


}
