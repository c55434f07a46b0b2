/// <summary>
/// Lists four constants valued 0 to 3, from COCKPIT through LOAD_THE_SHIP.
/// </summary>
public enum MISSION
{
    COCKPIT,
    SHIPS_HOLD,
    ENGINE,
    LOAD_THE_SHIP
}
