/*
 * GameEvent naming a target Transform plus a DOTween duration and easing.
 */
using DG.Tweening;
using UnityEngine;

public class MapZoomToTransformEvent : GameEvent
{
    public Transform Transform;
    public float Time = 0.8f;
    public Ease Ease = Ease.InOutQuad;
}
