/// <summary>
/// Game event carrying the game-over outcome in its Result field.
/// </summary>
public class GameOverEvent : GameEvent
{
    public GameOverEvent()
    {
    }

    public GameOverResult Result;
}
