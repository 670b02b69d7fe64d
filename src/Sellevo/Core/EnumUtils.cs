using System;
using System.Collections.Generic;
using System.Linq;

namespace Sellevo.Core
{
    /// <summary>
    ///     Enum Utilities
    /// </summary>
    public static class EnumUtils
    {
        /// <summary>
        ///     Parses the enum.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>T.</returns>
        public static T ParseEnum<T>(this string value)
        {
            // The match ignores case, and an unknown name throws.
            return (T)Enum.Parse(typeof(T), value, true);
        }

        /// <summary>
        ///     Tries the parse.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="text">The text.</param>
        /// <param name="value">The value.</param>
        /// <returns>
        ///     <c>true</c> if the text names a defined value, <c>false</c> otherwise.
        /// </returns>
        public static bool TryParse<T>(string text, out T value)
        {
            // IsDefined is case-sensitive and also throws when text is null, so this check is
            // stricter than ParseEnum.
            if (!Enum.IsDefined(typeof(T), text))
            {
                value = default(T);
                return false;
            }
            value = ParseEnum<T>(text);
            return true;
        }

        /// <summary>
        ///     Gets the values.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>IEnumerable&lt;T&gt;.</returns>
        public static IEnumerable<T> GetValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }
    }
}
