/*
 * Moves one particle to a random highlightable region, one at a time. Start gathers the
 * RegionForPiece children, then StartFlashParticle loops: hide the particle, wait a random time
 * between MinTime and MaxTime, attach it to a region that is free for highlight, keep it there for
 * 3 s, and restart. Update hides it early once its region stops being free.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class HighlightRegionItems : MonoBehaviour
{
	private List<RegionForPiece> m_items;
	private RegionForPiece m_target;
	private readonly object m_uniqId = UniqueAnimationId.Get();

	[SerializeField]
	private GameObject m_particle;
	
	[SerializeField]
	private float MinTime;
	[SerializeField]
	private float MaxTime;
	// Use this for initialization
	void Start ()
	{
		m_items = gameObject.GetComponentsInChildren<RegionForPiece>().ToList();
		StartFlashParticle();
	}

	private void OnDestroy()
	{
		DOTween.Kill(m_uniqId);
	}
	
	void Update ()
	{
		if (m_target == null || !m_particle.activeSelf) return;

		if (!m_target.IsFreeForHighlight())
			m_particle.SetActive(false);

	}

	public void StartFlashParticle()
	{
		m_particle.SetActive(false);
		// Killing the tagged sequence first keeps only one loop running when this is called again
		// from outside.
		DOTween.Kill(m_uniqId);
		DOTween.Sequence().SetId(m_uniqId)
		.AppendInterval(RandomUtils.FloatRange(MinTime, MaxTime))
		.AppendCallback(()=> {
			var items = m_items.FindAll(it => it.IsFreeForHighlight());
			// With no free region the particle stays hidden this round, and the sequence still
			// waits 3 s and restarts.
			if (items.Count == 0)
				return;
			
			m_target = items[RandomUtils.IntRange(0, items.Count)];
			if (m_target == null)
                return;
			
			m_particle.SetActive(true);
			m_particle.transform.SetParent(m_target.transform, false);
		})
		.AppendInterval(3)
		.OnComplete(StartFlashParticle);


	}
}
