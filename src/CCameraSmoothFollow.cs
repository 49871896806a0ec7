using UnityEngine;

/// <summary>
/// Race camera: follows the player's car from behind and above, easing toward its place each frame.
/// </summary>
public class CCameraSmoothFollow : MonoBehaviour
{
    public static CCameraSmoothFollow Instance;

    [SerializeField] private float m_Distance = 10.0f;
    [SerializeField] private float m_Height = 4.0f;
    [SerializeField] private float m_Damping = 5.0f;
    private Transform m_PlayerTarget;
    private CCarController m_PlayerController;

    void Awake()
    {
        Instance = this;
    }

    void LateUpdate()
    {
        if (m_PlayerTarget == null) return;
        Vector3 wanted = m_PlayerTarget.position - m_PlayerTarget.forward * m_Distance + Vector3.up * m_Height;
        transform.position = Vector3.Lerp(transform.position, wanted, Time.deltaTime * m_Damping);
        transform.LookAt(m_PlayerTarget);
    }

    public void SetPlayerTarget(Transform target)
    {
        m_PlayerTarget = target;
    }

    public void SetPlayerController(CCarController controller)
    {
        m_PlayerController = controller;
    }
}
