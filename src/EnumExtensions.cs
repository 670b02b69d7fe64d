using System;
using System.Linq;
using System.Text;

/// <summary>
/// Enumeration extension methods for working with bitwise enumerated types in Unity.
/// </summary>
public static class EnumExtensions
{
    /// <summary>
    /// Checks if an enum value has a flag set.
    /// </summary>
    /// <typeparam name="T">Type of enum.</typeparam>
    /// <param name="type">The value of the enum to check.</param>
    /// <param name="value">The value of the flag to check.</param>
    /// <returns>True if the flag is set on the value.</returns>
    public static bool Has<T>(this System.Enum type, T value)
    {
        try
        {
            // Unboxing to int only works for int-backed enums; any other underlying type falls
            // into the catch. Example: 5 & 4 == 4, so flag 4 is set in 5. A zero flag always
            // counts as set.
            return (((int)(object)type & (int)(object)value) == (int)(object)value);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Compares the int values, and gives false for enums that are not int-backed.
    /// </summary>
    public static bool Is<T>(this System.Enum type, T value)
    {
        try
        {
            return (int)(object)type == (int)(object)value;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Appends a value to an enum object in the form of a flag.
    /// </summary>
    /// <typeparam name="T">Type of enum.</typeparam>
    /// <param name="type">The value of the enum to add the flag to.</param>
    /// <param name="value">The flag to add.</param>
    /// <returns>The enum value with the flag set.</returns>
    public static T Add<T>(this System.Enum type, T value)
    {
        try
        {
            // On failure the flag alone is returned, not the original value.
            return (T)(object)((int)(object)type | (int)(object)value);
        }
        catch(System.Exception)
        {
            Sellevo.Core.Logger.Log(
                string.Format("Could not append value from enumerated type '{0}'.", typeof(T).Name)
                );
            return value;
        }
    }

    /// <summary>
    /// Removes a value to an enum object in the form of a flag.
    /// </summary>
    /// <typeparam name="T">Type of enum.</typeparam>
    /// <param name="type">The value of the enum to remove the flag from.</param>
    /// <param name="value">The flag to remove.</param>
    /// <returns>The enum value with the flag unset.</returns>
    public static T Remove<T>(this System.Enum type, T value)
    {
        try
        {
            // ~value clears only the flag's bits, so 7 & ~2 == 5. On failure the flag itself is
            // returned.
            return (T)(object)((int)(object)type & ~(int)(object)value);
        }
        catch(System.Exception)
        {
            Sellevo.Core.Logger.Log(
                string.Format("Could not remove value from enumerated type '{0}'.", typeof(T).Name)
                );
            return value;
        }
    }

    public static string PrettyPrint(this System.Enum val)
    {
        var sb = new StringBuilder();
        var values = Enum.GetValues(val.GetType());
        // Lists each member whose bits are all set, each followed by a space. A zero-valued member
        // is always listed.
        foreach(Enum value in values)
        {
            if(Has(val, value))
            {
                sb.Append(value + " ");
            }
        }
        return sb.ToString();
    }
}
