/// <summary>
/// Both hooks take no arguments and return nothing, so any state reset happens inside them.
/// </summary>
public interface IFastPoolItem
{
    void OnFastInstantiate();
    void OnFastDestroy();
}
