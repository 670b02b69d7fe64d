/*
 * Keeps a chest piece's display state: its level clamped to the key range, an opened flag, and
 * punch and fade animations.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The chest piece's look: its key count out of MaxLevel, opening and vanishing.
/// </summary>
public class ChestPiece : MonoBehaviour
{
    private int m_currentLevel;
    private int m_maxLevel;
    private bool m_isOpened;

    public int CurrentLevel
    {
        get { return m_currentLevel; }
        set { m_currentLevel = value; }
    }

    public int MaxLevel
    {
        get { return m_maxLevel; }
        set { m_maxLevel = value; }
    }

    public bool IsOpened
    {
        get { return m_isOpened; }
    }

    public void Refresh()
    {
        // Clamps to 0..MaxLevel: with MaxLevel 3, a level of 5 becomes 3; a negative MaxLevel is
        // treated as 0.
        m_currentLevel = Mathf.Clamp(m_currentLevel, 0, Mathf.Max(m_maxLevel, 0));
    }

    public void AnimateOpen()
    {
        // The flag is set at once, before the 0.4 s punch finishes.
        m_isOpened = true;
        transform.DOPunchScale(Vector3.one * 0.2f, 0.4f, 5, 1f);
    }

    public void AnimateDisappear()
    {
        var piece = GetComponent<Piece>();
        if (piece != null)
        {
            // Only the piece's alpha is faded, to 0 over 0.4 s; the object stays in place, and
            // nothing happens without a Piece component.
            DOTween.ToAlpha(() => piece.Color, x => piece.Color = x, 0f, 0.4f);
        }
    }
}
