/*
 * Shows a two-stage hover tooltip for a seam. Child trigger colliders report mouse enter and exit.
 * Entering schedules a short summary and then a longer one after InfoBulleV2's timing delays, and
 * exiting hides the bubble. Each stage rebuilds the shared InfoBulleV2 with the resource icon and
 * name, followed by an active or inactive state for sulphur dioxide or the remaining quantity for
 * any other resource.
 */
using System;
using System.Linq;
using MimeRia.Character;
using MimeRia.Engine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class TooltipsSeam : MonoBehaviour
{
    SeamController _refController; 
    public Color Green => new Color(0.3764706f, 1f, 0, 1f);
    public Color Red => new Color(0.8666667f, 0, 0, 1f);

    protected virtual void Start()
    {
        // Needs a SeamController on the same GameObject, because every tooltip line reads
        // Ressource or Quantity from it.
        _refController = GetComponent<SeamController>();

        GetComponentsInChildren<ViewInteractableTriggerCollider>().ToList().ForEach(v => v.OnMouseEnterEvent += () => OnMouseEnter());
        GetComponentsInChildren<ViewInteractableTriggerCollider>().ToList().ForEach(v => v.OnMouseExitEvent += () => OnMouseExit());
    }

    public virtual void OnMouseEnter()
    {
        // Nothing is scheduled while the pointer is over UI.
        if (EventSystem.current.IsPointerOverGameObject())
            return;

        // Each level clears the bubble first, so whichever fires last is the one left showing.
        this.InvokeActionWithDelay(() => ActiveLevel1(), InfoBulleV2.TimingLevel1);
        this.InvokeActionWithDelay(() => ActiveLevel2(), InfoBulleV2.TimingLevel2);
    }

    public virtual void ActiveLevel1()
    {
        InfoBulleV2 ib = InfoBulleV2.Access;
        ib.ClearInfobulle();


        ib.AddNewLine(Color.white, false, false, true);

        ib.AddNewImage(RessourceManager.Access.RessourceSymbol(_refController.Ressource), Color.white, 40, 40);

        ib.AddHorizontalSpace(7);

        ib.AddCstShortText(() => RessourceManager.Access.RessourceName(_refController.Ressource), InfoBulleV2.FontType.GilroyBold, () => Color.white, false, false, false, false, false, 22);


        ib.AddHorizontalSpace(70);
        if (_refController.Ressource == RESSOURCES.SULPHUR_DIOXIDE)
        {
            // The state and its colour are fixed when the line is built, so they do not change
            // while the bubble stays open. The quantity line instead reads Quantity live with one
            // decimal, so 12.345 shows as "12.3 Kg".
            bool active = GetComponent<SistemicElement>().IsActif;
            string currentState = active ? LocalizationManager.Translate("Action", "ACTIF") : LocalizationManager.Translate("Action", "INACTIF");
            ib.AddCstShortText(() => currentState, InfoBulleV2.FontType.GilroyBold, () => EquilibrageManager.GetColor(active ? COLOR.NICEACTION : COLOR.LESSACTION), false, false, false, false, false, 22);
        }
        else
            ib.AddCstShortText(() => _refController.Quantity.Value.ToString("F1") + " Kg", InfoBulleV2.FontType.GilroyBold, () => Color.white, true, false, false, false, false, 22);

        ib.ToggleBubble(true);
    }

    public virtual void ActiveLevel2()
    {
        InfoBulleV2 ib = InfoBulleV2.Access;
        ib.ClearInfobulle();

        ib.AddNewLine(Color.white, false, false, true);

        ib.AddNewImage(RessourceManager.Access.RessourceSymbol(_refController.Ressource), Color.white, 40, 40);

        ib.AddHorizontalSpace(7);

        ib.AddCstShortText(() => RessourceManager.Access.RessourceName(_refController.Ressource), InfoBulleV2.FontType.GilroyBold, () => Color.white, false, false, false, false, false, 22);


        ib.AddHorizontalSpace(70);

        if (_refController.Ressource == RESSOURCES.SULPHUR_DIOXIDE)
        {
            bool active = GetComponent<SistemicElement>().IsActif;
            string currentState = active ? LocalizationManager.Translate("Systemic", "SULFURE_WELLS_TOOLTIPS_ACTIF") : LocalizationManager.Translate("Systemic", "SULFURE_WELLS_TOOLTIPS_INACTIF");
            ib.AddCstShortText(() => currentState, InfoBulleV2.FontType.GilroyBold, () => EquilibrageManager.GetColor(active ? COLOR.NICEACTION : COLOR.LESSACTION), false, false, false, false, false, 22);
            // Level 2 adds a separator and a yellow description: one text for sulphur dioxide
            // wells and another for all other resources.
            ib.AddYellowSeparator();
            ib.AddLongText(() => LocalizationManager.Translate("Ressource", "SULFURE_WELLS_DES"), Color.yellow, false, 410, true, false, false, 20);
        }
        else
        {
            ib.AddCstShortText(() => _refController.Quantity.Value.ToString("F1") + " Kg", InfoBulleV2.FontType.GilroyBold, () => Color.white, true, false, false, false, false, 22);
            ib.AddYellowSeparator();
            ib.AddLongText(() => LocalizationManager.Translate("Ressource", "DRILL_TOOLTIPS_DES"), Color.yellow, false, 410, true, false, false, 20);
        }

        ib.ToggleBubble(true);
    }

    public virtual void OnMouseExit()
    {
        InfoBulleV2.Access.ToggleBubble(false);
        // Besides hiding the bubble, this also stops any coroutines running on this component.
        StopAllCoroutines();
    }
}
