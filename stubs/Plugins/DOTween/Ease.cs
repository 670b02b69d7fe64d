// Stands in for DOTween (DG.Tweening): the Ease enum and the easing functions behind it.
using System;

namespace DG.Tweening
{
    /// <summary>Easing of a tween: how its progress (0..1) is spread over its duration.</summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint,
        InExpo,
        OutExpo,
        InOutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InElastic,
        OutElastic,
        InOutElastic,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        /// <summary>
        /// The enum ends here; DOTween's Flash, InFlash, OutFlash and InOutFlash eases and its
        /// internal custom-curve values have no member in this stub.
        /// </summary>
        InOutBounce
    }

    /// <summary>The easing equations: Evaluate maps linear progress t (0..1) to eased progress.</summary>
    internal static class EaseManager
    {
        /// <summary>
        /// The overshoot of the Back eases is fixed here; DOTween takes it per tween from
        /// SetEase(ease, overshoot), with 1.70158 only as its default.
        /// </summary>
        private const float BackOvershoot = 1.70158f;
        private const float HalfPi = (float)(Math.PI / 2);

        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * HalfPi);
                case Ease.OutSine: return (float)Math.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.InCubic: return Power(t, 3);
                case Ease.OutCubic: return 1f - Power(1f - t, 3);
                case Ease.InOutCubic: return InOutPower(t, 3);
                case Ease.InQuart: return Power(t, 4);
                case Ease.OutQuart: return 1f - Power(1f - t, 4);
                case Ease.InOutQuart: return InOutPower(t, 4);
                case Ease.InQuint: return Power(t, 5);
                case Ease.OutQuint: return 1f - Power(1f - t, 5);
                case Ease.InOutQuint: return InOutPower(t, 5);
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0f || t >= 1f)
                    {
                        return t <= 0f ? 0f : 1f;
                    }
                    return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1f - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? 0.5f * (1f - (float)Math.Sqrt(1f - 4f * t * t))
                        : 0.5f * ((float)Math.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
                case Ease.InElastic: return 1f - OutElastic(1f - t);
                case Ease.OutElastic: return OutElastic(t);
                case Ease.InOutElastic: return t < 0.5f ? 0.5f * (1f - OutElastic(1f - 2f * t)) : 0.5f * (1f + OutElastic(2f * t - 1f));
                case Ease.InBack: return InBack(t);
                case Ease.OutBack: return 1f - InBack(1f - t);
                // Each half uses the plain 1.70158 overshoot; DOTween's InOutBack scales the
                // overshoot by 1.525, so its dip and overshoot are larger.
                case Ease.InOutBack: return t < 0.5f ? 0.5f * InBack(2f * t) : 0.5f * (2f - InBack(2f - 2f * t));
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * t)) : 0.5f * (1f + OutBounce(2f * t - 1f));
                default: return 1f - (1f - t) * (1f - t); // Unset: DOTween's default, OutQuad
            }
        }

        private static float Power(float t, int power)
        {
            return (float)Math.Pow(t, power);
        }

        private static float InOutPower(float t, int power)
        {
            return t < 0.5f ? 0.5f * Power(2f * t, power) : 1f - 0.5f * Power(2f - 2f * t, power);
        }

        private static float InBack(float t)
        {
            return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
        }

        // Decaying sine that settles on 1 (period 0.3 of the duration).
        private static float OutElastic(float t)
        {
            if (t <= 0f || t >= 1f)
            {
                return t <= 0f ? 0f : 1f;
            }
            const float period = 0.3f;
            return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - period / 4f) * (2 * Math.PI) / period)) + 1f;
        }

        private static float OutBounce(float t)
        {
            const float n = 7.5625f;
            const float d = 2.75f;
            if (t < 1f / d)
            {
                return n * t * t;
            }
            if (t < 2f / d)
            {
                t -= 1.5f / d;
                return n * t * t + 0.75f;
            }
            if (t < 2.5f / d)
            {
                t -= 2.25f / d;
                return n * t * t + 0.9375f;
            }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
