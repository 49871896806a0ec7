// Part of the stand-in for the Unity engine: plain physics (rigidbodies moved by velocity, sphere overlaps and raycasts, no collision response).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

// Mass 1; each fixed step moves its transform by velocity * fixedDeltaTime.
public sealed class Rigidbody : Component
{
    public Vector3 velocity { get; set; }
    public bool isKinematic { get; set; }
    // Adds force / mass (mass 1) to the velocity at once.
    public void AddForce(Vector3 force) => velocity += force;
}

public class Collider : Component
{
    public bool enabled { get; set; } = true;
    public bool isTrigger { get; set; }
    public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
}

public sealed class SphereCollider : Collider
{
    public float radius { get; set; } = 0.5f;
    public Vector3 center { get; set; }
    internal Vector3 worldCenter => transform.TransformPoint(center);
}

// Takes no part in overlaps or raycasts.
public sealed class WheelCollider : Collider { }

public struct ContactPoint
{
    public Collider thisCollider { get; internal set; }
    public Collider otherCollider { get; internal set; }
    public Vector3 point { get; internal set; }
}

public class Collision
{
    public Collider collider { get; internal set; }
    public GameObject gameObject => collider.gameObject;
    public Transform transform => collider.transform;
    public ContactPoint[] contacts { get; internal set; }
}

public struct RaycastHit
{
    public Collider collider { get; internal set; }
    public Vector3 point { get; internal set; }
    public float distance { get; internal set; }
    public Transform transform => collider == null ? null : collider.attachedRigidbody?.transform ?? collider.transform;
}

public struct LayerMask
{
    public int value { get; set; }
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new LayerMask { value = value };
}

public static class Physics
{
    public const int DefaultRaycastLayers = ~(1 << 2);

    static List<SphereCollider> Spheres() =>
        Runtime.objects.Where(o => !o.destroyed && o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<SphereCollider>()).Where(c => c.enabled).ToList();

    // Nearest enabled sphere of the mask along the ray; spheres that contain the origin are skipped.
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
    {
        hitInfo = default;
        Vector3 d = direction.normalized;
        if (d.sqrMagnitude == 0f) return false;
        float best = float.PositiveInfinity;
        foreach (SphereCollider s in Spheres())
        {
            if ((layerMask & (1 << s.gameObject.layer)) == 0) continue;
            Vector3 oc = origin - s.worldCenter;
            float c = oc.sqrMagnitude - s.radius * s.radius;
            if (c < 0f) continue;
            float b = Vector3.Dot(oc, d), disc = b * b - c;
            if (disc < 0f) continue;
            float t = -b - Mathf.Sqrt(disc);
            if (t < 0f || t > maxDistance || t >= best) continue;
            best = t;
            hitInfo = new RaycastHit { collider = s, distance = t, point = origin + d * t };
        }
        return hitInfo.collider != null;
    }

    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
        Raycast(origin, direction, out _, maxDistance, layerMask);

    // One fixed step: move the rigidbodies, then send the messages of the pairs that start or stop overlapping.
    internal static void Step()
    {
        // No gravity or drag ever changes the velocity here, unlike Unity's Rigidbody, which falls
        // under gravity by default.
        foreach (GameObject go in Runtime.objects.ToArray())
            if (!go.destroyed && go.activeInHierarchy)
                foreach (Component c in go.components)
                    if (c is Rigidbody rb && !rb.isKinematic) go.transform.position += rb.velocity * Time.fixedDeltaTime;

        List<SphereCollider> spheres = Spheres();
        var now = new Dictionary<long, (SphereCollider a, SphereCollider b, bool trigger)>();
        for (int i = 0; i < spheres.Count; i++)
            for (int j = i + 1; j < spheres.Count; j++)
            {
                SphereCollider a = spheres[i], b = spheres[j];
                Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                // Two kinematic rigidbodies still form a pair here and get OnCollisionEnter,
                // unlike Unity, which sends no collision messages between kinematic bodies.
                if (ra is null && rb is null || ReferenceEquals(ra, rb)) continue;
                if (Vector3.Distance(a.worldCenter, b.worldCenter) >= a.radius + b.radius) continue;
                if (a.id > b.id) (a, b) = (b, a);
                now[((long)a.id << 32) | (uint)b.id] = (a, b, a.isTrigger || b.isTrigger);
            }
        var before = Runtime.contacts;
        Runtime.contacts = now;
        foreach (var kv in now)
        {
            if (before.ContainsKey(kv.Key)) continue;
            var (a, b, trigger) = kv.Value;
            if (trigger) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); continue; }
            Vector3 pa = a.worldCenter, point = pa + (b.worldCenter - pa) * (a.radius / (a.radius + b.radius));
            Send(a, "OnCollisionEnter", Hit(a, b, point));
            Send(b, "OnCollisionEnter", Hit(b, a, point));
        }
        // Only trigger pairs get an exit message; unlike Unity, no OnCollisionExit, OnTriggerStay
        // or OnCollisionStay is ever sent.
        foreach (var kv in before)
            if (kv.Value.trigger && !now.ContainsKey(kv.Key)) { Send(kv.Value.a, "OnTriggerExit", kv.Value.b); Send(kv.Value.b, "OnTriggerExit", kv.Value.a); }
    }

    static Collision Hit(Collider self, Collider other, Vector3 point) => new Collision
    {
        collider = other,
        contacts = new[] { new ContactPoint { thisCollider = self, otherCollider = other, point = point } }
    };

    // To the behaviours on the collider's object and on its rigidbody's object when that is another.
    static void Send(Collider receiver, string message, object arg)
    {
        GameObject go = receiver.gameObject;
        Runtime.SendToObject(go, message, arg);
        Rigidbody rb = receiver.attachedRigidbody;
        if (rb is not null && !ReferenceEquals(rb.gameObject, go)) Runtime.SendToObject(rb.gameObject, message, arg);
    }
}
