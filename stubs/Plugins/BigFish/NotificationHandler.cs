// Big Fish SDK: the handler type of NotificationCenter's observers (one string argument). Vendored with
// the game; moved here from src/ because the NotificationCenter stand-in takes it.
/// <summary>
/// Returns void, so a multicast instance can run several handlers in turn.
/// </summary>
public delegate void NotificationHandler(string arg);
