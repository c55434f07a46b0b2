/*
 * Declares a button whose inspector-configured list pairs each target Image with optional normal
 * and hover sprites, normal and hover colors, and its own click event; pointer enter is passed
 * straight to the base handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI; using EasyButtons;

public class GenericButton : UI_HelpBubble
{
    [Serializable]
    public class ButtonImage
    {
        public Image refImage;
        
        public bool SpriteSwap = false;
        
        public Sprite NormalSprite;
        public Sprite HoverSprite;

        public bool ColorSwaap = false;
        public Color NormalColor;
        public Color HoverColor;

        public UnityEvent OnClick;
    }
    
    public List<ButtonImage> Images;

    public override void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData) {
        base.OnPointerEnter(eventData);
    }
}
