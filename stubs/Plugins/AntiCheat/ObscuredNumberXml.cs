// Part of the Anti-Cheat Toolkit stand-in (CodeStage.AntiCheat.ObscuredTypes): how ObscuredInt and
// ObscuredFloat read their number from an XML element.
using System;
using System.Globalization;
using System.Xml;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    internal static class ObscuredNumberXml
    {
        /// <summary>The element's number (invariant culture, surrounding white space allowed); empty is 0.</summary>
        public static T Read<T>(XmlReader reader) where T : struct, IParsable<T>
        {
            string text = reader.ReadElementContentAsString();
            return string.IsNullOrEmpty(text) ? default(T) : T.Parse(text.Trim(), CultureInfo.InvariantCulture);
        }
    }
}
