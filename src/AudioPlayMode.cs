/// <summary>
/// Three play modes with explicit values zero through two.
/// </summary>
public enum AudioPlayMode
{
    ForcePlay = 0,
    SingleClip = 1,
    HalfLapping = 2
}
