/// <summary>
/// Lists eight constants valued 0 to 7, with NONE as the default.
/// </summary>
public enum KIND_ENGINE
{
    NONE,
    PRODUCTOR,
    STOCKER,
    TRANSFORMATOR,
    BOOSTER,
    REGULATOR,
    PROTECTOR,
    SPECIFIC,
}
