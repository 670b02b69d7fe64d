namespace Automator
{
    /// <summary>
    /// One step of the bot's script. Execute starts it; the step reports its end through an event
    /// (BotActionCompletedEvent, a move, a dialog state or an awaited broadcast), never by returning.
    /// </summary>
    public interface IBotAction
    {
        void Execute();
    }
}
