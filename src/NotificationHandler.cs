/// <summary>
/// Returns void, so a multicast instance can run several handlers in turn.
/// </summary>
public delegate void NotificationHandler(string arg);
