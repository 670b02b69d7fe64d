/*
 * Spawns spinning firework objects at random child emitters for a limited time. StartFlares runs
 * at most once per object: it schedules m_forceClosed to be set after m_lifeTime seconds and
 * starts CreateWave, which spawns one firework and re-invokes itself after 0.1 to 0.4 seconds
 * until that flag is set.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;

public class SpecialFlares : MonoBehaviour
{
    [SerializeField]
    GameObject m_fireWorkPrefab;
    [SerializeField]
    float m_lifeTime = 3.5f;

    List<Transform> m_emmiters;
    bool m_started;
    bool m_forceClosed;

    [SerializeField]
    bool m_forceStart;

    void Start()
    {
        // GetComponentsInChildren includes this object's own transform, so it is also a possible
        // emitter.
        m_emmiters = gameObject.GetComponentsInChildren<Transform>().ToList();
        if (m_forceStart) StartFlares();
    }

    Transform GetRandomTransfor()
    {
        return m_emmiters[RandomUtils.IntRange(0, m_emmiters.Count - 1)];
    }

    void CreateFire()
    {
        var emitter = GetRandomTransfor();
        var go = Instantiate(m_fireWorkPrefab);
        go.transform.SetParent(emitter.transform);
        go.transform.localPosition=Vector3.zero;
        go.transform.DORotate(new Vector3(0, 0, RandomUtils.Boolean() ? 360 : -360), 2.0f, RotateMode.LocalAxisAdd);
    }

    void CreateWave()
    {
        if (m_forceClosed) return;

        CreateFire();
        // Invoke takes the method name as a string, so renaming CreateWave breaks the repeat.
        Invoke("CreateWave", RandomUtils.FloatRange(0.1f, 0.4f));
    }

    public void StartFlares()
    {
        if (m_forceClosed) return;
        if (m_started) return;
        m_started = true;
        DOTween.Sequence().AppendInterval(m_lifeTime).AppendCallback(() => m_forceClosed = true);
        CreateWave();
    }
}
