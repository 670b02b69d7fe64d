using UnityEngine;

/// <summary>
/// Helpers for curves used as tween eases.
/// </summary>
public static class AnimationCurveUtils
{
    /// <summary>
    /// The curve's length in time: the time of its last key (0 for an empty curve).
    /// </summary>
    public static float GetDuration(AnimationCurve curve)
    {
        if (curve == null || curve.length == 0)
        {
            return 0f;
        }
        return curve[curve.length - 1].time;
    }
}
