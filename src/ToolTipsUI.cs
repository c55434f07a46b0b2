/*
 * Base hover tooltip for UI elements: pointer enter schedules two delayed levels of the shared
 * InfoBulleV2 bubble, and pointer exit cancels what is pending and hides the bubble. Subclasses
 * override ActiveLevel1 and ActiveLevel2 to fill the bubble, and the timing properties to change
 * the delays.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Events;
using TMPro;

public class ToolTipsUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{


    public Color Red = new Color(0.816f, 0.086f, 0.031f,1);
    public Color Orange = new Color(0.816f, 0.086f, 0.031f,1);
    public Color Carrot = new Color(1f, 0.557f, 0.082f,1);
    public Color Yellow = new Color(0.980f, 0.718f, 0.2f,1);
    public Color Lime = new Color(0.675f, 0.702f, 0.204f,1);
    public Color Green = new Color(0.412f, 0.702f, 0.298f,1);

    protected InfoBulleV2 infobulle;
    protected virtual float TimingLevel1
    {
        get
        {
            return InfoBulleV2.TimingLevel1;
        }
    }
    protected virtual float TimingLevel2
    {
        get
        {
            return InfoBulleV2.TimingLevel2;
        }
    }
    protected virtual void Start()
    {
        infobulle = InfoBulleV2.Access;
    }
    public virtual void OnPointerEnter(PointerEventData p)
    {
        
        // Both calls are made at once, so each delay counts from the pointer entering; the second
        // delay is not added to the first.
        this.InvokeActionWithDelay( delegate { ActiveLevel1(); }, TimingLevel1);
        this.InvokeActionWithDelay(delegate { ActiveLevel2(); }, TimingLevel2);

    }

    public virtual void OnPointerExit(PointerEventData p)
    {
        // Stops every coroutine on this component, so delayed calls running as coroutines here are
        // cancelled before the bubble is hidden.
        StopAllCoroutines();
        infobulle.ToggleBubble(false);
    }


    #region  METHODS_Actives_States
    public virtual void ActiveLevel1()
    {
        infobulle.ToggleBubble(true);
    }
    public virtual  void ActiveLevel2()
    {
        infobulle.ToggleBubble(true);
    }
    #endregion 




}
