/// <summary>
/// Lists 19 resource constants valued 0 to 18 in order, from FRUIT at 0 to FUEL at 18.
/// </summary>
public enum RESSOURCES
{
    FRUIT,
    CARBON,
    RARE_EARTH,
    RATION,
    CARBON_FIBER,
    ELECTRONIC_PART,
    CARBON_NANOTUBE,
    RADIOISOTOPES,
    SULPHUR_DIOXIDE,
    BATTERY,
    DIAMOND,
    FUEL_ROD,
    SULPHURIC_ACID,
    FLIGHT_COMPUTER,
    THERMIC_SYSTEM,
    HYPERDRIVE_ENGINE,
    METAL,
    WATER,
    FUEL
}
