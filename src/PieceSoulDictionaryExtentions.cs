using System.Collections.Generic;

/// <summary>
/// Helpers on the soul dictionary, keyed by a boxed CellPoint on the board or by a PieceDragSource
/// while the piece sits in a region.
/// </summary>
public static class PieceSoulDictionaryExtentions
{
    public static Dictionary<object, PieceSoul> Clone(this Dictionary<object, PieceSoul> souls)
    {
        var result = new Dictionary<object, PieceSoul>();
        foreach (var pair in souls)
        {
            result.Add(pair.Key, pair.Value == null ? null : pair.Value.Clone());
        }

        return result;
    }

    /// <summary>
    /// Moves the soul under oldKey to newKey (replacing any soul there); a missing old key does
    /// nothing.
    /// </summary>
    public static void RenameKey(this Dictionary<object, PieceSoul> souls, object oldKey, object newKey)
    {
        PieceSoul soul;
        if (!souls.TryGetValue(oldKey, out soul))
        {
            return;
        }

        souls.Remove(oldKey);
        souls[newKey] = soul;
    }
}
