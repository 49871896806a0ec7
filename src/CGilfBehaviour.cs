/*
 * A track pickup that, when a car takes it, applies the effect chosen by m_Type to that car's
 * controller and then hides itself for m_RestartTime seconds. ActiveGilf picks the effect by type
 * and then calls SetActive(false), which hides the child object and stamps m_Time. Update compares
 * the elapsed time with the restart delay to show the pickup again. Callers check GetActive before
 * calling ActiveGilf, as the AI car does.
 */
using UnityEngine;

public class CGilfBehaviour : MonoBehaviour
{
    // Private Members
    [SerializeField] protected CEnum.ECarEffect m_Type;
    [SerializeField] protected GameObject m_Child;

    protected float m_Time;
    [SerializeField] protected bool m_Active = true;
    [SerializeField] protected float m_RestartTime = 30.0f;
    /// <summary>
    /// The amount added by a NitroForce pickup. It is not serialized, so it stays at 25 unless a
    /// subclass changes it.
    /// </summary>
    protected float m_AmountNitro = 25.0f;

    // Unity Events
    protected virtual void Start()
    {
        m_Time = Time.time;
    }

    protected virtual void Update()
    {
        // Example: with the default 30 second delay, a pickup taken at time 100 comes back on the
        // first frame after time 130. While the pickup is active, m_Time is ignored.
        if(!m_Active && Time.time - m_Time > m_RestartTime)
        {
            SetActive(true);
        }
    }

    // Public functions
    public virtual void ActiveGilf(CCarController controller)
    {
        // A type with no case here applies nothing, yet the pickup is still hidden below.
        switch(m_Type)
        {
            case CEnum.ECarEffect.NitroForce:
                AddNitro(controller);
                break;
            case CEnum.ECarEffect.Freeze:
                FreezeCar(controller);
                break;
            case CEnum.ECarEffect.Confusion:
                ConfusionCar(controller);
                break;
            case CEnum.ECarEffect.HeavyWeight:
                HeavyWeightCar(controller);
                break;
            case CEnum.ECarEffect.ThorHammer:
                ThorHammerCar(controller);
                break;
            case CEnum.ECarEffect.IceCreamRocket:
                IceCreamRocketCar(controller);
                break;
        }

        SetActive(false);
    }

    // Protected functions
    protected virtual void AddNitro(CCarController controller)
    {
        // Adds 25 to the car's current nitro. Any upper limit is left to SetCurrentNitro.
        controller.SetCurrentNitro(controller.GetCurrentNitro() + m_AmountNitro);
    }

    protected virtual void FreezeCar(CCarController controller)
    {
        // Freeze and Confusion brake the car before starting their effect. HeavyWeight and
        // IceCreamRocket only start the effect.
        controller.Brake();
        controller.ActiveEffect(CEnum.ECarEffect.Freeze, false);
    }

    protected virtual void ConfusionCar(CCarController controller)
    {
        controller.Brake();
        controller.ActiveEffect(CEnum.ECarEffect.Confusion, false);
    }

    protected virtual void HeavyWeightCar(CCarController controller)
    {
        controller.ActiveEffect(CEnum.ECarEffect.HeavyWeight, false);
    }
    protected virtual void ThorHammerCar(CCarController controller)
    {
        // ThorHammer is the only case that passes true as the second argument to ActiveEffect.
        controller.ActiveEffect(CEnum.ECarEffect.ThorHammer, true);
    }

    protected virtual void IceCreamRocketCar(CCarController controller)
    {
        controller.ActiveEffect(CEnum.ECarEffect.IceCreamRocket, false);
    }

    public virtual bool GetActive()
    {
        return m_Active;
    }

    public virtual void SetActive(bool value)
    {
        m_Active = value;
        // Only the child is hidden, so this component's object stays enabled and Update keeps
        // running the restart timer. m_Child must be assigned in the inspector.
        m_Child.gameObject.SetActive(value);
        m_Time = Time.time;
    }
}
