/*
 * A car controller that either drives under manual control or steers itself around a loop of
 * waypoints. On each physics step, once the car is ready, the AI path runs Navigation, which
 * advances the waypoint and sets steer, brake and motor inputs from the navigator's desired
 * velocity. It then runs FixedRaycasts, which works out an avoidance steer from six rays. Nitro is
 * used outside brake zones, and a rocket is spawned each time the waypoint index changes. Triggers
 * track brake zones and pick up active pickups, and collisions are tested for crashes.
 */
using EasyRoads3Dv3;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class SAICSmartAICar : CCarController
{
	/// <summary>
	/// True between entering and leaving a SAICBrakeZone trigger. Navigation then brakes toward the
	/// zone's target speed and caps the throttle.
	/// </summary>
	protected bool inBrakeZone;
    public SAICWaypointsContainer waypointsContainer;
	/// <summary>
	/// Squared in CheckWayPoint to match the squared distance, so 20 means within 20 units.
	/// </summary>
	public int nextWaypointPassRadius = 20;
	public int currentWaypoint;
	/// <summary>
	/// Counts every waypoint passed across all laps and is not reset when currentWaypoint wraps.
	/// </summary>
	public int totalWaypointPassed;
	/// <summary>
	/// A squared distance, as returned by GetDistanceWayPoint.
	/// </summary>
	public float nextWaypointDistance;

	/// <summary>
	/// Set by FixedRaycasts when the avoidance steer exceeds 0.5 in size. Navigation then steers
	/// from avoidance alone, ignoring the waypoint.
	/// </summary>
	protected bool ignoreWaypointNow;

    // Private Members
    private int m_LastWaypoint;

    // Unity Events Function
    protected override void Start()
    {
        base.Start();
	}

	protected override void FixedUpdate() 
	{
        // Until GetCarAlready reports true, nothing runs here, not even the base physics step.
        if (!GetCarAlready())
        {
            return;
        }

		base.FixedUpdate();

        if (m_CarControl == CCarController.ECarControl.Manual)
        {
            FixUpdateManualDrive();
        }
        else if(m_CarControl == CCarController.ECarControl.AI)
        {
            FixedUpdateAIControl();
        }
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		// Without a container, the line is drawn to the world origin.
		Gizmos.DrawLine(transform.position, waypointsContainer != null ? waypointsContainer.waypoints[currentWaypoint].position : Vector3.zero);
	}

    protected override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);
        if (CheckCrash(collision))
        {
            OnCrashed();
        }
    }

    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);

		if (other.gameObject.GetComponent<SAICBrakeZone>())
		{
			inBrakeZone = true;
			// The zone's target speed becomes the speed that Navigation brakes toward while
			// inBrakeZone is set.
			maximumSpeedInBrakeZone = other.gameObject.GetComponent<SAICBrakeZone>().targetSpeed;
		}

        CGilfBehaviour gilf = other.gameObject.GetComponent<CGilfBehaviour>();
        // Inactive pickups are skipped, so a pickup that is waiting to restart cannot apply again.
        if (gilf != null && gilf.GetActive())
        {
            gilf.ActiveGilf(this);
        }
    }

	protected override void OnTriggerExit(Collider other)
	{
		base.OnTriggerExit(other);

		if (other.gameObject.GetComponent<SAICBrakeZone>())
		{
			inBrakeZone = false;
			// Leaving a zone resets the zone speed to 0.
			maximumSpeedInBrakeZone = 0;
		}
	}

    public override bool CheckCrash(Collision collision)
    {
        bool result = false;

        if (collision.contacts.Length > 0)
        {
            bool isHitStatic = false;
            for (int i = 0; i < collision.contacts.Length; ++i)
            {
                string tag = collision.contacts[i].otherCollider.gameObject.tag;

                // A crash against static geometry needs any contact tagged Obstacle and this car's
                // own speed at or above m_MaxSpeedCrashed.
                isHitStatic |= tag == "Obstacle";
            }
            result |= (isHitStatic && speed >= m_MaxSpeedCrashed);


            bool isHitOtherCar = false;
            for (int i = 0; i < collision.contacts.Length; ++i)
            {
                string tag = collision.contacts[i].otherCollider.gameObject.tag;

                // The other car is found from the root of the contacted collider. It counts when
                // it is a different car, its speed is at or above this car's threshold, and the
                // contacted collider is tagged Car.
                SAICSmartAICar otherCar = collision.contacts[i].otherCollider.transform.root.GetComponent<SAICSmartAICar>();
                if (otherCar != null && otherCar != this)
                {
                    isHitOtherCar |= (otherCar.GetSpeed() >= m_MaxSpeedCrashed && tag == "Car");
                }
            }

            result |= isHitOtherCar;
        }
        return result;
    }

    // Private Functions
    private void FixedUpdateAIControl()
    {
        // effect freeze, confusion ...
        if (!m_IsActive)
        {
            return;
        }

        Navigation();
        // Navigation runs before FixedRaycasts, so it steers with the avoidance values from the
        // previous physics step.
        FixedRaycasts();

        // Nitro is pushed only outside brake zones and while more than one consumption's worth
        // remains.
        PushNitro(!inBrakeZone && m_CurrentNitro > m_NitroConsumption && m_CarControl == CCarController.ECarControl.AI);

        if(m_LastWaypoint != currentWaypoint)
        {
            m_LastWaypoint = currentWaypoint;
            // A rocket is spawned on every waypoint change, including the wrap back to 0 at the
            // start of a new lap.
            SpawnRocket();
        }
    }

    // Navigation
    private void Navigation()
	{
        if(!waypointsContainer)
        {
            // A missing container logs this error on every physics step and leaves the inputs as
            // they were.
            Debug.LogError("Waypoints Container Couldn't Found!");
            return;
        }

        // Check Container waypoints is not null or empty
        if (waypointsContainer && waypointsContainer.waypoints.Count < 1)
        {
            Debug.LogError("Waypoints Container Doesn't Have Any Waypoints!");
            return;
        }

		// CheckWayPoint runs first, so the destination set next is already the following waypoint
		// on the step the car passes one.
		CheckWayPoint();
		
		navigator.SetDestination(waypointsContainer.waypoints[currentWaypoint].position);
        if (!reversing)
        {
            if (!ignoreWaypointNow)
            {
                // The steer is the sideways part of the desired velocity in local space plus the
                // avoidance steer, clamped to -1..1. Example: a local x of 0.4 with avoidance of
                // -0.7 gives -0.3.
                steerInput = Mathf.Clamp(transform.InverseTransformDirection(navigator.desiredVelocity).x + newInputSteer, -1f, 1f);
            }
            else
            {
                steerInput = Mathf.Clamp(newInputSteer, -1f, 1f);
            }
        }
        else
        {
            // When reversing, the sideways part is negated so that the steering matches the
            // direction of travel.
            steerInput = Mathf.Clamp(-transform.InverseTransformDirection(navigator.desiredVelocity).x + newInputSteer, -1f, 1f);
        }

        if (!inBrakeZone)
        {
            if (speed >= 25)
            {
                // Outside zones, at a speed of 25 or more, braking equals the size of the steer: a
                // steer of 0.3 brakes at 0.3 and full lock brakes fully.
                brakeInput = Mathf.Lerp(0, 1, Mathf.Abs(steerInput));
            }
            else
            {
                brakeInput = 0;
            }
        }
        else
        {
            if (speed >= 5)
            {
                // In a zone, braking is the overspeed as a fraction of the target. Example: target
                // 40 at speed 60 gives 20/40, so 0.5, and at or below the target Lerp clamps to 0.
                // A zone target of 0 makes the ratio infinite, which Lerp clamps to full brake.
                brakeInput = Mathf.Lerp(0, 1, (speed - maximumSpeedInBrakeZone) / maximumSpeedInBrakeZone);
            }
            else
            {
                brakeInput = 0;
            }
        }

        if (!inBrakeZone)
        {
            // Throttle is the forward part of the desired velocity minus its sideways part,
            // clamped, then reduced by half the avoidance size. Example: z 0.9, x 0.3 and
            // avoidance 0.4 give 0.6 - 0.2, so 0.4.
            motorInput = Mathf.Clamp(Mathf.Abs(transform.InverseTransformDirection(navigator.desiredVelocity).z) - Mathf.Abs(transform.InverseTransformDirection(navigator.desiredVelocity).x), -1f, 1f) - Mathf.Abs(newInputSteer) / 2f;
        }
        else
        {
            if (speed >= 5)
            {
                // In a zone, throttle is capped by 1 minus the overspeed ratio. Example: target 40
                // at speed 60 caps it at 0.5, and at or under the target the cap is 1.
                motorInput = Mathf.Clamp(Mathf.Abs(transform.InverseTransformDirection(navigator.desiredVelocity).z), 0, Mathf.Lerp(1, 0, (speed - maximumSpeedInBrakeZone) / maximumSpeedInBrakeZone));
            }
            else
            {
                // Below speed 5 the clamp's lower bound of 0.5 keeps the car creeping forward
                // inside the zone.
                motorInput = Mathf.Clamp(Mathf.Abs(transform.InverseTransformDirection(navigator.desiredVelocity).z), 0.5f, Mathf.Lerp(1, 0, (speed - maximumSpeedInBrakeZone) / maximumSpeedInBrakeZone));
            }
        }
	}

	protected override void CheckWayPoint()
	{
		base.CheckWayPoint();
		
		nextWaypointDistance = GetDistanceWayPoint(currentWaypoint);

		// Both sides are squared, which avoids a square root. Example: a radius of 20 passes the
		// waypoint at a squared distance of 400 or less.
		if (nextWaypointDistance <= nextWaypointPassRadius * nextWaypointPassRadius) 
		{
			currentWaypoint ++;
			totalWaypointPassed ++;
		
			// Passing the last waypoint wraps back to 0 and counts a lap.
			if (currentWaypoint >= waypointsContainer.waypoints.Count) 
			{
				currentWaypoint = 0;
				++lap;
			}

            m_HoldingTimeToWaypoint = 0;
        }

        // Added after the reset above, so the timer restarts at one step's time. Inside
        // FixedUpdate, Time.deltaTime returns the fixed step.
        m_HoldingTimeToWaypoint += Time.deltaTime;
    }

    private void FixedRaycasts()
    {
        Vector3 fwd = transform.TransformDirection(Vector3.forward);
        // The ray height is taken from the front-left wheel collider.
        Vector3 raycastPoint = new Vector3(transform.localPosition.x, FrontLeftWheelCollider.transform.position.y, transform.localPosition.z);
        RaycastHit hit;

        bool leftWide = false;
        bool rightWide = false;
        bool leftTight = false;
        bool rightTight = false;
        bool leftSide = false;
        bool rightSide = false;

        float leftWideHelper = 0f;
        float rightWideHelper = 0f;
        float leftTightHelper = 0f;
        float rightTightHelper = 0f;
        float leftSideHelper = 0f;
        float rightSideHelper = 0f;

        // Angles are in degrees about the car's up axis. A positive angle turns the ray to the
        // car's right, so the positive rays are the right ones.
        float tightRayAngle = 7f;
        float wideRayAngle = 25f;
        float sideRayAngle = 90f;

        Debug.DrawRay(raycastPoint, Quaternion.AngleAxis(tightRayAngle, transform.up) * fwd * tightRayLength, Color.white);
        Debug.DrawRay(raycastPoint, Quaternion.AngleAxis(-tightRayAngle, transform.up) * fwd * tightRayLength, Color.white);

        Debug.DrawRay(raycastPoint, Quaternion.AngleAxis(wideRayAngle, transform.up) * fwd * wideRayLength, Color.white);
        Debug.DrawRay(raycastPoint, Quaternion.AngleAxis(-wideRayAngle, transform.up) * fwd * wideRayLength, Color.white);

        Debug.DrawRay(raycastPoint, Quaternion.AngleAxis(sideRayAngle, transform.up) * fwd * sideRayLength, Color.white);
        Debug.DrawRay(raycastPoint, Quaternion.AngleAxis(-sideRayAngle, transform.up) * fwd * sideRayLength, Color.white);

        if (Physics.Raycast(raycastPoint, Quaternion.AngleAxis(tightRayAngle, transform.up) * fwd, out hit, tightRayLength, obstacleLayers))
        {
            // Trigger colliders and the car's own colliders, found by a shared root, do not count
            // as hits.
            if (hit.collider.isTrigger == false && hit.transform.root != transform)
            {
                Debug.DrawRay(raycastPoint, Quaternion.AngleAxis(tightRayAngle, transform.up) * fwd * tightRayLength, Color.red);
                // A hit on the right gives a leftward, negative steer that grows as the hit gets
                // closer: -1 at contact, -0.5 at half the ray length and 0 at the far end.
                rightTightHelper = Mathf.Lerp(-1f, 0f, hit.distance / tightRayLength);
                rightTight = true;
            }
            else
            {
                rightTightHelper = 0f;
                rightTight = false;
            }
        }
        else
        {
            rightTightHelper = 0f;
            rightTight = false;
        }

        if (Physics.Raycast(raycastPoint, Quaternion.AngleAxis(-tightRayAngle, transform.up) * fwd, out hit, tightRayLength, obstacleLayers))
        {
            if (hit.collider.isTrigger == false && hit.transform.root != transform)
            {
                Debug.DrawRay(raycastPoint, Quaternion.AngleAxis(-tightRayAngle, transform.up) * fwd * tightRayLength, Color.red);
                leftTightHelper = Mathf.Lerp(1f, 0f, hit.distance / tightRayLength);
                leftTight = true;
            }
            else
            {
                leftTightHelper = 0f;
                leftTight = false;
            }

        }
        else
        {
            leftTightHelper = 0f;
            leftTight = false;
        }

        if (Physics.Raycast(raycastPoint, Quaternion.AngleAxis(wideRayAngle, transform.up) * fwd, out hit, wideRayLength, obstacleLayers))
        {
            if (hit.collider.isTrigger == false && hit.transform.root != transform)
            {
                Debug.DrawRay(raycastPoint, Quaternion.AngleAxis(wideRayAngle, transform.up) * fwd * wideRayLength, Color.red);
                // The wide rays weigh half as much as the others, giving at most 0.5 in size.
                rightWideHelper = Mathf.Lerp(-0.5f, 0f, hit.distance / wideRayLength);
                rightWide = true;
            }
            else
            {
                rightWideHelper = 0f;
                rightWide = false;
            }
        }
        else
        {
            rightWideHelper = 0f;
            rightWide = false;
        }

        if (Physics.Raycast(raycastPoint, Quaternion.AngleAxis(-wideRayAngle, transform.up) * fwd, out hit, wideRayLength, obstacleLayers))
        {
            if (hit.collider.isTrigger == false && hit.transform.root != transform)
            {
                Debug.DrawRay(raycastPoint, Quaternion.AngleAxis(-wideRayAngle, transform.up) * fwd * wideRayLength, Color.red);
                leftWideHelper = Mathf.Lerp(0.5f, 0f, hit.distance / wideRayLength);
                leftWide = true;
            }
            else
            {
                leftWideHelper = 0f;
                leftWide = false;
            }
        }
        else
        {
            leftWideHelper = 0f;
            leftWide = false;
        }

        if (Physics.Raycast(raycastPoint, Quaternion.AngleAxis(sideRayAngle, transform.up) * fwd, out hit, sideRayLength, obstacleLayers))
        {
            if (hit.collider.isTrigger == false && hit.transform.root != transform)
            {
                Debug.DrawRay(raycastPoint, Quaternion.AngleAxis(sideRayAngle, transform.up) * fwd * sideRayLength, Color.red);
                // The side rays weigh as much as the tight ones, up to 1 in size.
                rightSideHelper = Mathf.Lerp(-1f, 0f, hit.distance / sideRayLength);
                rightSide = true;
            }
            else
            {
                rightSideHelper = 0f;
                rightSide = false;
            }
        }
        else
        {
            rightSideHelper = 0f;
            rightSide = false;
        }

        if (Physics.Raycast(raycastPoint, Quaternion.AngleAxis(-sideRayAngle, transform.up) * fwd, out hit, sideRayLength, obstacleLayers))
        {
            if (hit.collider.isTrigger == false && hit.transform.root != transform)
            {
                Debug.DrawRay(raycastPoint, Quaternion.AngleAxis(-sideRayAngle, transform.up) * fwd * sideRayLength, Color.red);
                leftSideHelper = Mathf.Lerp(1f, 0f, hit.distance / sideRayLength);
                leftSide = true;
            }
            else
            {
                leftSideHelper = 0f;
                leftSide = false;
            }
        }
        else
        {
            leftSideHelper = 0f;
            leftSide = false;
        }

        if (rightWide || leftWide || rightTight || leftTight || leftSide || rightSide)
        {
            raycasting = true;
        }
        else
        {
            raycasting = false;
        }

        if (raycasting)
        {
            // All six pulls are summed, and opposite sides cancel. Example: a right tight hit at
            // half length (-0.5) plus a right wide hit at half length (-0.25) gives -0.75.
            newInputSteer = rightWideHelper + leftWideHelper + rightTightHelper + leftTightHelper + leftSideHelper + rightSideHelper;
        }
        else
        {
            newInputSteer = 0f;
        }

        // Example: -0.75 exceeds 0.5 in size, so the next Navigation steers from avoidance alone.
        if (raycasting && Mathf.Abs(newInputSteer) > 0.5f)
        {
            ignoreWaypointNow = true;
        }
        else
        {
            ignoreWaypointNow = false;
        }
    }

    // Public Functions
    public override Vector3 GetCurrentWaypointPosition()
    {
        base.GetCurrentWaypointPosition();
        // Besides returning the position, this call also points the navigator at the current
        // waypoint.
        navigator.SetDestination(waypointsContainer.waypoints[currentWaypoint].position);

        return waypointsContainer.waypoints[currentWaypoint].position;
    }

    public override int GetCurrentWayPoint()
    {
        return currentWaypoint;
    }

    /// <summary>
    /// The point is flattened to the car's height before being moved into local space; the return
    /// value is the squared distance.
    /// </summary>
    public override float GetDistanceWayPoint(int index)
    {
        // In local space the result does not depend on the car's rotation. Example: a waypoint 3
        // units ahead and 4 to the side returns 25.
        Vector3 v = transform.InverseTransformPoint(new Vector3(waypointsContainer.waypoints[index].position.x, transform.position.y, waypointsContainer.waypoints[index].position.z));
        return v.sqrMagnitude;
    }

    public override int GetTotalWaypointPass()
    {
        return totalWaypointPassed;
    }
}
