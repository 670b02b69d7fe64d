/// <summary>
/// Four directions numbered one to four; None is zero.
/// </summary>
public enum Direction
{
    None,

    Up,
    Right,
    Down,
    Left
}
