/// <summary>
/// Three compile-time constant config names, inlined at each use site.
/// </summary>
public static class ConfigNames
{
    public const string MAIN_CONFIG = "MainConfig";
    public const string GAME_CONFIG = "GameData";
    public const string BUILDINGS_CONFIG = "Buildings";
}
