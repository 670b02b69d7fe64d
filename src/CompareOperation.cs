/// <summary>
/// Five comparison kinds; None, the zero default, names no comparison.
/// </summary>
public enum CompareOperation
{
    None,
    Equal,
    Less,
    LessOrEqual,
    Greater,
    GreaterOrEqual
}
