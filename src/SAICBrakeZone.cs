using UnityEngine;

/// <summary>
/// Trigger zone that caps a car's speed (km/h) while the car is inside.
/// </summary>
public class SAICBrakeZone : MonoBehaviour
{
    public float targetSpeed = 30.0f;
}
