/*
 * Pooled shadow sprite that fades between zero and the alpha its prefab was authored with, loading
 * its prefab lazily for pool lookups.
 */
using DG.Tweening;
using UnityEngine;

public class SpriteShadow : MonoBehaviour, IFastPoolItem
{
	public static string PREFAB_PATH = "GameBoard/SpriteShadowHost";
	private static GameObject s_prefab;

	private SpriteRenderer Shadow;
	private float m_maxAlpha;

	// -----------------------------------
	// Unity lifecycle
	// -----------------------------------

	public void Awake()
	{
        Shadow = GetComponentInChildren<SpriteRenderer>();
		// Read before OnFastDestroy zeroes the alpha; reading it afterwards would make the maximum
		// 0.
		m_maxAlpha = Shadow.color.a;
		OnFastDestroy();
	}

	// -----------------------------------
	// IFastPoolItem implementation
	// -----------------------------------

	public void OnFastInstantiate()
	{
		Animation(false,0);
	}

	public void OnFastDestroy()
	{
        Animation(false, 0);
    }

	public void FastDestroy()
	{
		// Relies on s_prefab, which is set by FastInstantiate.
		FastPoolManager	.GetPool(s_prefab, true)
						.FastDestroy(gameObject.transform);
	}

	public static GameObject FastInstantiate()
	{
		if (s_prefab == null)
		{
			s_prefab = ResourcesManager.Instance.Load<GameObject>(PREFAB_PATH, true);
		}

		GameObject go = FastPoolManager.GetPool(s_prefab, true)
										.FastInstantiate(null);
		return go.gameObject;
	}

	public void Animation(bool enable, float duration)
    {        
        // Stops a running fade so consecutive calls do not overlap; enable fades to the captured
        // maximum alpha.
        Shadow.DOKill();
        Shadow.DOFade(enable ? m_maxAlpha : 0, duration);
	}
}
