using System;

/// <summary>
/// Extra state of one piece on the board (or in a region while it is off the board). Souls are
/// built by type name from the level file and need a public parameterless constructor.
/// </summary>
[Serializable]
public class PieceSoul
{
    public bool IsMovedByJohn { get; set; }

    public virtual void Init(Config.Container data)
    {
    }

    /// <summary>
    /// A copy, so a step working on a cloned soul dictionary leaves the board's souls untouched.
    /// </summary>
    public virtual PieceSoul Clone()
    {
        return (PieceSoul) MemberwiseClone();
    }
}
