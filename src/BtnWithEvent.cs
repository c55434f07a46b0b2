/*
 * Drives a button whose background, label and icon colors show three looks: normal (Black
 * background, white content), highlighted (Yellow background, Black content) and disabled (grey
 * background, white content). Initialize stores a callback and sets the label and tooltip. It then
 * removes the highlight and applies the disabled flag in that order, so a disabled button ends
 * grey. Pointer enter, exit and click react only while enableButton is true, which Disabled sets.
 * A click runs the stored callback, then the inspector event, then drops the highlight.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization;
using UnityEngine.Events;
using MimeRia.Character;
using UnityEngine.EventSystems;
public class BtnWithEvent : UI_HelpBubble
{

    [SerializeField] private Image Background;
    [SerializeField] private Image icon;
    [SerializeField] private TMP_Text Text;
    
    [SerializeField] private bool useText = true;
    [SerializeField] private bool useIcon;
    
    private UnityAction OnClick;
    public UnityEvent OnClickEvent;
    
    public Color Black;
    public Color Yellow;
    
    /// <summary>
    /// Icon and label visibility follows the inspector flags, and the same flags gate every color
    /// change below, so a hidden part is never recolored.
    /// </summary>
    private void Start()
    {
        if (icon)
        {
            icon.gameObject.SetActive(useIcon);
        }
        if (Text)
        {
            Text.gameObject.SetActive(useText);
        }
    }
    
    public void Initialize(UnityAction onClick, ControllerChar character, string bouttonText = null, LocalizedString tooltip = null,bool disable = false)
    {
        OnClick = onClick;

        if (useText)
        {
            Text.text = bouttonText;
        }
        LOC_ToolTip = tooltip;
        HighLight(false);
        Disabled(disable);
    }

    public void Disabled(bool value)
    {
        enableButton = !value;
        // The disabled grey is 0.34 on each RGB channel with full alpha; passing false restores
        // the same Black background that HighLight(false) uses.
        Background.color = value ? new Color(0.34f, 0.34f, 0.34f) : Black;
        if (useText)
        {
            Text.color = Color.white;
        }
        if (useIcon)
        {
            icon.color = Color.white;
        }
    }

    public void HighLight(bool value)
    {
        Background.color = value ? Yellow : Black;
        if (useText)
        {
            Text.color = value ? Black : Color.white;
        }
        if (useIcon)
        {
            icon.color = value ? Black : Color.white;
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        if (enableButton)
        {
            HighLight(true);
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        if (enableButton)
        {
            HighLight(false);
        }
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
