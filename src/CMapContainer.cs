using UnityEngine;

/// <summary>
/// Root of a map prefab: its start points, waypoints and finish gate; MapWidth and MapHeight scale
/// world positions onto the minimap.
/// </summary>
public class CMapContainer : MonoBehaviour
{
    public static float MapWidth = 400.0f;
    public static float MapHeight = 400.0f;

    public CStartPointsContainer StartPointsContainer;
    public SAICWaypointsContainer WayPointsContainer;
    public GameObject FinishPointObject;
}
