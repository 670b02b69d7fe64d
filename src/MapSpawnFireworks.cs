using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Fireworks over a building that has just been built: StartCallback runs when they start,
/// CloseCallback when they are over (m_duration seconds later).
/// </summary>
public class MapSpawnFireworks : MonoBehaviour
{
    [SerializeField] private float m_duration = 1.5f;

    public UnityAction StartCallback { get; set; }
    public UnityAction CloseCallback { get; set; }

    public void SpawnFireworks()
    {
        Sellevo.Core.Logger.Log("MapSpawnFireworks: " + gameObject.name);
        GameSoundManager.PlayFlowersEffect();

        if (StartCallback != null)
        {
            StartCallback();
        }

        DOTween.Sequence().AppendInterval(m_duration).AppendCallback(() =>
        {
            UnityAction closeCallback = CloseCallback;
            CloseCallback = null;
            if (closeCallback != null)
            {
                closeCallback();
            }
        });
    }
}
