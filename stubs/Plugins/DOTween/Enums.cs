// Stands in for DOTween (DG.Tweening): the option enums and the callback delegate the game uses.
namespace DG.Tweening
{
    /// <summary>Called by a tween at a moment of its life (start, completion) or by a sequence at a point of its timeline.</summary>
    public delegate void TweenCallback();

    /// <summary>How a tween with several loops plays each loop.</summary>
    public enum LoopType
    {
        /// <summary>Every loop plays from the start.</summary>
        Restart,
        /// <summary>Loops alternate forward and backward.</summary>
        Yoyo
    }

    /// <summary>How DORotate/DOLocalRotate turn toward their end value.</summary>
    public enum RotateMode
    {
        /// <summary>Shortest way to the end rotation.</summary>
        Fast,
        /// <summary>The Euler angles run literally from the start to the end value (-360 is one full turn).</summary>
        FastBeyond360,
        /// <summary>The end value is added as a rotation around the world axes.</summary>
        WorldAxisAdd,
        /// <summary>The end value is added as a rotation around the object's own axes.</summary>
        LocalAxisAdd
    }

    /// <summary>Shape of a path through its waypoints.</summary>
    public enum PathType
    {
        Linear,
        CatmullRom
    }

    /// <summary>How a path tween would orient its target (orientation is not tweened here; kept for the signature).</summary>
    public enum PathMode
    {
        Ignore,
        Full3D,
        TopDown2D,
        Sidescroller2D
    }

    /// <summary>An axis (or none) for options that lock or pick one axis.</summary>
    public enum AxisConstraint
    {
        None = 0,
        X = 2,
        Y = 4,
        Z = 8
    }
}
