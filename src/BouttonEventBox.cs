/*
 * A clickable event-choice button built on UI_HelpBubble. Initialize stores the click callback,
 * sets the label and skill badge, applies colors, and builds the tooltip from a localized string
 * plus a skill line. The pointer handlers call the base bubble first. They then check
 * enableButton, which Disabled sets, to decide whether hovering highlights and whether a click
 * runs OnClick and then OnClickEvent.
 */
using MimeRia.Character;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.SmartFormat;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.EventSystems;

public class BouttonEventBox : UI_HelpBubble
{
    [SerializeField] private Image Background;
    [SerializeField] private Image icon;
    [SerializeField] private TMP_Text Text;
    [SerializeField] private bool useText = true;
    [SerializeField] private bool useIcon;

    [SerializeField] private SkillButtonUI skillButtonUI;

    UnityAction OnClick;
    public UnityEvent OnClickEvent;

    public Color Black;
    public Color Yellow;

    public SKILL currentSkill;
    public string CurrentSkillName;
    public string CharName;
    public int CurrentSkillLevel;

    /// <summary>
    /// Shows or hides the icon and label from the two flags. Initialize, Disabled and HighLight
    /// write to Text and icon only when these flags are on.
    /// </summary>
    void Start()
    {
        if (icon != null)
            icon.gameObject.SetActive(useIcon);

        if (Text != null)
            Text.gameObject.SetActive(useText);
    }

    public void Initialize(UnityAction onClick, ControllerChar character, SKILL associatedSkill, string bouttonText = null, LocalizedString tooltip = null, bool disable = false)
    {
        currentSkill = associatedSkill;

        OnClick = onClick;

        if(useText)
            Text.text = bouttonText;

        skillButtonUI.gameObject.SetActive(associatedSkill != SKILL.NONE);

        // HighLight runs before Disabled so that its black background does not overwrite the gray
        // of a disabled button.
        HighLight(false);
        Disabled(disable);

        System.Text.StringBuilder tooltipBuilder = new("");

        // A passed tooltip replaces the inherited LOC_ToolTip; with null the existing one is kept
        // and still translated, with Formatteur as the format source when it is set.
        if (tooltip != null)
            LOC_ToolTip = tooltip;

        if (LOC_ToolTip != null)
        {
            tooltipBuilder.Append(LOC_ToolTip.Translate(Formatteur != null ? Formatteur : this));
        }

        if(currentSkill != SKILL.NONE) 
        {
            CurrentSkillName = character.GetSkillTranslatedName(currentSkill);
            CharName = character.CharacterFullName;
            CurrentSkillLevel = character.GetCharacterSkill(currentSkill);

            skillButtonUI.Initialize(currentSkill, CurrentSkillLevel);

            // The newline is added only when the localized part produced text, so a tooltip with
            // only the skill line has no leading blank line.
            if(tooltipBuilder.ToString() != "")
                tooltipBuilder.Append("\n");

            // A level above zero picks the GOOD key, and zero or below picks the BAD one. The
            // template is formatted against this object, whose public fields were filled just
            // above.
            tooltipBuilder.Append(Smart.Format(LocalizationManager.Translate("Tooltips", CurrentSkillLevel > 0 ? "TOOLTIP_EVENT_BUTTON_SKILL_GOOD" : "TOOLTIP_EVENT_BUTTON_SKILL_BAD"), this));
        }

        // Tooltip is replaced only when some text was built; otherwise the value held by the base
        // class stays.
        if(tooltipBuilder.ToString() != "")
            Tooltip = () => tooltipBuilder.ToString();
    }

    public void Disabled(bool value)
    {
        enableButton = !value;

        Background.color = value ? new Color(.34f, .34f, .34f) : Black;

        if (useText)
            Text.color = Color.white;

        if (useIcon)
            icon.color = Color.white;
    }

    public void HighLight(bool value)
    {
        Background.color = value ? Yellow : Black;

        if (useText)
            Text.color = value ? Black : Color.white;

        if (useIcon)
            icon.color = value ? Black : Color.white;
    }


    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);

        if(enableButton)
            HighLight(true);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);

        if(enableButton)
            HighLight(false);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);

        if (enableButton)
        {
            OnClick?.Invoke();
            OnClickEvent?.Invoke();
            HighLight(false);
        }
    }
}
