/// <summary>
/// Which icon set a currency icon is taken from: the bonus icons or the game-board helper icons.
/// </summary>
public enum WantFromResourceTexture
{
    Bonus,
    Helper,
}
