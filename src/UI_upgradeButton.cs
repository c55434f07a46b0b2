/*
 * Displays one engine upgrade as a button whose colours reflect four states: installed,
 * unavailable, available, and available under the pointer. Initialize captures the slot and
 * terminal in closures. Available asks the installed engine on each call. OnClicked, set only for
 * uninstalled upgrades, pays the cost, resets progression and starts the terminal's install state.
 * The tooltip holds the name and description, plus cost and install time when the upgrade is not
 * installed, and is run through the localization smart formatter with this button as its argument.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using EasyButtons;
using MimeRia.Slot;
using MimeRia.Engine;
using MimeRia.Character;
using UnityEngine.Events;
using System;
using System.Text;

public class UI_upgradeButton : UI_HelpBubble
{
    [SerializeField] public Image Background;
    [SerializeField] public Image Symbol;
    [SerializeField] public Outline Otln;
    public Color GreenCol;
    public Color BackgroundCol;
    public Color GreyCol;

    public UnityAction OnClicked;


    public StringBuilder _tooltip;

    //STATES
    public bool Installed;
    /// <summary>
    /// Recomputed on every call, so availability follows the engine's current state each frame.
    /// </summary>
    public Func<bool> Available;
    private bool _mouseHover;

    public void Initialize(ControllerTerminal terminal, RoomSlot slot, Upgrade upgrade)
	{
        // Read once here; a later install does not change this value until the button is rebuilt.
        Installed = upgrade.Installed;
        Available = () => slot.InstalledEngine.UpgradeAvailableToConstruct(upgrade);

        Symbol.sprite = upgrade.Symbol;
        _tooltip = new StringBuilder(upgrade.Name + "\n" + upgrade.Description);

        // Evaluated only when the tooltip is requested, so the text appended to _tooltip below is
        // included, and placeholders resolve against this button.
        Tooltip = () => UnityEngine.Localization.SmartFormat.Smart.Format(_tooltip.ToString(), this);

        // Uses the same scaling as the engine install button: task speed times the adjusted action
        // length, rounded when shown.
        float installTime = CharacterManager.Access.GetSelectedCharacter().
            CharTaskSpeed * CharacterManager.Access.GetSelectedCharacter().ModifiedActionLength(upgrade.InstallLength, upgrade.InstallSkill, upgrade.InstallSkillImpact);
        if (!upgrade.Installed)
            _tooltip.Append("\n"+LocalizationManager.Access.LocalizedCost(upgrade.InstallCost) 
                + "\n" + LocalizationManager.Access.InstallTime(Mathf.RoundToInt(installTime)));

        // OnClicked is set for any upgrade not yet installed; availability is checked on click.
        if (!upgrade.Installed)
        {
            OnClicked = () =>
            {
                RessourceManager.Pay(upgrade.InstallCost);
                upgrade.Progression.Value = 0;
                terminal.SetStateByIndex(CharacterManager.Access.GetSelectedCharacter(), 1, true, false, -1, false).Invoke();
                PannelManager.Access.CloseCurrentPannel();
            };
        }

        RefreshButton();
    }

    /// <summary>
    /// Colours are refreshed every frame, which also calls Available every frame for an uninstalled
    /// upgrade.
    /// </summary>
    public void Update()
    {
        RefreshButton();
    }

    [Button]
    public void RefreshButton()
    {
        int buttonState;

        // Installed takes precedence over availability, so Available is only called for
        // uninstalled upgrades.
        if (Installed)
            buttonState = 1; //Installé
        else
        {
            if (!Available())
            {
                buttonState = 2; //Pas dispo
            }
            else
            {
                if (_mouseHover)
                    buttonState = 3; //Dispo et mouseover
                else
                    buttonState = 0; //Dispo et mouseleave
            }
        }

        switch (buttonState)
        {
            case 0: //Dispo et pas de mouserover
                Otln.effectColor = Color.white;
                Symbol.color = Color.white;
                Background.color = BackgroundCol;
                break;
            case 1: // Déjà installé
                Otln.effectColor = GreenCol;
                Symbol.color = GreenCol;
                Background.color = BackgroundCol;
                break;
            case 2: // Pas dispo
                Otln.effectColor = GreyCol;
                Symbol.color = GreyCol;
                Background.color = BackgroundCol;
                break;
            // The hover state inverts the resting look: the outline and symbol take the background
            // colour, and the background gets the highlight colour.
            case 3: // Dispo et moserover
                Otln.effectColor = BackgroundCol;
                Symbol.color = BackgroundCol;
                Background.color = UtilityClass.HexColor(255, 238, 0, 255);
                break;
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        // Available is checked again at click time; an installed upgrade does nothing.
        if (!Installed && Available())
        {
            OnClicked();
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        // The flag is set before refreshing so state 3 applies at once rather than on the next
        // frame.
        _mouseHover = true;
        RefreshButton();
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        _mouseHover = false;
        RefreshButton();
    }
}
