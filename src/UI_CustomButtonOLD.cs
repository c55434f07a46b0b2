/*
 * Colors a list of images and texts from two flags, greyed and activated, with the shared
 * ColorManager colors as defaults. Each ColorChangeImage may override any of its four colors,
 * while texts always use the shared colors. Changing either flag through its property recolors
 * only when the value differs, and Start applies the initial look. Hover paints the hover colors,
 * while exit and click repaint from the flags. A greyed button ignores click and release.
 */
using System;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;
using TMPro; using UnityEngine.EventSystems; using UnityEngine.UI;

/// <summary>
/// Per-image color set: each override flag makes its color field win over the matching ColorManager
/// color for that state; with the flag off the field is ignored.
/// </summary>
[Serializable]
public class ColorChangeImage
{
    public Image image;
    
    public bool overrideColorActive = false;
    public bool overrideColorInactive = false;
    public bool overrideColorHover = false;
    public bool overrideColorGreyed = false;
    
    public Color colorActive = Color.white;
    public Color colorInactive = Color.white;
    public Color colorHover = Color.white;
    public Color colorGreyed = Color.white;
}

public class UI_CustomButtonOLD : UI_HelpBubble
{
    [SerializeField] protected List<ColorChangeImage> _imageToHL;
    
    [SerializeField] protected List<TMP_Text> _textToHL;

    [SerializeField] protected UnityEvent _eventOnClick;
    
    protected float _alphaOnClick = 1;
    protected float _alphaOnHover = 0.7f;

    [SerializeField] private bool _greyedButton = false;
    [SerializeField] private bool _activateButton = true;

    public List<ColorChangeImage> ImageToHL => _imageToHL;
    
    protected Color InactiveColor => Singleton<GlobalRef>.Access.ColorManager.BtnInactiveColor;
    
    
    protected Color ActiveColor => Singleton<GlobalRef>.Access.ColorManager.BtnActiveColor;
    
    
    protected Color HoverColor => Singleton<GlobalRef>.Access.ColorManager.BtnHoverColor;
    
    
    protected Color GreyColor => Singleton<GlobalRef>.Access.ColorManager.BtnGreyedColor;
    
    public virtual bool ButtonActivated
    {
        get => _activateButton;
        set
        {
            bool oldValue = _activateButton;
            _activateButton = value;

            if (oldValue != value)
            {
                RefreshButtonColor();
            }
        }
    }
    
    public virtual bool ButtonGreyed
    {
        get => _greyedButton;
        set
        {
            var oldValue = _greyedButton;
            _greyedButton = value;

            if (oldValue != _greyedButton)
            {
                RefreshButtonColor();
            }
        }
    }

    private void Start()
    {
        RefreshButtonColor();
    }

    //Refresh button color
    public virtual void RefreshButtonColor()
    {
        foreach (var currImg in _imageToHL)
        {
            Color newColor;

            // Greyed takes priority over activated: with both true the image gets colorGreyed when
            // overrideColorGreyed is set, else GreyColor.
            if (ButtonGreyed)
            {
                if (currImg.overrideColorGreyed)
                {
                    newColor = currImg.colorGreyed;
                }
                else
                {
                    newColor = GreyColor;
                }
            }
            else if (ButtonActivated)
            {
                if (currImg.overrideColorActive)
                {
                    newColor = currImg.colorActive;
                }
                else
                {
                    newColor = ActiveColor;
                }
            }
            else
            {
                if (currImg.overrideColorInactive)
                {
                    newColor = currImg.colorInactive;
                }
                else
                {
                    newColor = InactiveColor;
                }
            }
            
            currImg.image.color = newColor;
        }
        
        foreach (var currText in _textToHL)
        {
            // Texts have no greyed color, so a greyed button that is activated still shows
            // ActiveColor on its texts while its images are greyed.
            currText.color = ButtonActivated ? ActiveColor : InactiveColor;

        }
    }

    public void AddListenerClick(UnityAction act)
    {
        // Listeners added here run on each non-greyed click, before the colors are refreshed.
        _eventOnClick.AddListener(act);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (!ButtonGreyed)
        {
            // The event runs before the repaint, so a listener that flips ButtonActivated or
            // ButtonGreyed is reflected; the repaint also replaces the hover colors even though
            // the pointer is still over the button.
            _eventOnClick?.Invoke();

            RefreshButtonColor();

            base.OnPointerClick(eventData);

            RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnClick");
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (!ButtonGreyed)
        {
            base.OnPointerUp(eventData);
        }
    }


    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);

        // Greyed buttons keep their greyed colors on hover, yet the hover sound below still plays.
        if (!ButtonGreyed)
        {
            foreach (var currImg in _imageToHL)
            {
                currImg.image.color = currImg.overrideColorHover ? currImg.colorHover : HoverColor;
            }

            foreach (var currText in _textToHL)
            {
                currText.color = HoverColor;
            }
        }

        RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnHover");
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        
        // Exit restores the flag-based colors in every case, undoing the hover colors.
        RefreshButtonColor();
    }
}
