/// <summary>
/// Direction of a gauge preview: the gauge goes down to (less) or up to (more) a percentage.
/// </summary>
public enum DELTA_PREVIEW
{
    less,
    more
}
