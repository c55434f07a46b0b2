/*
 * Turns construction events into goal notifications by raising the matching parameterless event
 * for each installed room or engine that callers report. The invokes are null-conditional, so an
 * event with no subscribers is skipped. Rooms are matched first by kind, and a utility room of
 * either size counts only if its name matches the refinery string. Engines are matched only by
 * name, against translated strings in a fixed order.
 */
using UnityEngine;
using MimeRia.Room;
using UnityEngine.Localization;
using System;

public class GoalManager : Singleton<GoalManager>
{
    #region EventAggregator

    public UtilityClass.VoidEvent LoadOxygen;
    public UtilityClass.VoidEvent UnEquipEVA;
    public UtilityClass.VoidEvent NewConnector;
    public UtilityClass.VoidEvent NewForageRoom;
    public UtilityClass.VoidEvent NewRaffinerie;
    public UtilityClass.VoidEvent NewPuitMetauxRare;
    public UtilityClass.VoidEvent NewPuitCarbon;
    public UtilityClass.VoidEvent NewFourRefusion;
    public UtilityClass.VoidEvent NewNanotubeuse;
    public UtilityClass.VoidEvent DemoWin;
    public UtilityClass.VoidEvent DynamiteLootPosition;
    public UtilityClass.VoidEvent TyrolienneLootPosition;
    public UtilityClass.VoidEvent RoboticArmLootPosition;  


    #endregion EventAggregator

    #region LOC

    [SerializeField] LocalizedString RaffinerieLOC;

    [SerializeField] private LocalizedString LOC_PuitCarbon;
    [SerializeField] private LocalizedString LOC_PuitTerresRares;
    [SerializeField] private LocalizedString LOC_FouRefusion;
    [SerializeField] private LocalizedString LOC_Nanotubeuse;


    #endregion LOC

    public void OnNewRoomInstalled(ModelRoom modelRoom, ConstructibleRoom roomController)
    {
        switch (roomController.Kind)
        {
            case BlocKind.Corridor:
                NewConnector?.Invoke();
                break;
            case BlocKind.Forage:
                NewForageRoom?.Invoke();
                break;
            case BlocKind.UtilitarySmall:
                // This compares translated text rather than keys, so a match needs both strings to
                // give the same text in the active locale.
                if (modelRoom.RoomNameLOC.Translate() == RaffinerieLOC.Translate())
                {
                    NewRaffinerie?.Invoke();
                }
                break;
            case BlocKind.UtilitaryBig:
                if (modelRoom.RoomNameLOC.Translate() == RaffinerieLOC.Translate())
                {
                    NewRaffinerie?.Invoke();
                }
                break;
            default:
                break;
        }
    }

    public void OnUniqueLootCollected(Ressource loot)
    {
        switch (loot.Type)
        {
            default:
                break;
        }
    }

    public void OnNewEngineInstalled(MimeRia.Engine.ControllerEngine engine)
    {
        // Each check returns on its first match, so an engine whose name equals two of the
        // translations raises only the earlier event.
        if (engine.InteractableName == LOC_PuitCarbon.Translate())
        {
            NewPuitCarbon?.Invoke();
            return;
        }
        if (engine.InteractableName == LOC_PuitTerresRares.Translate())
        {
            NewPuitMetauxRare?.Invoke();
            return;
        }
        if (engine.InteractableName == LOC_FouRefusion.Translate())
        {
            NewFourRefusion?.Invoke();
            return;
        }
        if (engine.InteractableName == LOC_Nanotubeuse.Translate())
        {
            NewNanotubeuse?.Invoke();
        }
    }
}
