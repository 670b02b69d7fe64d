/*
 * Event payload naming a transform for the map to scroll to, with animation settings.
 */
using DG.Tweening;
using UnityEngine;

public class ScrollMapToTransformEvent : GameEvent
{
	public Transform Transform;
	public bool Animated;
	public float AnimationTime;
	public Ease? Ease;
	public string Tag;

}
