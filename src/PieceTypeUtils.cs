using System;
using System.Collections.Generic;

/// <summary>
/// Short names of piece types used in level files (grids, drop sequences, weights). Tokens that
/// are not an abbreviation are taken as the piece name itself (A1, B2, Obstacle, ...).
/// </summary>
public static class PieceTypeUtils
{
    private static readonly Dictionary<string, string> s_nameByAbbreviation =
        new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"--", "Free"},
            {"FR", "Free"},
            {"WL", "Wall"},
            {"XX", "Wall"},
            {"NO", "None"},
            {"MR", "Marker"},
            {"CR", "Crystal"},
            {"LT", "Saw"},
            {"HL", "Helicopter"},
            {"OB", "Obstacle"},
        };

    private static readonly Dictionary<string, string> s_abbreviationByName =
        new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"Free", "--"},
            {"Wall", "XX"},
            {"None", "NO"},
            {"Marker", "MR"},
            {"Crystal", "CR"},
            {"Saw", "LT"},
            {"Helicopter", "HL"},
            {"Obstacle", "OB"},
            {"Standard", "--"},
            {"FogOfWar", "FG"},
        };

    public static string RestorePieceNameFromAbbreviation(this string abbreviation)
    {
        string name;
        var key = abbreviation.Trim();
        return s_nameByAbbreviation.TryGetValue(key, out name) ? name : key;
    }

    public static string RestoreAbbreviationFromPieceName(string pieceName)
    {
        string abbreviation;
        return s_abbreviationByName.TryGetValue(pieceName, out abbreviation) ? abbreviation : pieceName;
    }
}
