/// <summary>
/// A named sound with flags and a volume that defaults to 1.0.
/// </summary>
public class SoundDef
{
    public string Name;
    public SoundFlag Flags;
    public float Volume = 1.0f;
}
