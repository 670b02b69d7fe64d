/// <summary>
/// Holds resource paths for the saw, crystal and fly piece sounds.
/// </summary>
public static class Sounds
{
    public static readonly string PIECE_SAW     = "Common/Sounds/Temp/thunder";
    public static readonly string PIECE_CRYSTAL = "Common/Sounds/Temp/rainbow_stone";
    public static readonly string PIECE_FLY     = "Common/Sounds/Temp/Moscow/acceleration";
}
