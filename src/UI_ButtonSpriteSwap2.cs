/*
 * Swaps each configured Image to its Actived sprite when the pointer enters or clicks. On exit it
 * goes back to Normal unless ButtonActivated reports true, so a subclass overriding that property
 * keeps the active sprite after the pointer leaves. Every handler calls the base first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class UI_ButtonSpriteSwap2 : UI_HelpBubble
{
    [System.Serializable]
    public class SpriteCollection
    {
        public Image TargetImage;
        public Sprite Normal;
        public Sprite Actived;
    }

    public List<SpriteCollection> ImageToSwap;

    /// <summary>
    /// Stays false here, so without an override exit always restores Normal.
    /// </summary>
    public virtual bool ButtonActivated => false;

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        foreach (var curr in ImageToSwap)
        {
            curr.TargetImage.sprite = curr.Actived;
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        foreach (var curr in ImageToSwap)
        {
            curr.TargetImage.sprite = curr.Actived;
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        foreach (var curr in ImageToSwap)
        {
            curr.TargetImage.sprite = ButtonActivated ? curr.Actived : curr.Normal;
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

    }
}
