/// <summary>
/// Lists five constants valued 0 to 4, with ROCK_CAVITY as the default.
/// </summary>
public enum EVENT
{
    ROCK_CAVITY,
    BREACH_JUMP,
    ROCKY_WALL,
    SATELIT_SMALL,
    SATELIT_BIG
}
