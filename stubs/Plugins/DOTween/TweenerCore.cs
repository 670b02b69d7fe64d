// Stands in for DOTween (DG.Tweening.Core): TweenerCore, the tweener of one value through a getter
// and a setter, and the getter/setter delegates.
using DG.Tweening.Plugins;

namespace DG.Tweening.Core
{
    /// <summary>Reads the tweened value.</summary>
    public delegate T DOGetter<out T>();

    /// <summary>Writes the tweened value.</summary>
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Tweens a value of type T1 (read and written through getter/setter) toward an end value of type
    /// T2 (the same type, or e.g. Euler angles for a rotation, or a path), with options TPlugOptions.
    /// The plug-in does the type-specific work: reading the start value and applying a progress.
    /// </summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal readonly DOGetter<T1> m_getter;
        internal readonly DOSetter<T1> m_setter;
        internal T2 m_startValue;
        internal T2 m_endValue;
        internal TPlugOptions m_options;
        private readonly TweenPlugin<T1, T2, TPlugOptions> m_plugin;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration,
            TweenPlugin<T1, T2, TPlugOptions> plugin)
        {
            m_getter = getter;
            m_setter = setter;
            m_endValue = endValue;
            m_duration = duration > 0f ? duration : 0f;
            m_plugin = plugin;
        }

        internal override void Startup()
        {
            m_plugin.Startup(this);
        }

        internal override void Render(float from, float to, bool includeFrom, bool fireCallbacks)
        {
            RenderAt(to);
        }

        internal override void RenderAt(float position)
        {
            float progress = EasedProgress(position);
            RunSafely(() => m_plugin.Apply(this, progress));
        }
    }
}
