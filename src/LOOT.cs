/// <summary>
/// RESSOURCE, ITEM and LUCKY_CHARM take 0 to 2; LOOT.ITEM is a member, not the ITEM enum.
/// </summary>
public enum LOOT
{
    RESSOURCE,
    ITEM,
    LUCKY_CHARM,
}
