/*
 * Creates one instance of a particle prefab under a host the first time it is shown, and on later
 * shows restarts that same instance by turning it off and on. A positive delay runs through a
 * DOTween sequence tagged with this component's id, so each new Show call cancels a pending one.
 */
using DG.Tweening;
using UnityEngine;

public class ParticleStarter : MonoBehaviour
{
    [SerializeField] GameObject m_particlePrefab;
    [SerializeField] Transform m_host;
    [SerializeField] float m_delayBeforeShow;

    GameObject m_particleInstance;
    object ANIMATION_ID = UniqueAnimationId.Get();

    public void Show()
    {
        if (m_delayBeforeShow > 0)
        {
            DOTween.Kill(ANIMATION_ID);
            DOTween.Sequence().SetId(ANIMATION_ID)
                .AppendInterval(m_delayBeforeShow)
                .AppendCallback(ShowInternal);
        }
        else
            ShowInternal();
    }

    private void ShowInternal()
    {
        if (m_particleInstance == null)
        {
            m_particleInstance = Instantiate(m_particlePrefab);
            m_particleInstance.transform.SetParent(m_host, false);
            m_particleInstance.transform.localPosition = Vector3.zero;
        }
        else
        {
            // Deactivating and reactivating the existing instance replays its effect without
            // creating a second one.
            m_particleInstance.SetActive(false);
            m_particleInstance.SetActive(true);
        }
    }
}
