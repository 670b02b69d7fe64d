/*
 * GameEvent holding a target position, animation settings and a string tag.
 */
using UnityEngine;
using DG.Tweening;

public class ScrollMapToPositionEvent : GameEvent
{
    public Vector3 Position;
    public bool Animated;
    public float AnimationTime;
    /// <summary>
    /// Nullable, so a sender can leave the easing unset.
    /// </summary>
    public Ease? Ease;
    public string Tag;
}
