// FastPool plug-in: the interface pooled objects implement to hear of being taken from / given back to
// their pool (PoolItemNotificationType.Interface). Vendored with the game; moved here from src/ because the
// FastPool stand-in calls it.
/// <summary>
/// Both hooks take no arguments and return nothing, so any state reset happens inside them.
/// </summary>
public interface IFastPoolItem
{
    void OnFastInstantiate();
    void OnFastDestroy();
}
