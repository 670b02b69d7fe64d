/// <summary>
/// Two kinds, Prefab being zero and thus the default.
/// </summary>
public enum ElementType
{
    Prefab,
    Image
}
