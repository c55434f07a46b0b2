/// <summary>
/// An enum used for BUffName.
/// </summary>
public enum BUFFNAME
{
    /// <summary>
    /// Being first, OXYGEN_TANK has value 0, so default(BUFFNAME) and unset fields hold it rather
    /// than NONE.
    /// </summary>
    OXYGEN_TANK,

    SUFFOCATING,

    MADNESS,

    EXHAUSTED,

    INTENSE_EFFORT,

    OXYGEN_IDLE,

    MATE_MORAL,

    QUALITY_OF_LIFE,

    SMALL_BURN,

    BIG_BURN,

    BIG_BURN_STABILIZED,

    SPRAIN,

    FRACTURE,

    ELECTRIC_SHOCK,

    /// <summary>
    /// NONE takes value 14 from its position, like every entry here.
    /// </summary>
    NONE,

    IN_SHAPE,

    DOPING,

    PAINKILLER,

    DEATH,

    OFF_SULFURE_LAC,

    OFF_LAVA_LAC,

    INSIDE_HEAT_AREA,

    LIGHTNING_STRIKE,

    LIGHTNING_STRIKE_STABILIZED,

    MUSCULAR_TRAINING,
    
    RECOVERY,
}
