/// <summary>
/// NONE, TOOL, CONSO and MEDIC take 0 to 3, and NOTHING aliases NONE at 0.
/// </summary>
public enum ITEM_TYPE
{
    NONE,
    TOOL,
    CONSO,
    MEDIC,
    NOTHING = NONE
}
