/*
 * Holds version constants. CheatSheetController builds its label from GAME and SERVER, while
 * GetUserFriendlyGameVersion returns a fixed shorter string rather than GAME.
 */
using Sellevo.Core;

public static class Versions
{
    public const int USER_PROGRESS  = 4;
    public const int BUNDLE = 41;

    public const string GAME        = "1.0.000";
    public const string PROTOCOL    = "v2";
    public const string SERVER      = "Prod";   // DEV/PROD

    public static string GetUserFriendlyGameVersion()
    {
        return "1.0.0";
    }
}
