using UnityEngine;

/// <summary>
/// Black-and-white camera effect: intensity 0 is full colour, 1 black and white. The image pass
/// itself is the renderer's.
/// </summary>
public class BWEffect : MonoBehaviour
{
    public float intensity;
}
