/*
 * Base of every JSON node. By default, reads by key or index give null, Count is 0 and there are
 * no children, while writes throw InvalidOperationException naming the runtime type. Subclasses
 * override only what applies to them. AsInt, AsFloat and AsBool parse Value with the invariant
 * culture and fall back to 0 or false when parsing fails. ToString builds text through the
 * abstract WriteTo, and WriteString is the string escaper that objects and string values share.
 * The implicit conversions let a node be used as a string and a string be used as a node.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Sellevo.Core.SimpleJSON
{
    /// <summary>
    /// A node of a parsed JSON document: an object (JSONClass), an array (JSONArray) or a plain
    /// value (JSONData). A missing key or index reads as null. A node converts to and from string
    /// implicitly: a value gives its text, an object or array its JSON text, and null stays null.
    /// </summary>
    public abstract class JSONNode
    {
        public virtual JSONNode this[string key]
        {
            get { return null; }
            // Writing a key on a node that has none throws; on a JSONData the message reads
            // "JSONData has no keys".
            set { throw new InvalidOperationException(GetType().Name + " has no keys"); }
        }

        public virtual JSONNode this[int index]
        {
            get { return null; }
            set { throw new InvalidOperationException(GetType().Name + " has no items"); }
        }

        public virtual string Value
        {
            // By default Value is the node's JSON text, so an object or array returns its
            // serialized form.
            get { return ToString(); }
            set { throw new InvalidOperationException(GetType().Name + " holds no plain value"); }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual IEnumerable<JSONNode> Children
        {
            get { yield break; }
        }

        public virtual void Add(string key, JSONNode item)
        {
            throw new InvalidOperationException(GetType().Name + " can't hold children");
        }

        /// <summary>
        /// Passes a null key, so each subclass's Add decides the key; JSONClass generates one.
        /// </summary>
        public void Add(JSONNode item)
        {
            Add(null, item);
        }

        public int AsInt
        {
            get
            {
                double result;
                // The text is parsed as a double and then truncated toward zero: "3.9" gives 3,
                // and "-2.5" gives -2. A null Value or non-numeric text gives 0.
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? (int)result : 0;
            }
        }

        public float AsFloat
        {
            get
            {
                float result;
                return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0f;
            }
        }

        public bool AsBool
        {
            get
            {
                bool result;
                // bool.TryParse accepts "true" or "false" in any letter case. Other text falls
                // back to the number: "1" gives true, while "0" or "abc" gives false.
                if (bool.TryParse(Value, out result))
                {
                    return result;
                }
                return AsInt != 0;
            }
        }

        public JSONArray AsArray
        {
            // The as-cast gives null when the node is of another kind, as does AsObject.
            get { return this as JSONArray; }
        }

        public JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        public static JSONNode Parse(string text)
        {
            return JSON.Parse(text);
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            // Nested nodes append into this one builder, so no intermediate strings are made for
            // children.
            WriteTo(sb);
            return sb.ToString();
        }

        internal abstract void WriteTo(StringBuilder sb);

        internal static void WriteString(StringBuilder sb, string text)
        {
            sb.Append('"');
            // Callers pass non-null text: a string-kind JSONData always holds a non-null value,
            // and object keys are never null because Add replaces a null key.
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            // Characters from the space upward, including non-ASCII ones, are
                            // copied unchanged.
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }

        public static implicit operator string(JSONNode node)
        {
            // A null node gives a null string. Otherwise the result is Value, which is the
            // unquoted text for a plain value and the JSON text for an object or array.
            return ReferenceEquals(node, null) ? null : node.Value;
        }

        public static implicit operator JSONNode(string text)
        {
            // Null stays null rather than becoming a JSON-null node; any other string becomes a
            // string-kind JSONData.
            return text == null ? null : new JSONData(text);
        }
    }
}
