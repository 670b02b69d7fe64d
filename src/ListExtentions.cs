/*
 * List helpers: Shuffle returns a new list in random order and leaves the source as is; Swap
 * exchanges two elements in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class ListExtentions
{
    public static List<T> Shuffle<T>(this List<T> source)
    {
        System.Random rnd = new System.Random();
        return source.OrderBy(item => rnd.Next()).ToList();
    }

    public static void Swap<T>(this List<T> list, int index1, int index2)
    {
        T tmp = list[index1];
        list[index1] = list[index2];
        list[index2] = tmp;
    }
}
