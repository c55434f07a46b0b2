/*
 * Swaps the colors of chosen images and texts between a hover color and a rest color as the
 * pointer enters and leaves, and invokes a UnityEvent on click. Start paints the rest (ExitHover)
 * colors so the button begins in its non-hovered look. AffectImages and AffectText gate each list
 * independently, so a list is ignored entirely while its flag is off. There is no disabled state,
 * so every click reaches OnClick.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UI_GenericButton : UI_HelpBubble
{
    
    
    /// <summary>
    /// Each entry pairs one Image with the color shown while hovered and the color restored on exit
    /// and at Start.
    /// </summary>
    [Serializable]
    public class ImageSwitchColor
    {
        public Image reference;
        public Color OnHover;
        public Color ExitHover;
    }

    /// <summary>
    /// Same pairing for a TMP text.
    /// </summary>
    [Serializable]
    public class TextSwitchColor
    {
        public TMP_Text reference;
        public Color OnHover;
        public Color ExitHover;
    }

    
    
    public UnityEvent OnClick;
    
    public bool AffectImages = false;
    public List<ImageSwitchColor> ImagesConfig;
    
    public bool AffectText = false;
    public List<TextSwitchColor> TextConfig;

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        OnClick?.Invoke();
    }
    
    private void Start()
    {
        if(AffectImages)
        {
            foreach (var curr in ImagesConfig)
            {
                curr.reference.color = curr.ExitHover;
            }
        }
        
        if(AffectText)
        {
            foreach (var curr in TextConfig)
            {
                curr.reference.color = curr.ExitHover;
            }
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        
        if (AffectImages)
        {
            foreach (var curr in ImagesConfig)
            {
                curr.reference.color = curr.OnHover;
            }
        }

        if (AffectText)
        {
            foreach (var curr in TextConfig)
            {
                curr.reference.color = curr.OnHover;
            }
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        
        if(AffectImages)
        {
            foreach (var curr in ImagesConfig)
            {
                curr.reference.color = curr.ExitHover;
            }
        }
        
        if(AffectText)
        {
            foreach (var curr in TextConfig)
            {
                curr.reference.color = curr.ExitHover;
            }
        }
    }
}
