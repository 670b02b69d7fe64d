// FastPool plug-in: how a pool tells its objects they were taken or given back. Vendored with the game;
// moved here from src/ because the FastPool stand-in reads it.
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
