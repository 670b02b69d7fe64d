/*
 * Pooled game-board pieces that scale in, fly in from an emitter, pulse, and shrink away using
 * DOTween. Create<T> loads the prefab at "GameBoard/" plus the type name once, caches it in the
 * shared s_prefabs map and takes an instance from that prefab's pool. DestroySelf looks up the
 * same map by the runtime type, so Create must already have run for that exact type. Every tween
 * is tagged with ANIMATION_ID, so OnFastDestroy can kill them all and reset position and scale
 * before the object is reused.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class CellsKillerMowItem: MonoBehaviour, IFastPoolItem {
	[SerializeField]
	private GameObject m_particlePrefab = null;
	private readonly object ANIMATION_ID = UniqueAnimationId.Get();
	private GameObject m_particle = null;

	private void Start() {
		CreateParticle();
	}

	private void CreateParticle() {
		// Start and OnFastInstantiate both call this, so the null check keeps an instance from
		// getting a second particle; after DestroySelf clears it, the next reuse builds a fresh
		// one.
		if (m_particle != null || m_particlePrefab == null) { return; }
		
		m_particle = Instantiate(m_particlePrefab);
		m_particle.transform.SetParent(transform, false);
		// Centres the particle on the item in X and Y but keeps the prefab's own depth.
		m_particle.transform.localPosition = new Vector3(0, 0, m_particle.transform.localPosition.z);
		m_particle.SetActive(false);
	}
	
	private static Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
	public static T Create<T>(Vector3 pos) {
		// The key is the type's full name, so CellsKillerTarget loads
		// "GameBoard/CellsKillerTarget" and shares one cached prefab and pool across calls.
		var key = typeof(T).ToString();
		if (!s_prefabs.ContainsKey(key)) {
			s_prefabs.Add(key, ResourcesManager.Instance.Load<GameObject>("GameBoard/" + key));
		}
		var go = FastPoolManager.GetPool(s_prefabs[key]).FastInstantiate();
		go.transform.position = pos;
		return go.GetComponent<T>();
	}

	public void DestroySelf() {
		var key = GetType().ToString();
		// GetType() gives the concrete subclass, which matches the key Create<T> stored only when
		// T was that same type.
		FastPoolManager.GetPool(s_prefabs[key]).FastDestroy(gameObject);
		if (m_particle == null) { return; }
		Destroy(m_particle);
		m_particle = null;
	}

	public void OnFastInstantiate() {
		CreateParticle();
	}
	public void OnFastDestroy() {
		DOTween.Kill(ANIMATION_ID);
		transform.position = Vector3.zero;
		transform.localScale = Vector3.one;
	}

	public void AnimateAttention() {
		// Pulses from zero: 0 to 1.3 to 1 to 1.3 to 1, four steps of 0.25 s, one second in all.
		transform.localScale = Vector3.zero;
		DOTween.
			Sequence().
			SetId(ANIMATION_ID).
			Append(transform.DOScale(1.3f, 0.25f)).
			Append(transform.DOScale(1f, 0.25f).SetEase(Ease.InOutCubic)).
			Append(transform.DOScale(1.3f, 0.25f)).
			Append(transform.DOScale(1f, 0.25f).SetEase(Ease.InOutCubic));
	}

	public void AnimateSpawn(float delay, Transform emiter, float moveTime, Action OnComplete = null) {
		// The final position is saved before the item jumps to the emitter, because the move tween
		// flies back to it.
		var pos = transform.position;
		var sprite = GetComponent<SpriteRenderer>();
		transform.localScale = Vector3.zero;
		transform.position = emiter.position;
		// The item is drawn above others while it flies and drops to order 1 only after the
		// landing punch ends.
		sprite.sortingOrder = 100;
		DOTween.
			Sequence().
			SetId(ANIMATION_ID).
			AppendInterval(delay).
			AppendCallback(() => {
				emiter.DOPunchScale(new Vector3(0.2f, 0.2f), 0.2f, 2, 1f);
			}).
			Append(transform.DOMove(pos, moveTime).SetEase(Ease.InSine).
			OnStart(GameSoundManager.PlayTargetSpawnEffect)).
			OnComplete(() => {
				if (OnComplete != null) { OnComplete(); }
				transform.DOPunchScale(new Vector3(0.4f, 0.4f), 0.3f, 2, 1f).
				OnComplete(() => {
					sprite.sortingOrder = 1;
				});
			});
		// A separate sequence grows the item to full size in 40% of moveTime; with moveTime 1 it
		// is full size at delay + 0.4 while the move runs until delay + 1.
		DOTween.
			Sequence().
			SetId(ANIMATION_ID).
			AppendInterval(delay).
			Append(transform.DOScale(1, moveTime * 0.4f));
	}


	/// <summary>
	/// Timeline from the call: the shrink runs from delay to delay + 0.5, the explosion and
	/// OnComplete fire at delay + 0.2, and the item returns to its pool at delay + 1.7, which gives
	/// the particle 1.5 s to play.
	/// </summary>
	public void AnimateHideAndDestroy(float delay = 0f, bool explode = false, Action OnComplete = null) {
		DOTween.
			Sequence().
			SetId(ANIMATION_ID).
			AppendInterval(delay).
			Append(transform.DOScale(0, 0.5f)).
			InsertCallback(delay + 0.2f, () => {
				if (explode && m_particle != null) { 
					m_particle.SetActive(true);
					GameSoundManager.PlayBombExplosionEffect();
				}

				if (OnComplete != null) { OnComplete(); }
			}).
			InsertCallback(delay + 1.7f, DestroySelf);
	}
}

public class CellsKillerTarget : CellsKillerMowItem {}
