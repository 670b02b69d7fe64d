/// <summary>
/// Options of a SoundDef. The legacy SoundManager that took SoundDefs plays nothing, so no option
/// is read; None is the only value.
/// </summary>
[System.Flags]
public enum SoundFlag
{
    None = 0
}
