/*
 * Base for timed visual or gameplay effects, run as a small state machine. While m_Active is set,
 * each frame Update calls the hook for the current state, and a hook that returns true moves the
 * state from Start to Update to End and then to None, where it stays until SetActive is called
 * again. SetActive both arms the machine at Start and shows or hides the game object. Subclasses
 * override the three hooks and the owner and target setters, which do nothing here.
 */
using UnityEngine;

public class CEffectBehaviour : MonoBehaviour
{
    protected enum EEffectState
    {
        None,
        Start,
        Update,
        End
    }

    // Private Members
    [SerializeField] protected bool m_Active;
    [SerializeField] protected EEffectState m_State;
    
    /// <summary>
    /// Cached in Start, so a subclass hook that reads it relies on Start having already run.
    /// </summary>
    protected Transform m_Transform;

    // Unity Events
    protected virtual void Start()
    {
        m_Transform = transform;
    }

    protected virtual void Update()
    {
        if (m_Active)
        {
            switch (m_State)
            {
                case EEffectState.None:
                    break;
                case EEffectState.Start:
                    // Each hook receives Time.deltaTime. The base hooks return false, so an effect
                    // that does not override one stays in that state on every frame.
                    if (OnStart(Time.deltaTime))
                    {
                        m_State = EEffectState.Update;
                    }
                    break;
                case EEffectState.Update:
                    if(OnUpdate(Time.deltaTime))
                    {
                        m_State = EEffectState.End;
                    }
                    break;
                case EEffectState.End:
                    if(OnEnd(Time.deltaTime))
                    {
                        m_State = EEffectState.None;
                    }
                    break;
            }
        }
    }

    // Protected Function
    protected virtual bool OnStart(float dt)
    {
        return false;
    }

    protected virtual bool OnUpdate(float dt)
    {
        return false;
    }

    protected virtual bool OnEnd(float dt)
    {
        return false;
    }

    // Public methods
    public virtual void SetActive(bool value)
    {
        m_Active = value;
        // Even SetActive(false) resets the state to Start. What stops the machine is m_Active
        // being false and the object being hidden, and the next SetActive(true) begins again from
        // Start.
        m_State = EEffectState.Start;
        gameObject.SetActive(value);
    }

    public virtual void SetTarget(CCarController tar)
    {

    }

    public virtual void SetOwner(CCarController own)
    {

    }

}
