/// <summary>
/// Lists 60 kinds valued 0 to 59, with NONE as 0 and so the default. ROCK_CAVITY, BREACH_JUMP,
/// SATELIT_SMALL and SATELIT_BIG also appear in EVENT, but with other values: SATELIT_SMALL is 51
/// here and 3 there. An int cast between the two enums therefore does not keep the name, while
/// matching by name does. RADIO_BEACON, ZIPLINE and SURVIVAL_POD also appear in ITEM with different
/// values.
/// </summary>
public enum INTERACTABLE
{
    NONE,
    ALARM,
    BLOCK_TERMINAL,
    WALL,
    BUNK,
    CARBON_DRILL,
    CARBON_DUMBSTER,
    SHUTTLE_PIECE,
    CHARACTER,
    DOOR,
    ELECTROLYSER,
    ENGINE_TERMINAL,
    EVA_SUIT,
    FRUIT_FARM,
    FRUIT_SILO,
    KITCHEN,
    LADDER,
    CALRANEX,
    O2_LOADING_STATION,
    RARE_EARTH_DRILL,
    RARE_EARTH_RACK,
    REFECTORY,
    REFLOW_FURNACE,
    ROCK,
    SEISMIC_SUPPRESSOR,
    PREVIEW,
    SPORT_ENGINE,
    CABIN_COMMUNICATION,
    SPACESHIP,
    MEDICAL_BED,
    ORTHOPAEDIC_TABLE,
    BURNS_CART,
    CRAFT_TABLE,
    PRINTER_3D,
    ELEC_WORKSHOP,
    BURIED_LOOT,
    ORE_VEIN,
    ITEM_EXCHANGER,
    SURVIVAL_POD,
    CHEMICAL_TREATMENT_VESSEL,
    CENTRIFUGE,
    GAS_TANK,
    CONTAINMENT_CELLS,
    RADIOISOTOPE_VEIN,
    SULPHUR_DIOXIDE_VEIN,
    LASER_CHAMBER,
    ROBOTICS_BENCH,
    ELEVATOR,
    STATION_INVENTORY,
    RADIO_BEACON,
    LOOT,
    SATELIT_SMALL,
    SATELIT_BIG,
    ROCK_CAVITY,
    ZIPLINE,
    BREACH_JUMP,
    BREACH_SMALL,
    BREACH_MEDIUM,
    BREACH_HUGE,
    REACTOR,
}
