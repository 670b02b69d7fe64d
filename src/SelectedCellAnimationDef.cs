/*
 * Requested fade direction for a selected cell, plus a callback run afterward.
 */
using DG.Tweening;

public class SelectedCellAnimationDef
{
    public AnimationCellTypeEnum AnimationType;
    public TweenCallback Callback;
}
