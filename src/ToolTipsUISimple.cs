/*
 * Simple hover tooltip driven by inspector settings: level 1 shows an optional icon and a short
 * title, and level 2 rebuilds level 1, then appends a separator and a long description. Each text
 * is either plain or localized, optionally formatted with a formateur component. Both levels share
 * one delay, and extra callbacks can run on pointer enter and exit.
 */
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[System.Serializable]
public class ToolTipsUISimple : ToolTipsUI
{
    public bool useIcon = true, useText = true, useDescription = true;
    public UISimple textValues;
    public UISimple descriptionValues;
    public Sprite iconSprite;

    public UnityAction OnEnterAction;
    public UnityAction OnExitAction;

    public override void ActiveLevel1()
    {
        // With useText off, level 1 adds nothing and does not open the bubble, since the base call
        // is skipped.
        if (!useText) return;
        infobulle.ClearInfobulle();
        this.infobulle.AddNewLine(Color.white, false, false, true, true, false);
        if (iconSprite != null && useIcon)
        {
            this.infobulle.AddNewImage(this.iconSprite, Color.white, 40f, 40f);
            this.infobulle.AddHorizontalSpace(7f, false);
        }


        // Plain text is skipped when it is empty; localized text is skipped when no
        // LocalizedString is set.
        if (!textValues.isLocalized)
        {
            if (textValues.text != string.Empty)
                this.infobulle.AddCstShortText(() => textValues.text, textValues.fontType, () => textValues.fontColor, textValues.refreshEachFrame, false, textValues.italic, textValues.underline, textValues.upercase, textValues.fontSize);
        }

        else if (textValues.textLocalized != null)
        {
            // Translation runs inside the lambda each time the bubble evaluates it; the formateur
            // overload is used only when one is assigned.
            this.infobulle.AddCstShortText(() => textValues.formateur == null ? UtilityClass.Translate(textValues.textLocalized) : UtilityClass.Translate(textValues.textLocalized, textValues.formateur), textValues.fontType, () => textValues.fontColor, textValues.refreshEachFrame, false, textValues.italic, textValues.underline, textValues.upercase, textValues.fontSize);
        }

        base.ActiveLevel1();
    }


    public override void ActiveLevel2()
    {
        // With useDescription off, level 2 does nothing, leaving level 1's content in place.
        if (!useDescription) return;
        // Level 1 clears and refills the bubble first, so the description is appended below a
        // fresh title.
        ActiveLevel1();
        if (!descriptionValues.isLocalized)
        {
            if (descriptionValues.text != string.Empty)
            {
                infobulle.AddYellowSeparator();
                infobulle.AddLongText(() => descriptionValues.text, descriptionValues.fontColor, descriptionValues.refreshEachFrame, 410f, descriptionValues.italic, descriptionValues.underline, descriptionValues.upercase, descriptionValues.fontSize);
            }
        }

        else if (descriptionValues.textLocalized != null)
        {
            infobulle.AddYellowSeparator();
            infobulle.AddLongText(() => descriptionValues.formateur == null ? UtilityClass.Translate(descriptionValues.textLocalized) : UtilityClass.Translate(descriptionValues.textLocalized, descriptionValues.formateur), descriptionValues.fontColor, descriptionValues.refreshEachFrame, 410f, descriptionValues.italic, descriptionValues.underline, descriptionValues.upercase, descriptionValues.fontSize);
        }

        base.ActiveLevel2();
    }
    public override void OnPointerEnter(PointerEventData p)
    {
        base.OnPointerEnter(p);
        OnEnterAction?.Invoke();
    }

    public override void OnPointerExit(PointerEventData p)
    {
        base.OnPointerExit(p);
        OnExitAction?.Invoke();
    }
    /// <summary>
    /// Level 2 uses the level 1 delay, so both levels are scheduled with the same wait after
    /// pointer enter.
    /// </summary>
    protected override float TimingLevel2 => TimingLevel1;


}
