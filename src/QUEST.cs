/// <summary>
/// Lists three constants valued 0 to 2, with ESCAPE as the default.
/// </summary>
public enum QUEST
{
    ESCAPE,
    BE_RESCUED,
    SCIENCE
}
