using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Flies its object to TargetTransform, following the target while it moves. Setting TotalTime
/// starts the flight (or retimes one in progress). On arrival CallbackIntersection runs for every
/// flier, CallbackFirstIntersection for the one with id 1 and CallbackLastIntersection for the one
/// whose id equals LastId.
/// </summary>
public class FlyToMovingTagret : MonoBehaviour
{
    private int m_id;
    private float m_totalTime;
    private float m_elapsed;
    private bool m_isFlying;
    private bool m_isArrived;
    private Vector3 m_startPosition;
    private Vector3 m_lastTargetPosition;

    public int LastId { get; set; }
    public Transform StartTransform { get; set; }
    public Transform TargetTransform { get; set; }

    public UnityAction CallbackFirstIntersection { get; set; }
    public UnityAction CallbackIntersection { get; set; }
    public UnityAction CallbackLastIntersection { get; set; }

    public int Id
    {
        get { return m_id; }
    }

    public float TotalTime
    {
        get { return m_totalTime; }
        set
        {
            m_totalTime = value;
            if (!m_isFlying && !m_isArrived)
            {
                m_isFlying = true;
                m_elapsed = 0f;
                m_startPosition = transform.position;
                if (TargetTransform != null)
                {
                    m_lastTargetPosition = TargetTransform.position;
                }
            }
        }
    }

    public void SetId(int id)
    {
        m_id = id;
    }

    private void Update()
    {
        if (!m_isFlying)
        {
            return;
        }

        if (TargetTransform != null)
        {
            m_lastTargetPosition = TargetTransform.position;
        }

        m_elapsed += Time.deltaTime;
        float t = m_totalTime <= 0f ? 1f : Mathf.Clamp01(m_elapsed / m_totalTime);
        // Eases in, so the icon speeds up towards the counter.
        float eased = t * t;
        Vector3 position = Vector3.Lerp(m_startPosition, m_lastTargetPosition, eased);
        transform.position = new Vector3(position.x, position.y, transform.position.z);

        if (t >= 1f)
        {
            Arrive();
        }
    }

    private void Arrive()
    {
        m_isFlying = false;
        m_isArrived = true;

        if (m_id == 1 && CallbackFirstIntersection != null)
        {
            CallbackFirstIntersection();
        }

        if (CallbackIntersection != null)
        {
            CallbackIntersection();
        }

        if (m_id == LastId && CallbackLastIntersection != null)
        {
            CallbackLastIntersection();
        }
    }
}
