/*
 * Fills the shared info bubble for a wall breach. It casts the referenced controller to a
 * WallController, picks localisation keys from the wall state, then lays out the icon, title,
 * cost, separator and description before showing the bubble. Text and cost are passed as
 * delegates, so the bubble reads them when it evaluates them.
 */
using UnityEngine;

public class TooltipsBreach : ToolTipsInteractableV3
{
    public override void ActiveLevel1()
    {
        var bubble = InfoBulleV2.Access;

        bubble.ClearInfobulle();

        // The cast throws an InvalidCastException if the controller is not a WallController.
        var refBreach = (MimeRia.Room.WallController)_refController;

        // Any state not matched below keeps this empty-string default, and so does the
        // description.
        System.Func<string> getTitle = () => "";

        // WHOLE maps to BREACH_SMALL, BREACH to BREACH_MEDIUM and COLLAPSED to BREACH_HUGE; the
        // description switch below uses the same mapping.
        switch (refBreach.WallState)
        {
            case MimeRia.Room.WallController.WALLSTATE.WHOLE:
                getTitle = () => LocalizationManager.Translate("InteractableName", "BREACH_SMALL");
                break;

            case MimeRia.Room.WallController.WALLSTATE.BREACH:
                getTitle = () => LocalizationManager.Translate("InteractableName", "BREACH_MEDIUM");
                break;

            case MimeRia.Room.WallController.WALLSTATE.COLLAPSED:
                getTitle = () => LocalizationManager.Translate("InteractableName", "BREACH_HUGE");
                break;
        }

        System.Func<string> getDescription = () => "";

        switch(refBreach.WallState)
        {
            case MimeRia.Room.WallController.WALLSTATE.WHOLE:
                getDescription = () => LocalizationManager.Translate("InteractableDescription", "BREACH_SMALL");
                break;

            case MimeRia.Room.WallController.WALLSTATE.BREACH:
                getDescription = () => LocalizationManager.Translate("InteractableDescription", "BREACH_MEDIUM");
                break;
            
            case MimeRia.Room.WallController.WALLSTATE.COLLAPSED:
                getDescription = () => LocalizationManager.Translate("InteractableDescription", "BREACH_HUGE");
                break;
        }

        bubble.AddNewLine(Color.white, false, false, true, true, false);
        bubble.AddNewImage(IconeManager.Icone(ICON.ICONEVENT_FAILLE), Color.white, 40, 40);
        bubble.AddHorizontalSpace(7);
        bubble.AddCstShortText(getTitle, InfoBulleV2.FontType.GilroyBold, () => Color.white, upercase: false, italic: false, fontSize: 22);

        // The lambda reads Cost when the bubble evaluates it, not at this call.
        bubble.AddLineCost(() => refBreach.Cost);

        bubble.AddYellowSeparator();
        bubble.AddLongText(getDescription, Color.yellow, italic: false, textwidth: 410, bold: true, upercase: false, fontSize: 20);
        
        bubble.ToggleBubble(true);

    }

    public override void ActiveLevel2()
    {
        // Level two shows the base class's level-one content instead of the breach content from
        // this class's override.
        base.ActiveLevel1();
    }
}
