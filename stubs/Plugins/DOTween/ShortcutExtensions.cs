// Stands in for DOTween's shortcut extensions (DG.Tweening: ShortcutExtensions, DOTweenModuleUI,
// DOTweenModuleSprite): DO* calls on engine components that tween their real properties.
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return MoveTween(target, false, endValue, AxisConstraint.None, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return MoveTween(target, false, new Vector3(endValue, 0f, 0f), AxisConstraint.X, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return MoveTween(target, false, new Vector3(0f, endValue, 0f), AxisConstraint.Y, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return MoveTween(target, true, endValue, AxisConstraint.None, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return MoveTween(target, true, new Vector3(endValue, 0f, 0f), AxisConstraint.X, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return MoveTween(target, true, new Vector3(0f, endValue, 0f), AxisConstraint.Y, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Create(() => target.localScale, x => target.localScale = x, endValue, duration, Vector3Plugin.Instance).SetTarget(target);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>Rotates to Euler angles (or by them, for the *AxisAdd modes).</summary>
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return RotateTween(target, false, endValue, duration, mode);
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return RotateTween(target, true, endValue, duration, mode);
        }

        /// <summary>Moves to endValue while hopping numJumps times, jumpPower high; a sequence, as in DOTween.</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return JumpSequence(target, false, endValue, jumpPower, numJumps, duration, snapping);
        }

        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return JumpSequence(target, true, endValue, jumpPower, numJumps, duration, snapping);
        }

        /// <summary>Punches the scale by punch and lets it swing back (vibrato swings; elasticity 0..1: how far it swings past).</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return DOTween.Create(() => target.localScale, x => target.localScale = x,
                Vector3.zero, duration, new PunchPlugin(punch, vibrato, elasticity)).SetTarget(target);
        }

        /// <summary>Moves along a path through the waypoints (in local space), starting from the current local position.</summary>
        public static TweenerCore<Vector3, Path, PathOptions> DOLocalPath(this Transform target, Vector3[] path, float duration,
            PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // pathMode and gizmoColor are ignored in this stub. DOTween, by contrast, keeps the
            // path mode in the tween's path options and uses the color to draw the path gizmo in
            // the editor.
            return DOTween.Create(() => target.localPosition, x => target.localPosition = x,
                new Path(pathType, path, resolution), duration, PathPlugin.Instance).SetTarget(target);
        }

        /// <summary>Shakes the camera's local position within strength (vibrato shakes a second), back to where it was.</summary>
        public static Tweener DOShakePosition(this Camera target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Transform transform = target.transform;
            // randomness and fadeOut are ignored in this stub. In DOTween, randomness sets how far
            // each shake's direction may stray at random, and fadeOut makes the shake die down
            // toward the end of the tween.
            TweenerCore<Vector3, Vector3, VectorOptions> tween = DOTween.Create(() => transform.localPosition, x => transform.localPosition = x,
                Vector3.zero, duration, new ShakePlugin(strength, vibrato)).SetTarget(target);
            tween.m_ease = Ease.Linear;
            return tween;
        }

        /// <summary>Kills the running tweens that have this component as target; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        private static TweenerCore<Vector3, Vector3, VectorOptions> MoveTween(Transform target, bool local, Vector3 endValue, AxisConstraint axis, float duration, bool snapping)
        {
            TweenerCore<Vector3, Vector3, VectorOptions> tween = PositionTween(target, local, endValue, duration, Vector3Plugin.Instance);
            tween.m_options.axisConstraint = axis;
            tween.m_options.snapping = snapping;
            return tween;
        }

        private static TweenerCore<Quaternion, Vector3, QuaternionOptions> RotateTween(Transform target, bool local, Vector3 endValue, float duration, RotateMode mode)
        {
            TweenerCore<Quaternion, Vector3, QuaternionOptions> tween = local
                ? DOTween.Create(() => target.localRotation, x => target.localRotation = x, endValue, duration, QuaternionPlugin.Instance)
                : DOTween.Create(() => target.rotation, x => target.rotation = x, endValue, duration, QuaternionPlugin.Instance);
            tween.SetTarget(target);
            tween.m_options.rotateMode = mode;
            return tween;
        }

        // The hop itself is a linear tween inside a sequence that carries DOTween's default ease.
        private static Sequence JumpSequence(Transform target, bool local, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping)
        {
            TweenerCore<Vector3, Vector3, VectorOptions> jump = PositionTween(target, local, endValue, duration, new JumpPlugin(jumpPower, numJumps));
            jump.m_ease = Ease.Linear;
            jump.m_options.snapping = snapping;

            Sequence sequence = DOTween.Sequence().Append(jump).SetTarget(target);
            sequence.m_ease = Ease.OutQuad;
            return sequence;
        }

        // A tween of the target's local or world position through the plug-in.
        private static TweenerCore<Vector3, Vector3, VectorOptions> PositionTween(Transform target, bool local, Vector3 endValue, float duration,
            TweenPlugin<Vector3, Vector3, VectorOptions> plugin)
        {
            TweenerCore<Vector3, Vector3, VectorOptions> tween = local
                ? DOTween.Create(() => target.localPosition, x => target.localPosition = x, endValue, duration, plugin)
                : DOTween.Create(() => target.position, x => target.position = x, endValue, duration, plugin);
            return tween.SetTarget(target);
        }
    }

    /// <summary>Shortcuts on UI graphics (Image, Text and the other Graphic components) and canvas groups.</summary>
    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.To(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);
        }
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);
        }
    }
}
