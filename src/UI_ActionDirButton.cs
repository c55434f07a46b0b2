/*
 * Renders one option of a character's action menu from an ActionButton and runs it on release.
 * Initialize copies name, icon and skill into the widgets and builds a tooltip that can add a
 * localized line about the selected character's level in the action's skill. It also tints the
 * skill frame from that level. RefreshButtonColors recolours the button for normal, hover and
 * unavailable states, with unavailability overriding the requested state. A release on an
 * available button runs OnClick and destroys the whole menu. ActionButton holds the data and its
 * defaults, including an always-true availability check and tooltips looked up from the
 * localization table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.SmartFormat;
using UnityEngine.UI;

public class UI_ActionDirButton : UI_HelpBubble, IPointerDownHandler
{
    #region Variables

    #region reffs
    [Header("Ref")]
    [SerializeField] private UI_ActionDirController ActionDir;
    [SerializeField] private Image Background;
    [SerializeField] private Image Outline;
    [SerializeField] private Image Icone;
    [SerializeField] private Image BackgroundColored;
    [SerializeField] private Image OutlineColored;
    [SerializeField] private TMP_Text Text;

    [SerializeField] private SkillButtonUI skillButtonUI;

    /// <summary>
    /// Smart.Format receives this object, so the skill tooltip text can read these values; they are
    /// refilled each time the tooltip is computed.
    /// </summary>
    public string CurrentSkillName;
    public string CharName;
    public int CurrentSkillLevel;

    #endregion
    #region Fields
    [Header("design")]
    public ActionButton ActionInstruction;

    [Header("Colors")]
    public ColorManagerSO ColorMan;
    public Color Jaune;
    public Color Gris;
    public Color Noir;

    [SerializeField] private SKILL currentSkill;
    #endregion

    #endregion

    #region Acess methods

    public void Initialize(ActionButton actionInstruction, UI_ActionDirController actionDirController)
    {
        currentSkill = actionInstruction.Skill;

        // ActionInstruction must be set before RefreshButtonColors below, which calls its
        // Available check.
        ActionInstruction = actionInstruction;
        Text.SetText(ActionInstruction.Name);
        if (actionInstruction.Icon != null)
        {
            Icone.sprite = actionInstruction.Icon;
        }
        ActionDir = actionDirController;

        RefreshButtonColors(State.Normal);

        // Only a non-null override is pushed to the menu controller; otherwise the controller
        // keeps its current value.
        if (actionInstruction.overridePosition != null)
        {
            actionDirController.OverridePosition = actionInstruction.overridePosition;
        }

        // Evaluated on each call, so skill level and names follow whichever character is selected
        // then; each evaluation also fills CurrentSkillName, CharName and CurrentSkillLevel.
        Func<string> calTooltip = () =>
        {
            StringBuilder generatedText = new StringBuilder("");

            if (actionInstruction.Tooltip != null)
            {
                generatedText.Append(actionInstruction.Tooltip());
            }

            if (currentSkill != SKILL.NONE)
            {
                var character = Singleton<MimeRia.Character.CharacterManager>.Access.GetSelectedCharacter();
                CurrentSkillName = character.GetSkillTranslatedName(currentSkill);
                CharName = character.CharacterFullName;
                CurrentSkillLevel = character.GetCharacterSkill(currentSkill);

                // A newline separates the skill line only when instruction tooltip text precedes
                // it.
                if (generatedText.ToString() != "") generatedText.Append("\n");

                // A level above 0 picks the GOOD text; 0 or below picks BAD.
                string formatBaseStr = LocalizationManager.Translate("Tooltips", CurrentSkillLevel > 0 ? "TOOLTIP_EVENT_BUTTON_SKILL_GOOD" : "TOOLTIP_EVENT_BUTTON_SKILL_BAD");
                generatedText.Append(Smart.Format(formatBaseStr, this));
            }

            return generatedText.ToString();
        };

        // Evaluated once here, both to decide whether to replace the inherited Tooltip and to fill
        // the skill fields that UpdateTooltip reads next. Example: with no skill and a tooltip
        // returning null, StringBuilder appends nothing, the result is empty and the inherited
        // Tooltip stays.
        if (calTooltip() != "") Tooltip = calTooltip;

        if (actionInstruction.SpecificInfobullConstructor != null) SpecificInfobullConstructor = actionInstruction.SpecificInfobullConstructor;

        // The skill badge and coloured frame are shown only for actions tied to a skill.
        skillButtonUI.gameObject.SetActive(!(actionInstruction.Skill == SKILL.NONE));
        BackgroundColored.gameObject.SetActive(!(actionInstruction.Skill == SKILL.NONE));
        OutlineColored.gameObject.SetActive(!(actionInstruction.Skill == SKILL.NONE));

        UpdateTooltip();
    }

    private void UpdateTooltip()
    {
        if(currentSkill != SKILL.NONE)
        {
            BackgroundColored.color = MimeRia.Character.CharacterSkills.GetCharacterSkillColor(CurrentSkillLevel,true);
            OutlineColored.color = MimeRia.Character.CharacterSkills.GetCharacterSkillColor(CurrentSkillLevel, false);

            skillButtonUI.Initialize(currentSkill, CurrentSkillLevel);
        }
    }

    #endregion

    #region Main methods

    public enum State
    {
        Normal,
        OnHover,
        NotAvailable
    }

    [EasyButtons.Button]
    private void RefreshButtonColors(State state)
    {

        // An unavailable action is always drawn greyed, even when hover was requested.
        if (!ActionInstruction.Available())
        {
            state = State.NotAvailable;
        }

        switch (state)
        {
            case State.Normal:
                Background.color = Noir;
                Outline.color = Gris;
                Icone.color = Color.white;
                Text.color = Color.white;

                BackgroundColored.gameObject.SetActive(!(currentSkill == SKILL.NONE));
                OutlineColored.gameObject.SetActive(!(currentSkill == SKILL.NONE));

                if (currentSkill != SKILL.NONE)
                {
                    skillButtonUI.ChangeColor(MimeRia.Character.CharacterSkills.GetCharacterSkillColor(CurrentSkillLevel, false));
                }

                break;
            case State.OnHover:
                Background.color = Jaune;
                Outline.color = Noir;
                Icone.color = Noir;
                Text.color = Noir;

                // On hover the skill-coloured frame is hidden and the badge turns black to match
                // the yellow background.
                BackgroundColored.gameObject.SetActive(false);
                OutlineColored.gameObject.SetActive(false);

                if (currentSkill != SKILL.NONE)
                {
                    skillButtonUI.ChangeColor(Noir);
                }

                break;
            case State.NotAvailable:
                Background.color = Noir;
                Outline.color = Gris;
                Icone.color = Gris;
                Text.color = Gris;

                BackgroundColored.gameObject.SetActive(!(currentSkill == SKILL.NONE));
                OutlineColored.gameObject.SetActive(!(currentSkill == SKILL.NONE));

                if (currentSkill != SKILL.NONE)
                {
                    skillButtonUI.ChangeColor(MimeRia.Character.CharacterSkills.GetCharacterSkillColor(CurrentSkillLevel, false));
                }
                break;

        }
    }

    #endregion

    #region Event methods

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        RefreshButtonColors(State.OnHover);

        FMODUnity.RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnHover");
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        RefreshButtonColors(State.Normal);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!ActionInstruction.Available()) return;
        FMODUnity.RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnClick");
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        // Unavailable buttons ignore the release entirely, including the base handler.
        if (!ActionInstruction.Available()) return;
        base.OnPointerUp(eventData);
        // Skill actions other than INFORMATIC first trigger the character's validation dialogue.
        if(ActionInstruction.Skill != SKILL.NONE && ActionInstruction.Skill != SKILL.INFORMATIC)
        {
            Singleton<MELRONIA.Dialogues>.Access.ValidationDialogue(ActionInstruction.Character,ActionInstruction.Skill);
        }

        FMODUnity.RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnClick");
        ActionInstruction.OnClick.Invoke();
        // Destroys the whole action menu after the action runs, so one click consumes the menu.
        Destroy(ActionDir.gameObject);
    }

    #endregion
}

/// <summary>
/// Action button instruction, can be used to create a word bubble in action
/// </summary>
[Serializable]
public class ActionButton
{
    public string Name;
    public UnityEngine.Events.UnityAction OnClick;
    public Func<bool> Available;
    public Func<string> Tooltip;
    public ControllerInteractable TargetInteraction;
    public MimeRia.Character.ControllerChar Character;
    public SKILL Skill;

    /// <summary>
    /// Fonction d'override de la position de l'objets
    /// </summary>
    public Func<Vector3> overridePosition;
    /// <summary>
    /// Action qui permet de modifier les uis de croyance spécifiquement
    /// </summary>
    public Action SpecificInfobullConstructor;

    public Sprite Icon;
    /// <summary>
    /// Shows name verbatim as the label; an unspecified availability check becomes always
    /// available.
    /// </summary>
    public ActionButton(string name, MimeRia.Character.ControllerChar character, ControllerInteractable target, Func<bool> available = null,Func<string> tooltip = null, UnityAction SetActionState = null, SKILL skill = SKILL.NONE, Sprite symbol = null)
    {
        this.Name = name;
        this.Character = character;
        this.TargetInteraction = target;
        this.OnClick = SetActionState;
        Available = available ?? (()=>true);
        Tooltip = tooltip;
        Skill = skill;
        Icon = symbol;
    }
    /// <summary>
    /// Translates acionTabName from the Action table for the label and, when no tooltip is given,
    /// looks up keys built from the same name.
    /// </summary>
    public ActionButton(MimeRia.Character.ControllerChar character, ControllerInteractable target,string acionTabName, Func<bool> available = null, Func<string> tooltip = null, UnityAction onClick = null, SKILL skill = SKILL.NONE, Sprite icon = null)
    {
        this.Name = LocalizationManager.Translate("Action", acionTabName);
        this.Character = character;
        this.TargetInteraction = target;
        this.OnClick = onClick;
        Available = available ?? (() => true);
        Tooltip = tooltip;
        Skill = skill;
        Icon = icon;

        if(tooltip == null)
        {
            // A general _TOOLTIPS entry wins; otherwise a _TOOLTIPS_NOT_AVAILABLE entry is shown
            // only while Available returns false, and null is returned while it is available.
            if (LocalizationManager.KeyExist("Action", acionTabName + "_TOOLTIPS"))
            {
                Tooltip = () => LocalizationManager.Translate("Action", acionTabName + "_TOOLTIPS");
            }
            else if(LocalizationManager.KeyExist("Action", acionTabName + "_TOOLTIPS_NOT_AVAILABLE"))
            {
                Tooltip = () => {
                    // Available is read from the field at call time, so a check replaced later,
                    // for instance through Do, is the one consulted.
                    if(!Available()) return LocalizationManager.Translate("Action", acionTabName + "_TOOLTIPS_NOT_AVAILABLE");
                    return null;
                };
            }
        }
    }

    /// <summary>
    /// Runs the configurator on this instance and returns it, so setup can be chained after
    /// construction.
    /// </summary>
    public ActionButton Do(Action<ActionButton> action)
    {
        action(this);
        return this;
    }

    /// <summary>
    /// Queried from the character on every read, so it follows changes in skill level.
    /// </summary>
    public int SkillLevel => Character.GetCharacterSkill(Skill);

    /// <summary>
    /// Return the List with Only This
    /// </summary>
    public List<ActionButton> ToList()
    {
        List<ActionButton> list = new List<ActionButton>();
        list.Add(this);
        return list;
    }
}
