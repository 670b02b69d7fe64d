using UnityEngine;

/// <summary>
/// A friend's avatar stacked next to a level button; FriendAvatarButton cycles through the stack
/// by ID (1..count).
/// </summary>
public class LevelFriendAvatar : MonoBehaviour
{
    [SerializeField] private int m_id;

    public int ID
    {
        get { return m_id; }
        set { m_id = value; }
    }
}
