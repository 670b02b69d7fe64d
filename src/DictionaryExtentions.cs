using System;
using System.Collections.Generic;
using System.Linq;

public static class DictionaryExtentions
{
    /// <summary>
    /// Throws on a key already in target. Pairs added before that point stay.
    /// </summary>
    public static void AddRange<T1, T2>(this Dictionary<T1, T2> target, Dictionary<T1, T2> source)
    {
        foreach(var item in source)
        {
            target.Add(item.Key, item.Value);
        }
    }

    /// <summary>
    /// Записывает словарь в строку.
    /// </summary>
    /// <param name="keyValueDelimiter">Разделитель ключ-значение.</param>
    /// <param name="pairsDelimiter">Разделитель пар.</param>
    public static string SerializeToPlainString(this Dictionary<string, string> dict, string keyValueDelimiter = "@@", string pairsDelimiter = "@@@")
    {
        // A key or value that contains either delimiter does not come back intact.
        string src = string.Join(pairsDelimiter, dict.Select(m => m.Key + keyValueDelimiter + m.Value).ToArray());
        return src;
    }

    /// <summary>
    /// Переводит строку созданную предыдущей функцией в словарь.
    /// </summary>
    /// <param name="keyValueDelimiter">Разделитель ключ-значение должен быть таким же как и при сериализации.</param>
    /// <param name="pairsDelimiter">Разделитель пар должен быть таким же как и при сериализации.</param>
    public static Dictionary<string, string> DeserializePlainStringToDictionary(this string src, string keyValueDelimiter = "@@", string pairsDelimiter = "@@@")
    {
        try
        {
            // Pairs are split first because "@@@" contains "@@". Example: "a@@1@@@b@@2" gives
            // {a:1, b:2}. Any failure, such as a duplicate key or a pair with no value, returns an
            // empty dictionary.
            return src.Split(new string[] { pairsDelimiter }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Trim().Split(new string[] { keyValueDelimiter }, StringSplitOptions.RemoveEmptyEntries))
                .ToDictionary(p => p[0], p => p[1]);
        }
        catch(Exception)
        {
            return new Dictionary<string, string>();
        }
    }
}
