/*
 * Makes a reward counter pulse when a BulbImageEvent names it or any of its descendants, walking
 * up from the named transform to see whether it reaches this one.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// On a UI counter that rewards fly to: pulses once for every BulbImageEvent aimed at it or at one
/// of its children.
/// </summary>
public class BulbImage : MonoBehaviour
{
    private const float PULSE_SCALE = 1.15f;
    private const float PULSE_TIME = 0.1f;

    /// <summary>
    /// Each instance gets its own tween id, so killing it stops only this counter's pulse.
    /// </summary>
    private readonly object ANIMATION_ID = UniqueAnimationId.Get();
    private Vector3 m_defaultScale;

    private void Awake()
    {
        // Captured once so every pulse returns to the true size.
        m_defaultScale = transform.localScale;
        EventDispatcher.Instance.AddListener<BulbImageEvent>(OnBulbImageEvent);
    }

    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<BulbImageEvent>(OnBulbImageEvent);
        DOTween.Kill(ANIMATION_ID);
    }

    private void OnBulbImageEvent(BulbImageEvent e)
    {
        if (e.ObjectForBulbAnimation == null)
        {
            return;
        }

        if (!IsSelfOrChild(e.ObjectForBulbAnimation))
        {
            return;
        }

        // A new event cuts the running pulse and resets the scale first: with a default scale of
        // 1, a second hit at 1.1 restarts from 1, so the peak never exceeds 1.15.
        DOTween.Kill(ANIMATION_ID);
        transform.localScale = m_defaultScale;
        DOTween.Sequence()
            .SetId(ANIMATION_ID)
            .Append(transform.DOScale(m_defaultScale * PULSE_SCALE, PULSE_TIME))
            .Append(transform.DOScale(m_defaultScale, PULSE_TIME));
    }

    private bool IsSelfOrChild(Transform target)
    {
        for (Transform t = target; t != null; t = t.parent)
        {
            if (t == transform)
            {
                return true;
            }
        }
        return false;
    }
}
