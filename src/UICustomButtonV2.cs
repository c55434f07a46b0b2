/*
 * Colors a button's symbol, label and highlight images from a four-value state. It uses per-button
 * colors when CustomColors is set and the shared ColorManager colors otherwise, though the greyed
 * color always comes from ColorManager. Every write to State recolors at once. Pointer events move
 * the state: enter to Hover, exit and release to Normal, click to Click, with FMOD sounds on hover
 * and click. Greyed blocks every transition, and reactOnlyClick leaves only the click one, so such
 * a button stays in Click after being pressed.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI; using FMODUnity;

public class UICustomButtonV2 : UI_HelpBubble
{
    public enum ButtonState
    {
        Normal,
        Hover,
        Click,
        Greyed
    }
    
    [Header("références")]
    public TMP_Text Text;
    public Image Symbol;
    public Image Background;
    public List<Image> ImageHighLight;
    
    public  UnityEvent OnClick;

    [Header("design")] 
    public bool CustomColors;
    public Color Inactive;
    public Color Active;
    public Color Hover;
    public ButtonState _state = ButtonState.Normal;
    public bool reactOnlyClick = false;

    protected Color NormalColor => !CustomColors ? Singleton<GlobalRef>.Access.ColorManager.BtnInactiveColor : Inactive;
    protected Color ClickColor => !CustomColors ? Singleton<GlobalRef>.Access.ColorManager.BtnActiveColor : Active;
    protected Color HoverColor => !CustomColors ? Singleton<GlobalRef>.Access.ColorManager.BtnHoverColor : Hover;
    
    protected Color GreyColor => Singleton<GlobalRef>.Access.ColorManager.BtnGreyedColor;
    
    public ButtonState State
    {
        get => _state;
        set
        {
            _state = value;
            RefreshButtonColor();
        }
    }

    private void Start()
    {
        RefreshButtonColor();
    }

    //Refresh button color
    public virtual void RefreshButtonColor()
    {
        // The default arm is reached only by an int cast to ButtonState outside the four named
        // values, and it falls back to the normal color.
        Color colorToUse = _state switch
        {
            ButtonState.Normal => NormalColor,
            ButtonState.Hover => HoverColor,
            ButtonState.Click => ClickColor,
            ButtonState.Greyed => GreyColor,
            _ => NormalColor
        };

        if (Symbol != null)
        {
            Symbol.color = colorToUse;
        }
        
        if (Text != null)
        {
            Text.color = colorToUse;

        }

        // Background is not recolored here; only Symbol, Text and this list take the state color.
        foreach (var currImage in ImageHighLight)
        {
            currImage.color = colorToUse;
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // A greyed button skips the base click handler as well as the event and the sound.
        if (_state == ButtonState.Greyed) return;

        // Click is set before the event is invoked, so listeners see the pressed state, and a
        // listener that sets State, for example to Greyed, overrides it.
        State = ButtonState.Click;
        
        OnClick?.Invoke();

        base.OnPointerClick(eventData);
        
        RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnClick");
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        
        if (State == ButtonState.Greyed || reactOnlyClick) return;

        State = ButtonState.Normal;
        
        base.OnPointerUp(eventData);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        
        if (State == ButtonState.Greyed || reactOnlyClick) return;

        State = ButtonState.Hover;
        
        RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnHover");
        
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        
        if (State == ButtonState.Greyed || reactOnlyClick) return;

        State = ButtonState.Normal;
    }
}
