/// <summary>
/// Lists item constants from NONE at 0 to OXYGEN_BOTTLE at 20. NOTHING is an alias of NONE, so both
/// hold 0 and compare equal.
/// </summary>
public enum ITEM
{
    NONE,
    RADIO_BEACON,
    EXPLOSIVE,
    ZIPLINE,
    COOLING_EVA,
    MANUAL_DRILL,
    PAINKILLER,
    SURVIVAL_POD,
    PROPULSION_BOOTS,
    MEDIKIT,
    FARM_TOOL,
    IVA_REPAIR_TOOL,
    EVA_REPAIR_TOOL,
    BOOST_ACTION_SPEED,
    MAGNETIC_BOOTS,
    WELDING_HELMET,
    HEADLAMP,
    EXO_GLOVES,
    BOOK,
    IDDLE_GAME,
    OXYGEN_BOTTLE,
    NOTHING = NONE
}
