using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The waypoint loop that the cars follow, in driving order.
/// </summary>
public class SAICWaypointsContainer : MonoBehaviour
{
    public List<Transform> waypoints = new List<Transform>();
}
