/*
 * A homing rocket that flies from an owner car to a target car and, on arrival, gives the target
 * the Confusion effect before handing itself back to the race manager's pool. OnStart places it 2
 * units along world X from the owner, with the owner's rotation, and resets its speed. OnUpdate
 * moves it along the ground toward the target with rising speed and a height from the curve, and
 * OnEnd applies the effect and clears its references. OnStart retries every frame while the owner
 * or target is missing, so SetOwner and SetTarget should be called around activation.
 */
using UnityEngine;

public class CIceCreamRocketEffect : CEffectBehaviour
{
    // Private Members
    [SerializeField] private CCarController m_Owner;
    [SerializeField] private CCarController m_Target;
    [SerializeField] private AnimationCurve m_AnimationCurve;
    [SerializeField] private float m_Speed = 3.0f;
    /// <summary>
    /// Keeps the inspector speed so that each flight can reset m_Speed to it.
    /// </summary>
    private float m_StartSpeed;

    // Unity Events
    protected override void Start()
    {
        base.Start();
        m_StartSpeed = m_Speed;
    }

    // Protected Functions
    protected override bool OnStart(float dt)
    {
        base.OnStart(dt);

        if(m_Owner == null)
        {
            return false;
        }

        var pos = m_Transform.position;
        var begin = m_Owner.transform.position;
        pos.x = begin.x + 2.0f;
        pos.y = begin.y;
        pos.z = begin.z ;
        m_Transform.position = pos;
        m_Transform.rotation = m_Owner.transform.rotation;
        // Each flight starts again from the set speed.
        m_Speed = m_StartSpeed;

        return (m_Target != null);
    }

    protected override bool OnUpdate(float dt)
    {
        base.OnUpdate(dt);

        if (m_Target == null)
        {
            return false;
        }
        var pos = m_Transform.position;
        var tar = m_Target.transform.position;
        // The target's height is zeroed so direction and distance are measured toward ground
        // level. The rocket's own height comes from the curve instead.
        tar.y = 0.0f;

        Vector3 dir = (tar - pos).normalized;
        float sqrDis = (tar - pos).sqrMagnitude;
        // Speed grows by 2 per second of the flight, so a moving target is caught in the end.
        m_Speed += Time.deltaTime * 2.0f;
        pos.x += dir.x * m_Speed * Time.deltaTime;
        // Time.time % 1 repeats the curve once every second, whenever the flight began.
        pos.y = m_AnimationCurve.Evaluate(Time.time % 1.0f);
        pos.z += dir.z * m_Speed * Time.deltaTime;

        m_Transform.position = pos;

        if (sqrDis > 1.0f)
        {
            m_Transform.LookAt(tar);
        }
        // The flight ends once the rocket is within 1 unit of the target. Example: 0.8 units away
        // gives 0.64 squared, which ends the flight, and the state moves to End.
        return (sqrDis <= 1.0f);
    }

    protected override bool OnEnd(float dt)
    {
        if (m_Target != null)
        {
            m_Target.ActiveEffect(CEnum.ECarEffect.Confusion, false);
        }
        
        // SetActive(false) resets the state to Start and stops Update, so the value returned below
        // does not start another flight.
        SetActive(false);
        SetTarget(null);
        SetOwner(null);
        SetPool();
        return (m_Target != null);
    }

    public override void SetTarget(CCarController tar)
    {
        base.SetTarget(tar);
        m_Target = tar;
    }

    public override void SetOwner(CCarController own)
    {
        base.SetOwner(own);
        m_Owner = own;
    }

    public void SetPool()
    {
        // Hands the rocket back to the manager under the "IceCreamRocket" key.
        CRaceManager.Instance.SetEffect("IceCreamRocket", this);
    }
}
