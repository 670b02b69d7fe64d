/*
 * Fades the sprites of a grounded piece's green patch between fully visible and hidden, optionally
 * notifying the caller when done, and returns the patch to the pool of the "GameBoard/CellGreen"
 * prefab.
 */
using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The green patch under a grounded piece ("GameBoard/CellGreen"), faded in and out.
/// </summary>
public class CellGreen : MonoBehaviour
{
    private const float FADE_TIME = 0.3f;
    private static GameObject s_prefab;

    private readonly object ANIMATION_ID = UniqueAnimationId.Get();
    /// <summary>
    /// Set at the start of ToggleVisibility, so it reports the requested state even while a fade is
    /// still running.
    /// </summary>
    private bool m_isVisible = true;

    public bool IsVisible
    {
        get { return m_isVisible; }
    }

    public void ToggleVisibility(bool visible, bool animated)
    {
        ToggleVisibility(visible, animated, null);
    }

    public void ToggleVisibility(bool visible, bool animated, Action onComplete)
    {
        m_isVisible = visible;
        // Killing without completing drops the previous fade and its onComplete, so only the
        // latest request's callback runs.
        DOTween.Kill(ANIMATION_ID, false);
        var target = visible ? 1f : 0f;
        // Inactive children are included so hidden parts also get the new alpha.
        var renderers = GetComponentsInChildren<SpriteRenderer>(true);
        if (!animated)
        {
            foreach (var renderer in renderers)
            {
                var color = renderer.color;
                color.a = target;
                renderer.color = color;
            }

            if (onComplete != null)
            {
                onComplete();
            }

            return;
        }

        var sequence = DOTween.Sequence().SetId(ANIMATION_ID);
        foreach (var renderer in renderers)
        {
            var item = renderer;
            // Join runs every renderer's fade in parallel, so the whole fade takes FADE_TIME (0.3
            // s).
            sequence.Join(DOTween.ToAlpha(() => item.color, x => item.color = x, target, FADE_TIME));
        }

        // With no renderers the sequence would be empty, so a FADE_TIME interval keeps onComplete
        // as late as a real fade.
        sequence.AppendInterval(renderers.Length == 0 ? FADE_TIME : 0f).OnComplete(() =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    public void FastDestroy()
    {
        // The fade is stopped before pooling so it cannot touch the object after reuse.
        DOTween.Kill(ANIMATION_ID, false);
        if (s_prefab == null)
        {
            // Loaded once and kept in a static field shared by all patches; if loading fails, the
            // patch is destroyed instead.
            s_prefab = ResourcesManager.Instance.Load<GameObject>("GameBoard/CellGreen");
        }

        if (s_prefab != null)
        {
            FastPoolManager.GetPool(s_prefab, true).FastDestroy(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
