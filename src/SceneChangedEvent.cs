/// <summary>
/// Event carrying a Scenes value; InputController reapplies input state when it arrives.
/// </summary>
public class SceneChangedEvent : GameEvent
{
    public Scenes Scene;
}
