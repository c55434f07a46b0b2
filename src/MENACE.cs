/// <summary>
/// Holds two constants, SISMIC at 0 and EM_STORM at 1, with SISMIC as the default.
/// </summary>
public enum MENACE
{
    SISMIC,
    EM_STORM
}
