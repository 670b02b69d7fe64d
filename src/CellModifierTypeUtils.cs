using System;
using System.Collections.Generic;

/// <summary>
/// Short names of cell modifiers in a level's "field/modifiers" grid: "--" standard, "FG" fog.
/// </summary>
public static class CellModifierTypeUtils
{
    private static readonly Dictionary<string, string> s_nameByAbbreviation =
        new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"--", "Standard"},
            {"ST", "Standard"},
            {"FG", "FogOfWar"},
            {"FW", "FogOfWar"},
        };

    public static string RestoreCellModifierNameFromAbbreviation(string abbreviation)
    {
        string name;
        var key = abbreviation.Trim();
        return s_nameByAbbreviation.TryGetValue(key, out name) ? name : key;
    }
}
