/// <summary>
/// ACTION, HAZARD and EVENT take 0 to 2; TRIGGER.EVENT is a member, not the EVENT enum.
/// </summary>
public enum TRIGGER{
    ACTION,
    HAZARD,
    EVENT
}
