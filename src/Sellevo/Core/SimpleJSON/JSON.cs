/*
 * Parses JSON by recursive descent, with one position index passed by reference through every
 * reader. ReadValue looks at the first non-blank character and hands off to ReadObject, ReadArray,
 * ReadString or ReadLiteral; objects and arrays call ReadValue back for each member, so nesting
 * follows the text. Each reader starts on its first character and leaves the position just past
 * its last one, with Expect and SkipWhitespace moving it in between. Every syntax fault goes
 * through Error, so messages carry the zero-based character index.
 */
using System;
using System.Globalization;
using System.Text;

namespace Sellevo.Core.SimpleJSON
{
    /// <summary>
    /// Reads JSON text into JSONNode trees. Null or blank text gives null; text that is not JSON
    /// throws a FormatException naming the position.
    /// </summary>
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            // Text of only whitespace counts as blank here, so "  " gives null rather than an
            // error.
            if (string.IsNullOrEmpty(text) || text.Trim().Length == 0)
            {
                return null;
            }
            int position = 0;
            var result = ReadValue(text, ref position);
            SkipWhitespace(text, ref position);
            // Only whitespace may follow the value: "{} x" throws at position 3.
            if (position < text.Length)
            {
                throw Error(position, "unexpected text after the value");
            }
            return result;
        }

        private static JSONNode ReadValue(string text, ref int position)
        {
            SkipWhitespace(text, ref position);
            if (position >= text.Length)
            {
                throw Error(position, "a value was expected");
            }
            // Anything other than a brace, bracket or quote is tried as a literal, which also
            // catches stray characters such as a closing bracket.
            char c = text[position];
            if (c == '{')
            {
                return ReadObject(text, ref position);
            }
            if (c == '[')
            {
                return ReadArray(text, ref position);
            }
            if (c == '"')
            {
                return new JSONData(ReadString(text, ref position));
            }
            return ReadLiteral(text, ref position);
        }

        private static JSONClass ReadObject(string text, ref int position)
        {
            var result = new JSONClass();
            // Steps over the opening brace before checking for the empty object "{}".
            position++;
            SkipWhitespace(text, ref position);
            if (position < text.Length && text[position] == '}')
            {
                position++;
                return result;
            }
            while (true)
            {
                SkipWhitespace(text, ref position);
                // A trailing comma such as {"a":1,} ends here, since the loop comes back after the
                // comma and finds '}' instead of a quoted key.
                if (position >= text.Length || text[position] != '"')
                {
                    throw Error(position, "a quoted key was expected");
                }
                string key = ReadString(text, ref position);
                SkipWhitespace(text, ref position);
                Expect(text, ref position, ':');
                result.Add(key, ReadValue(text, ref position));
                SkipWhitespace(text, ref position);
                if (position < text.Length && text[position] == ',')
                {
                    position++;
                    continue;
                }
                // After a member only ',' or '}' may follow.
                Expect(text, ref position, '}');
                return result;
            }
        }

        private static JSONArray ReadArray(string text, ref int position)
        {
            var result = new JSONArray();
            position++;
            SkipWhitespace(text, ref position);
            if (position < text.Length && text[position] == ']')
            {
                position++;
                return result;
            }
            while (true)
            {
                // A trailing comma such as [1,] fails inside ReadValue: ']' goes to ReadLiteral,
                // which reads an empty literal and throws "a value was expected".
                result.Add(ReadValue(text, ref position));
                SkipWhitespace(text, ref position);
                if (position < text.Length && text[position] == ',')
                {
                    position++;
                    continue;
                }
                Expect(text, ref position, ']');
                return result;
            }
        }

        private static string ReadString(string text, ref int position)
        {
            var sb = new StringBuilder();
            // Skips the opening quote; characters other than a backslash are copied as they are,
            // raw control characters included.
            position++;
            while (position < text.Length)
            {
                char c = text[position++];
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                // A backslash as the last character leaves the loop and is reported as an
                // unterminated string.
                if (position >= text.Length)
                {
                    break;
                }
                char escape = text[position++];
                switch (escape)
                {
                    case '"': sb.Append('"'); break;
                    case '\\': sb.Append('\\'); break;
                    case '/': sb.Append('/'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        int code;
                        if (position + 4 > text.Length || !int.TryParse(text.Substring(position, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                        {
                            throw Error(position, "a four-digit \\u escape was expected");
                        }
                        sb.Append((char)code);
                        position += 4;
                        break;
                    default:
                        // position - 1 points at the escape letter itself, just after the
                        // backslash.
                        throw Error(position - 1, "unknown escape \\" + escape);
                }
            }
            // Reached when the text ends before a closing quote; the position is then the text
            // length.
            throw Error(position, "unterminated string");
        }

        private static JSONData ReadLiteral(string text, ref int position)
        {
            int start = position;
            // Gathers the longest run of letters, digits, '-', '+' and '.', so in "12.5," the
            // literal is "12.5" and the position stops on the comma.
            while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '-' || text[position] == '+' || text[position] == '.'))
            {
                position++;
            }
            string literal = text.Substring(start, position - start);
            double number;
            // Only the three keywords in lower case, or text that parses as a double in the
            // invariant culture, are accepted; "True" or an empty run throws at its start.
            if (literal == "true" || literal == "false" || literal == "null"
                || (literal.Length > 0 && double.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out number)))
            {
                return JSONData.Literal(literal);
            }
            throw Error(start, "a value was expected");
        }

        private static void Expect(string text, ref int position, char expected)
        {
            if (position >= text.Length || text[position] != expected)
            {
                throw Error(position, "'" + expected + "' was expected");
            }
            position++;
        }

        private static void SkipWhitespace(string text, ref int position)
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
            {
                position++;
            }
        }

        /// <summary>
        /// Returns rather than throws the exception, so callers write throw Error(...) and the
        /// compiler sees that the path ends.
        /// </summary>
        private static FormatException Error(int position, string what)
        {
            return new FormatException(string.Format("JSON: {0} at position {1}", what, position));
        }
    }
}
