using System;

/// <summary>
/// A float of the balancing table named by KEY, read each time Value is used, so it follows the
/// current difficulty.
/// </summary>
[Serializable]
public class EquilibrageValueFloat
{
    public string KEY;

    public EquilibrageValueFloat(string key)
    {
        KEY = key;
    }

    public float Value => EquilibrageManager.Value<float>(KEY);
}
