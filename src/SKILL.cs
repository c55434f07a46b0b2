/// <summary>
/// NONE sits mid-list at 6, so MEDECINE is 7 and CRAFTING is 8.
/// </summary>
public enum SKILL
{
    ATHLETICISM,
    ELECTRONIC,
    INFORMATIC,
    AGRONOMY,
    DRILLING,
    REPARATION,

    NONE,

    MEDECINE,
    CRAFTING
}
