/*
 * A projectile effect that starts 2 units along world X from an owner transform and moves toward a
 * target transform's ground position, taking its height from the animation curve. Unlike the ice
 * cream rocket, its speed stays constant. Its flight ends within about 0.71 units, a squared
 * distance of 0.5 or less. OnEnd defers to the base hook, which returns false, so the effect then
 * stays in End.
 */
using UnityEngine;

public class CProjectTileEffect : CEffectBehaviour
{
    // Private Members
    [SerializeField] private Transform m_Owner;
    [SerializeField] private Transform m_Target;
    [SerializeField] private AnimationCurve m_AnimationCurve;
    [SerializeField] private float m_Speed = 3.0f;

    // Unity Events
    protected override void Start()
    {
        base.Start();
    }

    // Protected Functions
    protected override bool OnStart(float dt)
    {
        base.OnStart(dt);

        var pos = m_Transform.position;
        // m_Owner is read directly here, so it must be assigned before the effect is activated.
        var begin = m_Owner.position;
        pos.x = begin.x + 2.0f;
        pos.y = begin.y;
        pos.z = begin.z;
        m_Transform.position = pos;

        return (m_Target != null);
    }

    protected override bool OnUpdate(float dt)
    {
        base.OnUpdate(dt);

        // protect infinity run

        if (m_Target == null)
        {
            return false;
        }
        var pos = m_Transform.position;
        var tar = m_Target.position;
        tar.y = 0.0f;

        Vector3 dir = (tar - pos).normalized;
        float sqrDis = (tar - pos).sqrMagnitude;
        pos.x += dir.x * m_Speed * Time.deltaTime;
        pos.y = m_AnimationCurve.Evaluate(Time.time % 1.0f);
        pos.z += dir.z * m_Speed * Time.deltaTime;

        m_Transform.position = pos;

        if(sqrDis > 1.0f)
        {
            // LookAt aims at the target's real position, including its height, while movement uses
            // the flattened one.
            m_Transform.LookAt(m_Target);
        }

        // The arrival check is tighter than the turning cutoff above, so between squared distances
        // 0.5 and 1 the projectile keeps moving but stops turning.
        return (sqrDis <= 0.5f);
    }

    protected override bool OnEnd(float dt)
    {
        return base.OnEnd(dt);
    }

    /// <summary>
    /// This overload takes a Transform. It sits beside the inherited SetTarget(CCarController),
    /// which stays the base no-op here.
    /// </summary>
    public void SetTarget(Transform tar)
    {
        m_Target = tar;
    }
}
