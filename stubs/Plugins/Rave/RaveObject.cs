// Stands in for the Rave social SDK's RaveObject: the base of its data objects (RaveCoreDataObjects.cs),
// which the SDK's native bridge passes around as strings. A serialized object is its fields in order,
// each followed by the type's delimiter tag (e.g. "<RaveUser>"); a null field is written "<null>".
// Lists are their items, each followed by "<RaveList>"; dictionaries are key and value items, each
// followed by "<RaveDict>"; bools are "true"/"false". Every helper reads back exactly what it wrote.
using System;
using System.Collections.Generic;

public abstract class RaveObject
{
    private const string NULL_VALUE = "<null>";
    private const string LIST_DELIMITER = "<RaveList>";
    private const string DICT_DELIMITER = "<RaveDict>";
    private const string TRUE_VALUE = "true";
    private const string FALSE_VALUE = "false";

    protected RaveObject()
    {
    }

    /// <summary>The object as a bridge string, which Deserialize reads back.</summary>
    public abstract string Serialize();

    /// <summary>Sets the fields from a bridge string. Types that are only ever sent have none.</summary>
    public virtual void Deserialize(string s)
    {
        throw new NotSupportedException(GetType().Name + " is only written, never read");
    }

    /// <summary>Appends one field (null included) to serialized, followed by delimiter.</summary>
    public static string SafeAppend(string serialized, string value, string delimiter)
    {
        return (serialized ?? string.Empty) + (value ?? NULL_VALUE) + delimiter;
    }

    /// <summary>The fields SafeAppend wrote, in order (null where null was appended); none for null.</summary>
    public static string[] SafeSplit(string serialized, string[] delimiter)
    {
        if (string.IsNullOrEmpty(serialized))
        {
            return new string[0];
        }
        string[] parts = serialized.Split(delimiter, StringSplitOptions.None);
        // Every field ends with a delimiter, so the text after the last one is empty and is no field.
        int count = parts[parts.Length - 1].Length == 0 ? parts.Length - 1 : parts.Length;
        var fields = new string[count];
        for (int i = 0; i < count; i++)
        {
            fields[i] = parts[i] == NULL_VALUE ? null : parts[i];
        }
        return fields;
    }

    public static string BoolToString(bool value)
    {
        return value ? TRUE_VALUE : FALSE_VALUE;
    }

    /// <summary>True for "true" (any case) or "1".</summary>
    public static bool StringToBool(string value)
    {
        return value != null && (string.Equals(value, TRUE_VALUE, StringComparison.OrdinalIgnoreCase) || value == "1");
    }

    /// <summary>The list as one string (null for null), which DeserializeList reads back.</summary>
    public static string SerializeList(List<string> list)
    {
        if (list == null)
        {
            return null;
        }
        string result = string.Empty;
        foreach (string item in list)
        {
            result = SafeAppend(result, item, LIST_DELIMITER);
        }
        return result;
    }

    public static List<string> DeserializeList(string serialized)
    {
        return serialized == null ? null : new List<string>(SafeSplit(serialized, new[] { LIST_DELIMITER }));
    }

    /// <summary>The dictionary as one string (null for null), which DeserializeDict reads back.</summary>
    public static string SerializeDict(Dictionary<string, string> dict)
    {
        if (dict == null)
        {
            return null;
        }
        string result = string.Empty;
        foreach (KeyValuePair<string, string> pair in dict)
        {
            result = SafeAppend(result, pair.Key, DICT_DELIMITER);
            result = SafeAppend(result, pair.Value, DICT_DELIMITER);
        }
        return result;
    }

    public static Dictionary<string, string> DeserializeDict(string serialized)
    {
        if (serialized == null)
        {
            return null;
        }
        string[] items = SafeSplit(serialized, new[] { DICT_DELIMITER });
        var dict = new Dictionary<string, string>();
        for (int i = 0; i + 1 < items.Length; i += 2)
        {
            dict[items[i]] = items[i + 1];
        }
        return dict;
    }
}
