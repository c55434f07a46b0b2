/// <summary>
/// Lists 17 upgrade constants valued 0 to 16 in order, with STOCKAGE_QUANTITY as 0 and
/// INCREASE_BLOC as 16.
/// </summary>
public enum UPGRADE
{
    STOCKAGE_QUANTITY,
    CYCLE_SPEED,
    AUTOMATIC_RECOLT,
    EXTRA_QUANTITY,
    TRANSFO_AUTO,
    MUSCU_BENCH,
    EXTEND_O2,
    AUTO_RELOAD,
    TRANSFO_LENGTH_REDUCTION,
    TRANSFO_RESSOURCE_COST,
    COST_REDUCTION,
    SPEED_RECOVERY,
    INJECTOR,
    ULTRASONIC_PURIFIER,
    MICROWAVE_CHAMBER,
    ENHANCED_PROTECTION,
    INCREASE_BLOC
}
