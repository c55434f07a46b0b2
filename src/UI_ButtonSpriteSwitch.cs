/*
 * Shows each configured Image in its On or Off sprite and color according to ButtonActivated,
 * re-reading it on every pointer enter, exit, click and release. It is a plain MonoBehaviour
 * handling the pointer interfaces itself. Subclasses supply the state and action by overriding
 * ButtonActivated and OnClick; with the defaults the images stay Off and nothing runs.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI; using UnityEngine.EventSystems;

public class UI_ButtonSpriteSwitch : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler,IPointerUpHandler
{
    [Serializable]
    public class SpriteCollection
    {
        public Image TargetImage;
        public Sprite Off;
        public Sprite On;
        public Color OffColor;
        public Color OnColor;
    }

    public List<SpriteCollection> ImageToSwap;

    public virtual Action OnClick => null;
    public virtual bool ButtonActivated => false;

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        RefreshButton();
    }
    
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        RefreshButton();
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        RefreshButton();
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        // The action runs on release before the refresh, so a state change it makes shows at once.
        OnClick?.Invoke();
        RefreshButton();
    }

    public virtual void RefreshButton()
    {
        foreach (var curr in ImageToSwap)
        {
            curr.TargetImage.sprite = ButtonActivated ? curr.On : curr.Off;
        }
        
        foreach (var curr in ImageToSwap)
        {
            curr.TargetImage.color = ButtonActivated ? curr.OnColor : curr.OffColor;
        }
    }

}
