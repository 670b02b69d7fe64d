/// <summary>
/// Two state enums; Unknown is zero in both, ahead of None.
/// </summary>
public enum HelicopterState
{
    Unknown,
    None,
    Active,
    ActiveAfterSleep,
    Sleep,
    Hand,
    Animation
}

public enum HelipadAnimationState
{
    Unknown,
    Show,
    Hide,
    Jump
}
