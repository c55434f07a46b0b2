/// <summary>
/// Lists eleven constants valued 0 to 10 in order; inserting one mid-list shifts every later value.
/// </summary>
public enum GOAL
{
    LOOT_FLIGHT_COMPUTER,
    LOOT_HYPERDRIVE_ENGINE,
    LOOT_THERMIC_SYSTEM,
    STOCK_REPARATION_MAT,
    STOCK_ELECTRONIC_PART,
    STOCK_BUILDING_MATERIAL,
    REPAIR_FRONT,
    REPAIR_MIDDLE,
    REPAIR_BACK,
    STOCK_RATION,
    EMBARK_SURVIVORS
}
