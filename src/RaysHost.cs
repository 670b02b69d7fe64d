/*
 * Pooled effect object whose child sprites fade in and out together. Instances come from and
 * return to a FastPoolManager pool keyed by a lazily loaded prefab, and both pool hooks snap the
 * sprites to invisible.
 */
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class RaysHost : MonoBehaviour, IFastPoolItem
{
	public static string PREFAB_PATH = "GameBoard/RaysHost";
	private static GameObject s_prefab;

	private Animator m_animator;
	public List<SpriteRenderer> Renders;

	// -----------------------------------
	// Unity lifecycle
	// -----------------------------------

	public void Awake()
	{
		m_animator = GetComponent<Animator>();
		// Collects every child SpriteRenderer once and hides them immediately, so a fresh instance
		// starts invisible.
		Renders = GetComponentsInChildren<SpriteRenderer>().ToList();
		OnFastDestroy();
	}

	// -----------------------------------
	// IFastPoolItem implementation
	// -----------------------------------

	public void OnFastInstantiate()
	{
		AnimationRays(false, 0);
	}

	public void OnFastDestroy()
	{
		AnimationRays(false, 0);
	}

	public void FastDestroy()
	{
		// Uses the prefab cached by FastInstantiate, so instances should be obtained through that
		// method.
		FastPoolManager.GetPool(s_prefab, true)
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

    public void AnimationRays(bool enable, float duration)
    {
        foreach (SpriteRenderer sr in Renders)
        {
            // Killing running fades first keeps a new call from racing an older one; a duration of
            // 0 snaps the alpha.
            sr.DOKill();
            sr.DOFade(enable ? 1 : 0, duration);
        }
    }

}
