/*
 * Menu button that turns yellow on hover and back to transparent with white text on exit, unless
 * it is selected. A click runs the base handling, then the action given to Initialize, if one was
 * set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UI_PannelOptionButton : UI_HelpBubble
{
    public Image Background;
    public TMP_Text Text;
    public UnityAction OnClick;
    public Color Black, Yellow, Transparent;

    public bool selected = false;

    private void OnEnable()
    {
        // Re-enabling a button restores the color that matches its selected flag.
        if (selected == false)
            UpdateColorWhite();
        
        else
            UpdateColorYellow();
    }

    public void Initialize(UnityAction onClick)
    {
        OnClick = onClick;
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        UpdateColorYellow();
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        UpdateColorWhite();
    }

    public void UpdateColorWhite()
    {
        // Selected buttons keep their yellow highlight when the pointer leaves.
        if (selected == false)
        {
            Background.color = Transparent;
            Text.color = Color.white;
        }
    }

    public void UpdateColorYellow()
    {
        Background.color = Yellow;
        Text.color = Black;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        // The null check makes a click before Initialize do nothing.
        OnClick?.Invoke();
    }
}
