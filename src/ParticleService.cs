/*
 * Holds resource paths for particle prefabs and a lazily created singleton that maps names to
 * prefabs and spawns them from a pool. Play takes an instance from the prefab's pool and places
 * it. By default it then schedules a DOTween sequence that returns the instance to the pool after
 * the longest ParticleSystem duration among its children. Prefabs must be registered with
 * AddParticlePrefab before Play or GetParticleByName can find them.
 */
using System.Collections.Generic;
using Sellevo.Core;
using UnityEngine;
using Object = UnityEngine.Object;
using DG.Tweening;

/// <summary>
/// These are only path strings; nothing here loads them.
/// </summary>
public static class ParticleNames
{
    public static readonly string PieceEstab = "Common/Particles/pieceEstab2";
	public static readonly string Absorb = "Common/Particles/absorb";
	public static readonly string ExplosionLight = "Common/Particles/cellExplosionLight";
	public static readonly string Light = "Common/Particles/light";
	public static readonly string LightSuper = "Common/Particles/lightSuper";
	public static readonly string FlareBall = "Common/Particles/flareBall";
	public static readonly string FlareBallExplosion = "Common/Particles/flareBallExplosion";
	public static readonly string AbsorbScore = "Common/Particles/absorbScore";
    public static readonly string StarsAmazing = "Common/Particles/stars_amazing";
    public static readonly string PieceEstablish = "Common/Particles/pieceEstablish";
    public static readonly string GemActive = "Common/Particles/gem_active";
    public static readonly string ThunderActive = "Common/Particles/thunder_active";
    public static readonly string Rune = "Common/Particles/Rune";
    public static readonly string Flash = "Common/Particles/flash_without_confetti_2";
    public static readonly string BigFlash = "Common/Particles/flash_without_confetti";

}

public class ParticleFactory
{
    private static ParticleFactory s_instance;
    private readonly Dictionary<string, GameObject> m_particles = new Dictionary<string, GameObject>();

    public static ParticleFactory Instance
    {
        get { return s_instance ?? (s_instance = new ParticleFactory()); }
    }

    public bool IsContains(string name)
    {
        return m_particles.ContainsKey(name);
    }

    /// <summary>
    /// Dictionary.Add throws on a name that is already registered, so check IsContains first when a
    /// prefab may be added twice.
    /// </summary>
    public void AddParticlePrefab(string name, GameObject prefab)
    {
        m_particles.Add(name, prefab);
    }
	
	/// <summary>
	/// Returns null for an unknown name instead of throwing.
	/// </summary>
	public GameObject GetParticleByName(string name)
	{
		GameObject res = null;
		if (IsContains(name))
		{
			res = m_particles[name];
		}
		return res;
	}

    /// <summary>
    /// For an unregistered name, logs an error and returns null. Otherwise returns the pooled
    /// instance, which stays active until the caller releases it when autoDestroy is false.
    /// </summary>
    public GameObject Play(string name, Vector3 pos, bool autoDestroy = true)
    {
        GameObject go = null;
        if (!IsContains(name))
        {
            Logger.LogError("ParticleFactory::Play() - name = " + name + ", ContainsKey = false");
        }
        else
        {
            GameObject prefab = m_particles[name];
            go = FastPoolManager.GetPool(prefab, true).FastInstantiate(null);
            go.transform.position = pos;
            if (autoDestroy)
            {
                float durationDestroy = 0f;
                var particles = go.GetComponentsInChildren<ParticleSystem>();
                foreach (var particle in particles)
                {
                    if (particle.duration > durationDestroy)
                    {
                        durationDestroy = particle.duration;
                    }
                }
                Logger.Assert(durationDestroy > 0f, "ParticleFactory::Play() - durationDestroy = 0;");
                DOTween.Sequence().AppendInterval(durationDestroy).AppendCallback(() =>
                {
                    // Skips the release if the instance was deactivated before the interval ran
                    // out.
                    if (go.activeSelf)
                    {
                        FastPoolManager.GetPool(prefab, true).FastDestroy(go.transform);
                    }
                });
            }
        }
        return go;
    }

    /// <summary>
    /// Only forgets the registrations; instances already spawned are not touched.
    /// </summary>
    public void Clear()
    {
        m_particles.Clear();
    }
}
