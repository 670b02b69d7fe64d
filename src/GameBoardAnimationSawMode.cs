/// <summary>
/// Three saw modes; Default is zero and thus the default.
/// </summary>
public enum GameBoardAnimationSawMode
{
    Default,
    Upgrade,
    Fog
}
