using UnityEngine;

/// <summary>
/// Start grid of a map; its children are the start points in order.
/// </summary>
public class CStartPointsContainer : MonoBehaviour
{
    public Transform GetPoint(int index)
    {
        return transform.GetChild(index);
    }
}
