/// <summary>
/// Asks for a friend's avatar next to a level button.
/// </summary>
public class CreateFriendAvatarEvent : GameEvent
{
    public string level;
    public string pathToIconAvatar;
}
