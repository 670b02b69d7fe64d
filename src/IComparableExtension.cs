/*
 * True only when from < value < to, with both bounds excluded: 5.InRange(1, 5) is false.
 */
using System;
using System.Linq;

public static class IComparableExtension
{
	public static bool InRange<T>(this T value, T from, T to) where T : System.IComparable<T>
    {
    	return value.CompareTo(from) >= 1 && !(value.CompareTo(to) > -1);
    }
}
