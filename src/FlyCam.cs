/*
 * Each frame, this object turns gradually toward the current entry of the static
 * WaypointCam.waypoints array and always moves forward at moveSpeed. Once the waypoint is within
 * magnitudeMax local units, it steps to the next entry and wraps back to index 0 after the last
 * one.
 */
using UnityEngine;

public class FlyCam : MonoBehaviour {

	int currentWaypoint;
	public float rotateSpeed = 1f;
	public float moveSpeed = 10f;
	public float magnitudeMax = 10;

	// Update is called once per frame
	void Update ()
    {
		if (WaypointCam.waypoints.Length>0)
		{
            // The waypoint in this object's local space; its magnitude is the distance used for
            // the arrival check below.
            Vector3 RelativeWayPoint = this.transform.InverseTransformPoint(new Vector3(WaypointCam.waypoints[currentWaypoint].position.x, WaypointCam.waypoints[currentWaypoint].position.y, WaypointCam.waypoints[currentWaypoint].position.z));
            Vector3 difference = new Vector3(WaypointCam.waypoints[currentWaypoint].position.x, WaypointCam.waypoints[currentWaypoint].position.y, WaypointCam.waypoints[currentWaypoint].position.z);
            Quaternion rotation = Quaternion.LookRotation(difference - this.transform.position);

            // Each frame turns a fraction of the remaining angle: at 60 fps with rotateSpeed 1,
            // that is about 1/60 of the angle.
            transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * rotateSpeed);

            Vector3 forward = transform.TransformDirection(Vector3.forward);
            this.transform.position = this.transform.position + forward * moveSpeed * Time.deltaTime;
            if (RelativeWayPoint.magnitude < magnitudeMax)
            {
                currentWaypoint++;
                if (currentWaypoint >= WaypointCam.waypoints.Length)
                {
                    currentWaypoint = 0;
                }
            }
        }
	}
}
