/*
 * Makes a radio-style tab button. A click, or Start when ClickOnStart is set, invokes OnClicked,
 * clears IsSelected and the highlight on every LinkedButton, then selects and highlights this
 * button. Hovering highlights the button and plays a sound; leaving restores the highlight from
 * IsSelected.
 */
using System.Collections.Generic;
using DG.Tweening;
using EasyButtons;
using FMODUnity;

using TMPro;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_ButtonModuleSelection : UI_HelpBubble
{
    [SerializeField] private Image Background;
    [SerializeField] private TMP_Text Text;
    [SerializeField] private Color CloseBlack, Yellow, BackgroundCol;
    [SerializeField] private UnityEvent OnClicked;
    [SerializeField] private List<UI_ButtonModuleSelection> LinkedButton;
    [SerializeField] private bool ClickOnStart;
    public bool IsSelected = false;

    void Start()
    {
        if (ClickOnStart)
        {
            OnSelection();
        }
    }
    void OnSelection()
    {
        OnClicked?.Invoke();
        foreach (var item in LinkedButton)
        {
            item.IsSelected = false;
            item.HighLigth(false);
        }
        // This button is selected after the loop, so it ends selected even if LinkedButton
        // contains it.
        IsSelected = true;
        HighLigth(true);
    }
    [Button]
    public void HighLigth(bool value)
    {
        // Highlighted means a Yellow background with CloseBlack text; otherwise BackgroundCol with
        // white text.
        Background.color = value ? Yellow : BackgroundCol;
        Text.color = value ? CloseBlack : Color.white;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnClick");
        OnSelection();
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        HighLigth(true);
        RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnHover");
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        // On exit a selected button stays yellow, so only the hover highlight goes away.
        HighLigth(IsSelected);
        base.OnPointerExit(eventData);
    }
}
