/*
 * Fades a hint panel's images, sprites and texts in and out. Initialize must run first: it caches
 * those graphics and deactivates the panel. ShowPanel and HidePanel first complete any tweens
 * tagged m_idAnimation, whose callbacks can deactivate the panel, then start new fades. m_isShowed
 * and m_isAnimation track the state across these calls, and UpdateBackgroundSize sizes the
 * background to fit a row of items.
 */
using DG.Tweening;
using Sellevo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HintsPanel : MonoBehaviour
{
	private float m_speedAnimation = 0.3f;

	private object m_idAnimation = UniqueAnimationId.Get();
	private List<Image> m_images;
	private List<SpriteRenderer> m_spriteRenderers;
	private List<Text> m_texts;

	private bool m_isAnimation = false;
	private bool m_isShowed = false;

	public List<SpriteRenderer> GetSpriteRenderers()
	{
		return m_spriteRenderers;
	}

	public bool IsShowed()
	{
		return m_isShowed;
	}

	/// <summary>
	/// Width is the sum of the item widths, plus OffsetBetweenObjects for each item and two more,
	/// plus an extra margin. For example, two items 50 and 70 wide give 120 + 4 × offset + 30. The
	/// margin is 100 only for a single item on a panel whose name lacks "A1".
	/// </summary>
	public void UpdateBackgroundSize(List<RectTransform> list)
	{
		float totalWidth = 0f;
		list.ForEach(e => totalWidth += e.rect.width);

		var optionalOffsetofWidth = 30f;
		if (gameObject.name.Contains("A1")) {
		} else if (list.Count == 1) {
			optionalOffsetofWidth = 100.0f; // 아이템간 offset으로 추가했던 Width를 증감 
		}

		totalWidth += (list.Count + 2) * HintsScript.OffsetBetweenObjects + optionalOffsetofWidth;

		var rectContainer = gameObject.GetComponent<RectTransform>().sizeDelta;
		rectContainer.x = totalWidth;
		gameObject.GetComponent<RectTransform>().sizeDelta = rectContainer;
		Sellevo.Core.Logger.Log("HintsPanel::UpdateBackgroundSize(), " + gameObject.name + ", totalWidth = " + totalWidth);
	}

	public void Initialize()
	{
		m_images = gameObject.GetComponentsInChildren<Image>().ToList();
		m_spriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>().ToList();
		m_texts = gameObject.GetComponentsInChildren<Text>().ToList();
		gameObject.SetActive(false);
	}

	public void ShowPanel(bool autoHide = true, float startdelay = 0.08f)
	{
		m_isAnimation = true;

		// Only a panel that was hidden starts fully transparent, so showing a visible panel fades
		// from its current alpha instead of blinking.
		if (!gameObject.activeSelf)
		{
			m_images.ForEach(e => e.color = new Color(e.color.r, e.color.g, e.color.b, 0));
			m_spriteRenderers.ForEach(e => e.color = new Color(e.color.r, e.color.g, e.color.b, 0));
			m_texts.ForEach(e => e.color = new Color(e.color.r, e.color.g, e.color.b, 0));
		}
		gameObject.SetActive(true);

		if (!autoHide)
		{
			// Completing the tagged tweens runs their completion callbacks, which can deactivate
			// the panel; the panel is therefore activated again just after.
			var res = DOTween.Kill(m_idAnimation, true);
			if (res > 0)
			{
				m_isShowed = false;
			}
			gameObject.SetActive(true);

			m_isAnimation = false;

			// This sequence has no id, so only the fades it starts can be killed by later calls;
			// the panel then stays visible until HidePanel runs.
			DOTween.Sequence().AppendInterval(startdelay).AppendCallback(() => {
				FadeAll(1, m_speedAnimation);
			}).AppendInterval(m_speedAnimation).OnComplete(() => {
				m_isShowed = true;

				if (m_isAnimation)
				{
					m_isAnimation = false;
				}
			});
		}
		else
		{
			// With the default start delay the fade-in runs 0.08 to 0.38 s, the fade-out starts at
			// 1.08 s, and the sequence ends at 1.38 s.
			var timeToHide = 1.0f;

			var res = DOTween.Kill(m_idAnimation, true);
			if (res > 0)
			{
				m_isShowed = false;
			}
			gameObject.SetActive(true);

			DOTween.Sequence()
			.AppendInterval(startdelay).AppendCallback(() => {
				FadeAll(1, m_speedAnimation);
			}).AppendInterval(timeToHide).AppendCallback(() => {
				FadeAll(0, m_speedAnimation);
			}).AppendInterval(m_speedAnimation).OnComplete(() => {
				m_isAnimation = false;
				m_isShowed = true;
			}).
			SetId(m_idAnimation).
			OnComplete(() => {
				m_isShowed = false;
				gameObject.SetActive(false);
				if (m_isAnimation)
				{
					m_isAnimation = false;
				}
			});
		}
	}

	// Fades every image, sprite and text of the panel to alpha over duration, under the panel's
	// animation id.
	private void FadeAll(float alpha, float duration)
	{
		m_images.ForEach(e => e.DOFade(alpha, duration).SetId(m_idAnimation));
		m_spriteRenderers.ForEach(e => e.DOFade(alpha, duration).SetId(m_idAnimation));
		m_texts.ForEach(e => e.DOFade(alpha, duration).SetId(m_idAnimation));
	}

	public void HidePanel(bool force = false, float delay = 0.01f)
	{
		m_isAnimation = true;

		// A forced hide fades in 0.15 s instead of 0.3 s, so with the default delay the panel is
		// off after 0.16 s.
		float speedAnimtion = force ? 0.15f : m_speedAnimation;
		float prationTime = delay;

		var res = DOTween.Kill(m_idAnimation, true);

		if (res > 0)
		{
			m_isShowed = false;
		}

		DOTween.Sequence().AppendInterval(prationTime).AppendCallback(() => {
			FadeAll(0, speedAnimtion);
		}).AppendInterval(speedAnimtion).OnComplete(() => {

		});

		// Only this deactivating sequence carries the id, so a later ShowPanel that completes it
		// switches the panel off and then turns it on again.
		DOTween.Sequence()
		.AppendInterval(prationTime).AppendInterval(speedAnimtion).AppendCallback(() => {
			m_isShowed = false;
			gameObject.SetActive(false);
		}).SetId(m_idAnimation).OnComplete(() => {
			m_isAnimation = false;
			gameObject.SetActive(false);
		});
	}
}
