/// <summary>
/// Lists three constants, HEAT, SULFUR and LAVA, valued 0 to 2 in order.
/// </summary>
public enum ZONE
{
    HEAT,
    SULFUR,
    LAVA
}
