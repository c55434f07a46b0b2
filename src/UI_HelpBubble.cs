/*
 * Shows the shared InfoBulleV2 bubble while the pointer is over this UI element. On enter, a
 * custom constructor wins if one is set; otherwise the localized string, or failing that Tooltip,
 * is shown after TimingLevel1 seconds. Exit always hides the bubble, while click and pointer-up
 * hide it only when enableButton is set. Each hide also stops this component's coroutines.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using FMODUnity;
using UnityEngine.Localization;

public class UI_HelpBubble : MonoBehaviour, IPointerEnterHandler,
    IPointerExitHandler, IPointerClickHandler, IPointerUpHandler
{
    protected bool enableButton=true;
    public Action SpecificInfobullConstructor;
    public LocalizedString LOC_ToolTip;
    public Func<string> Tooltip;
    public MonoBehaviour Formatteur;
    public bool AutoTriggerSound = false;
    
    
    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if (SpecificInfobullConstructor != null)
        {
            SpecificInfobullConstructor();
            return;
        }
        // The localized string takes priority over Tooltip.
        if (LOC_ToolTip != null && !LOC_ToolTip.IsEmpty)
        {
            // Formatteur is passed as the formatting source, with this component used when it is
            // null.
            this.InvokeActionWithDelay(()=> ActiveLevel1(()=>UtilityClass.Translate(LOC_ToolTip, Formatteur ?? this)), InfoBulleV2.TimingLevel1);
        }
        else if (Tooltip != null)
            this.InvokeActionWithDelay(()=> ActiveLevel1(()=>Tooltip()), InfoBulleV2.TimingLevel1);
        if(AutoTriggerSound)
            RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnHover");
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        Singleton<InfoBulleV2>.Access.ToggleBubble(false);
        StopAllCoroutines();
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        // A disabled button keeps its bubble open on click and release, but exit still closes it.
        if(!enableButton)
            return;
        Singleton<InfoBulleV2>.Access.ToggleBubble(false);
        StopAllCoroutines();
        if(AutoTriggerSound)
            RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnClick");
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
       if(!enableButton)
            return;
        Singleton<InfoBulleV2>.Access.ToggleBubble(false);
        StopAllCoroutines();    }

    public virtual void ActiveLevel1(Func<string>  text)
    {
        var infobulle = Singleton<InfoBulleV2>.Access;
        infobulle.ClearInfobulle();
      
        infobulle.AddNewLine(Color.white, false, false, true, true);
        // The text is refreshed every frame, so a changing value stays current while shown.
        infobulle.AddCstShortText(text, InfoBulleV2.FontType.TitiliumRegular, () => Color.white, true, false,
            false, false, false, 18f);
        infobulle.ToggleBubble(true);
    }

    public virtual void ActiveLevel2(Func<string>  text)
    {
        // The second level currently shows exactly the same bubble as the first.
        ActiveLevel1(text);
    }
}
