using UnityEngine;

/// <summary>
/// Marks a Vector2 field as a range whose x and y lie between min and max.
/// </summary>
public class MinMaxRangeAttribute : PropertyAttribute
{
    public float Min;
    public float Max;

    public MinMaxRangeAttribute(float min, float max)
    {
        Min = min;
        Max = max;
    }
}
