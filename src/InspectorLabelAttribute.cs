using UnityEngine;

/// <summary>
/// Groups a field under a label in the inspector, e.g. [InspectorLabel("Station")].
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Field)]
public class InspectorLabelAttribute : PropertyAttribute
{
    public readonly string Label;

    public InspectorLabelAttribute(string label)
    {
        Label = label;
    }
}
