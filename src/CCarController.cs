using System.Collections;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Base of every racing car: turns steer, motor and brake input into motion through the Rigidbody,
/// holds nitro, rockets, lap and rank, and applies the pickup effects. Manual cars take their input
/// from the UI buttons; AI input comes from SAICSmartAICar.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class CCarController : MonoBehaviour
{
    public enum ECarControl
    {
        Manual,
        AI
    }

    // Inspector Members
    [SerializeField] protected ECarControl m_CarControl = ECarControl.AI;
    [SerializeField] protected float m_TopSpeed = 120.0f;
    [SerializeField] protected float m_Acceleration = 8.0f;
    [SerializeField] protected float m_Handling = 60.0f;
    [SerializeField] protected float m_BrakeForce = 20.0f;
    [SerializeField] protected float m_MaxSpeedCrashed = 30.0f;
    [SerializeField] protected float m_NitroConsumption = 0.5f;
    [SerializeField] protected float m_CurrentNitro;
    [SerializeField] protected int m_MaxRocket = 3;
    [SerializeField] protected float m_EffectTime = 3.0f;

    public NavMeshAgent navigator;
    public WheelCollider FrontLeftWheelCollider;
    public LayerMask obstacleLayers;
    public float tightRayLength = 20.0f;
    public float wideRayLength = 15.0f;
    public float sideRayLength = 6.0f;

    // Driving state: speed is in km/h, maximumSpeedInBrakeZone above 0 caps it.
    public float steerInput;
    public float motorInput;
    public float brakeInput;
    public bool reversing;
    public float speed;
    public float maximumSpeedInBrakeZone;
    public float newInputSteer;
    public bool raycasting;
    public int lap;

    protected float m_HoldingTimeToWaypoint;
    protected bool m_IsActive;
    protected int m_CurrentRocket;

    // Private Members
    private Rigidbody m_Rigidbody;
    private bool m_CarAlready;
    private int m_Rank;
    private bool m_PushNitro;
    private bool m_NitroBurning;
    private float m_FreezeTime;
    private float m_ConfusionTime;
    private float m_HeavyWeightTime;
    private float m_ManualSteer;
    private float m_ManualMotor;
    private float m_ManualBrake;

    // Unity Events
    protected virtual void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        if (navigator == null)
        {
            navigator = GetComponent<NavMeshAgent>();
        }
    }

    protected virtual void FixedUpdate()
    {
        if (!GetCarAlready())
        {
            return;
        }

        float dt = Time.fixedDeltaTime;
        UpdateEffects(dt);
        UpdateNitro();

        float forwardSpeed = Vector3.Dot(m_Rigidbody.velocity, transform.forward);
        // A frozen car, or an AI car whose effect cleared m_IsActive, stands still.
        if (m_FreezeTime > 0 || (!m_IsActive && m_CarControl == ECarControl.AI))
        {
            forwardSpeed = 0;
        }
        else
        {
            float topSpeed = GetTopSpeed() / 3.6f;
            float acceleration = m_Acceleration * (m_NitroBurning ? 2.0f : 1.0f);
            forwardSpeed += (reversing ? -1.0f : 1.0f) * motorInput * acceleration * dt;
            float slowing = m_BrakeForce * brakeInput + (motorInput == 0 ? m_Acceleration / 4.0f : 0);
            forwardSpeed = Mathf.MoveTowards(forwardSpeed, 0, slowing * dt);
            if (forwardSpeed > topSpeed)
            {
                forwardSpeed = Mathf.MoveTowards(forwardSpeed, topSpeed, m_BrakeForce * dt);
            }
            forwardSpeed = Mathf.Max(forwardSpeed, -topSpeed / 3.0f);

            // Turning needs motion; it grows to full handling at 5 m/s and turns the other way backwards.
            float turn = steerInput * m_Handling * dt * Mathf.Clamp(forwardSpeed / 5.0f, -1.0f, 1.0f);
            transform.rotation = Quaternion.AngleAxis(turn, Vector3.up) * transform.rotation;
        }

        m_Rigidbody.velocity = transform.forward * forwardSpeed;
        speed = Mathf.Abs(forwardSpeed) * 3.6f;
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
    }

    protected virtual void OnTriggerExit(Collider other)
    {
    }

    // Protected Functions
    protected void FixUpdateManualDrive()
    {
        // Confusion swaps the player's steering.
        steerInput = m_ConfusionTime > 0 ? -m_ManualSteer : m_ManualSteer;
        motorInput = m_ManualMotor;
        brakeInput = m_ManualBrake;

        CheckWayPoint();
    }

    protected void OnCrashed()
    {
        if (m_CarControl == ECarControl.Manual)
        {
            StartCoroutine(HandleCrashed());
        }
    }

    // Private Functions
    private IEnumerator HandleCrashed()
    {
        CRaceManager.Instance.OnCarCrashed(true);
        yield return new WaitForSeconds(1.5f);
        CRaceManager.Instance.OnCarCrashed(false);
    }

    private float GetTopSpeed()
    {
        float topSpeed = m_TopSpeed * (m_NitroBurning ? 1.5f : 1.0f) * (m_HeavyWeightTime > 0 ? 0.5f : 1.0f);
        if (maximumSpeedInBrakeZone > 0)
        {
            topSpeed = Mathf.Min(topSpeed, maximumSpeedInBrakeZone);
        }
        return topSpeed;
    }

    private void UpdateEffects(float dt)
    {
        m_FreezeTime -= dt;
        m_ConfusionTime -= dt;
        m_HeavyWeightTime -= dt;
        if (!m_IsActive && m_FreezeTime <= 0 && m_ConfusionTime <= 0)
        {
            // The brake that a freeze or confusion pickup pulled is let go when its effect ends.
            m_IsActive = true;
            UnBrake();
        }
    }

    private void UpdateNitro()
    {
        bool burning = m_PushNitro && m_CurrentNitro > 0;
        if (burning)
        {
            SetCurrentNitro(m_CurrentNitro - m_NitroConsumption);
        }
        if (burning != m_NitroBurning)
        {
            m_NitroBurning = burning;
            if (m_CarControl == ECarControl.Manual)
            {
                CUIManager.GetInstance().SetSpeedForceImage(burning);
            }
        }
    }

    // Public Functions
    public void SetActive(bool value)
    {
        // Cars stay off until the race has loaded.
        m_CarAlready = value;
        m_IsActive = value;
        gameObject.SetActive(value);
    }

    public bool GetCarAlready()
    {
        return m_CarAlready && m_Rigidbody != null;
    }

    public void TurnLeft()
    {
        m_ManualSteer = -1.0f;
    }

    public void TurnRight()
    {
        m_ManualSteer = 1.0f;
    }

    public void ResetTurnLeftRight()
    {
        m_ManualSteer = 0;
    }

    public void Throttle()
    {
        m_ManualMotor = 1.0f;
        reversing = false;
    }

    public void UnThrottle()
    {
        m_ManualMotor = 0;
        reversing = false;
    }

    public void Reversing()
    {
        m_ManualMotor = 1.0f;
        reversing = true;
    }

    public void Brake()
    {
        m_ManualBrake = 1.0f;
    }

    public void UnBrake()
    {
        m_ManualBrake = 0;
    }

    public void PushNitro(bool value)
    {
        m_PushNitro = value;
    }

    public void SpawnRocket()
    {
        // Fires at the racer ranked just ahead, so the leader holds its rockets.
        if (m_CurrentRocket <= 0 || m_Rank <= 0)
        {
            return;
        }
        bool isPlayer = false;
        Transform ahead = CRaceManager.Instance.GetTransformByRank(m_Rank - 1, ref isPlayer);
        CEffectBehaviour rocket = CRaceManager.Instance.GetEffect("IceCreamRocket");
        if (ahead == null || rocket == null)
        {
            return;
        }
        rocket.SetOwner(this);
        rocket.SetTarget(ahead.GetComponent<CCarController>());
        rocket.SetActive(true);
        --m_CurrentRocket;
    }

    /// <summary>
    /// Applies a pickup or rocket effect to this car; ThorHammer, passed with toOthers, freezes
    /// every other racer instead.
    /// </summary>
    public void ActiveEffect(CEnum.ECarEffect effect, bool toOthers)
    {
        switch (effect)
        {
            case CEnum.ECarEffect.Freeze:
                m_FreezeTime = m_EffectTime;
                m_IsActive = false;
                break;
            case CEnum.ECarEffect.Confusion:
                m_ConfusionTime = m_EffectTime;
                m_IsActive = false;
                break;
            case CEnum.ECarEffect.HeavyWeight:
                m_HeavyWeightTime = m_EffectTime;
                break;
            case CEnum.ECarEffect.ThorHammer:
                if (toOthers)
                {
                    for (int i = 0; i < CRaceManager.Instance.GetMaxRacer(); ++i)
                    {
                        bool isPlayer = false;
                        Transform racer = CRaceManager.Instance.GetTransformByRank(i, ref isPlayer);
                        if (racer != null && racer != transform)
                        {
                            racer.GetComponent<CCarController>().ActiveEffect(CEnum.ECarEffect.Freeze, false);
                        }
                    }
                }
                break;
            case CEnum.ECarEffect.IceCreamRocket:
                m_CurrentRocket = Mathf.Min(m_CurrentRocket + 1, m_MaxRocket);
                break;
        }
    }

    public virtual bool CheckCrash(Collision collision)
    {
        return false;
    }

    protected virtual void CheckWayPoint()
    {
    }

    public virtual Vector3 GetCurrentWaypointPosition()
    {
        return Vector3.zero;
    }

    public virtual int GetCurrentWayPoint()
    {
        return 0;
    }

    public virtual float GetDistanceWayPoint(int index)
    {
        return 0;
    }

    public virtual int GetTotalWaypointPass()
    {
        return 0;
    }

    // Public Get Set Functions
    public void SetCarControl(ECarControl value)
    {
        m_CarControl = value;
    }

    public ECarControl GetCarControl()
    {
        return m_CarControl;
    }

    public void SetCurrentNitro(float value)
    {
        m_CurrentNitro = Mathf.Clamp(value, 0, 100.0f);
    }

    public float GetCurrentNitro()
    {
        return m_CurrentNitro;
    }

    public int GetCurrentRocket()
    {
        return m_CurrentRocket;
    }

    public int GetMaxRocket()
    {
        return m_MaxRocket;
    }

    public int GetLap()
    {
        return lap;
    }

    public void SetRank(int value)
    {
        m_Rank = value;
    }

    public int GetRank()
    {
        return m_Rank;
    }

    public float GetSpeed()
    {
        return speed;
    }
}
