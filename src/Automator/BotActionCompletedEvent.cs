/*
 * An event that carries a text Reason for a completed bot action.
 */
namespace Automator
{
    public class BotActionCompletedEvent : GameEvent
    {
        public string Reason;
    }
}
