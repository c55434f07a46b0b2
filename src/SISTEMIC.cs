/// <summary>
/// Lists 16 constants valued 0 to 15 in order, with LANDSLIDE as the default value.
/// </summary>
public enum SISTEMIC{
    LANDSLIDE, 
    SULFURE_WELLS,
    GEYSER,
    FAULT,
    CALDEIRA,
    VOLCANO,
    LAVA_TRENCH,
    LAVA_FLOW,
    VOLCANO_SWARM,
    GLOWING_ROCK,
    PYROCLASTIQUE,
    CHIMNEY,
    LAVA,
    SULFURE,
    WALL_DAMAGE,
    DAY_CYCLE,
}
