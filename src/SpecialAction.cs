/// <summary>
/// Holds two negative constants, Idle at -1 and MoveTo at -265, so default(SpecialAction) is 0,
/// which names neither.
/// </summary>
public enum SpecialAction
{
    Idle = -1,
    MoveTo = -265,
}
