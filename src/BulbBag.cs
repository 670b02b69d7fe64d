/*
 * Makes the object pulse whenever a piece is placed into the bag. The scale goes to 1.3 in 0.1 s,
 * then back to 1 in 0.2 s.
 */
using DG.Tweening;
using UnityEngine;

public class BulbBag : MonoBehaviour
{
    private bool m_isBulbInProgress;

    private void Start()
    {
        EventDispatcher.Instance.AddListener<PlacePieceToBagEvent>(OnPlacePieceToBagEvent);
    }

    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<PlacePieceToBagEvent>(OnPlacePieceToBagEvent);
    }

    private void OnPlacePieceToBagEvent(PlacePieceToBagEvent e)
    {
        Bulb();
    }

    private void Bulb()
    {
        // Events that arrive during a running pulse are ignored. The sequence's last callback
        // clears the flag, so the next event pulses again.
        if (m_isBulbInProgress)
        {
            return;
        }

        m_isBulbInProgress = true;

        DOTween
            .Sequence()
            .Append(this.transform.DOScale(1.3f, 0.1f))
            .Append(this.transform.DOScale(1f, 0.2f))
            .AppendCallback(() => m_isBulbInProgress = false);
    }
}
