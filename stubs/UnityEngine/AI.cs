// Part of the stand-in for the Unity engine: NavMeshAgent (there is no nav mesh).
namespace UnityEngine.AI;

// There is no nav mesh: the desired velocity points straight at the destination.
public sealed class NavMeshAgent : Behaviour
{
    Vector3 m_Destination;
    bool m_HasDestination;

    public float speed { get; set; } = 3.5f;
    public bool SetDestination(Vector3 target) { m_Destination = target; m_HasDestination = true; return true; }

    // From the transform to the destination on the ground plane, at speed; zero when there.
    public Vector3 desiredVelocity
    {
        get
        {
            if (!m_HasDestination) return Vector3.zero;
            Vector3 d = m_Destination - transform.position;
            d.y = 0f;
            return d.sqrMagnitude < 1e-4f ? Vector3.zero : d.normalized * speed;
        }
    }
}
