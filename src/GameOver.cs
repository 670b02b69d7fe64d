/// <summary>
/// Two enums for reason and result, Unknown at zero in both.
/// </summary>
public enum GameOverReason
{
    Unknown,
    MissionFailed,
    OutOfMoves,
    OutOfFreeCells
}

public enum GameOverResult
{
    Unknown,
    Success,
    Fail
}
