using System;

/// <summary>
/// A skill of the balancing table named by KEY, read each time Value is used.
/// </summary>
[Serializable]
public class EquilibrageValueSkill
{
    public string KEY;

    public EquilibrageValueSkill(string key)
    {
        KEY = key;
    }

    public SKILL Value => EquilibrageManager.Value<SKILL>(KEY);
}
