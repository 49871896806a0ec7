/*
 * Gathers this object's transforms, its own first, into the static array FlyCam follows, and draws
 * each one as solid and wire spheres.
 */
using UnityEngine;

public class WaypointCam : MonoBehaviour
{
    public static Transform[] waypoints;
    public Color WaypointsColor= Color.red;
    public bool draw= true;
    void Awake()
    {
        waypoints = this.gameObject.GetComponentsInChildren<Transform>();
    }
    void OnDrawGizmos()
    {

        if (draw)
        {
            // Refreshed on every gizmo pass so edited children show in the editor without Awake
            // running.
            waypoints = this.gameObject.GetComponentsInChildren<Transform>();

            foreach (Transform waypoint in waypoints)
            {
                Gizmos.color = WaypointsColor;
                Gizmos.DrawSphere(waypoint.position, 1);
                Gizmos.color = WaypointsColor;
                Gizmos.DrawWireSphere(waypoint.position, 6);
            }
        }
        
    }
}
