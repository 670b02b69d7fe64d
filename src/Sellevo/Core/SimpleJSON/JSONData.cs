/*
 * Keeps one plain JSON value as text, together with a kind that decides how WriteTo writes it: a
 * string is quoted and escaped, a number or boolean is written bare, and null is written as null.
 * The public constructors format numbers with the invariant culture, so the text is valid JSON in
 * any locale. Literal tags the bare tokens it is given, and the Value setter always turns the node
 * back into a string or a null.
 */
using System.Globalization;
using System.Text;

namespace Sellevo.Core.SimpleJSON
{
    /// <summary>
    /// A plain JSON value: a string, a number (kept as its text), true/false or null. Value is the
    /// text without quotes; a JSON null has a null Value.
    /// </summary>
    public class JSONData : JSONNode
    {
        /// <summary>
        /// Chooses the output form in WriteTo. The same text written under String and under Number
        /// gives different JSON.
        /// </summary>
        private enum Kind
        {
            String,
            Number,
            Boolean,
            Null,
        }

        private string m_value;
        private Kind m_kind;

        public JSONData(string value)
        {
            m_value = value;
            // A null string becomes JSON null, not an empty string.
            m_kind = value == null ? Kind.Null : Kind.String;
        }

        public JSONData(int value)
        {
            m_value = value.ToString(CultureInfo.InvariantCulture);
            m_kind = Kind.Number;
        }

        public JSONData(double value)
        {
            // The "R" format gives text that parses back to the same double, and the invariant
            // culture always uses '.' as the decimal separator: 0.5 is written as "0.5", never
            // "0,5".
            m_value = value.ToString("R", CultureInfo.InvariantCulture);
            m_kind = Kind.Number;
        }

        public JSONData(bool value)
        {
            m_value = value ? "true" : "false";
            m_kind = Kind.Boolean;
        }

        private JSONData(string value, Kind kind)
        {
            m_value = value;
            m_kind = kind;
        }

        /// <summary>
        /// Any token other than null, true or false is tagged Number, and its text is kept as given
        /// without being checked.
        /// </summary>
        internal static JSONData Literal(string text)
        {
            switch (text)
            {
                case "null": return new JSONData(null, Kind.Null);
                case "true":
                case "false": return new JSONData(text, Kind.Boolean);
                default: return new JSONData(text, Kind.Number);
            }
        }

        public override string Value
        {
            get { return m_value; }
            // Any non-null assignment makes the node a string: assigning "true" is later written
            // as "\"true\"", not as a boolean.
            set
            {
                m_value = value;
                m_kind = value == null ? Kind.Null : Kind.String;
            }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            switch (m_kind)
            {
                case Kind.String:
                    WriteString(sb, m_value);
                    break;
                case Kind.Null:
                    sb.Append("null");
                    break;
                // Number and Boolean text is written without quotes.
                default:
                    sb.Append(m_value);
                    break;
            }
        }
    }
}
