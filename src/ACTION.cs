/// <summary>
/// Lists the kinds of action as named constants. None has an explicit value, so each takes its
/// zero-based position: NONE is 0 and RESTART_REACTOR is 35. Inserting or reordering entries shifts
/// every later number.
/// </summary>
public enum ACTION
{
    NONE,
    INSTALLATION,
    AWAKE_TEAM_MATE,
    BOOST,
    CLEAR,
    EAT_SNAKE,
    INSTALL_BIG_ROOM,
    INSTALL_CORRIDOR,
    INSTALL_LITTLE_ROOM,
    MOVING,
    RECOLT,
    REPAIR_BACK,
    REPAIR_FRONT,
    REPAIR_MIDDLE,
    REPARATION,
    SLEEP_ON_GROUND,
    SPORT,
    TALK,
    HEAL,
    TRANSFORMATION,
    VOMIT,
    SPORT_MUSCU,
    CRAFT,
    EAT_RESTAURANT,
    UNEARTH,
    TAKE_PAINKILLER,
    CULTIVATE,
    DEPLOY_POD,
    APPLY_MEDIKIT,
    DRINK_COFFEE,
    READ,
    INSTALL_ZIPLINE,
    JUMP,
    CLIMB,
    FORCE_MANUALLY,
    RESTART_REACTOR,

}
