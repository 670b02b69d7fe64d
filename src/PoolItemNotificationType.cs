using UnityEngine;

/// <summary>
/// None is 0, so an unset field sends no notification type.
/// </summary>
public enum PoolItemNotificationType
{
    None,
    Interface,
    SendMessage,
    BroadcastMessage
}
