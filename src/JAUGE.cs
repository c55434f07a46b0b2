/// <summary>
/// Lists five constants, HUNGER through TOLERANCE, valued 0 to 4 in order.
/// </summary>
public enum JAUGE
{
    HUNGER,
    TIREDNESS,
    OXYGEN,
    MENTAL_HEALTH,
    TOLERANCE
}
