/*
 * Stores the members of a JSON object in two structures kept in step: a key list that fixes the
 * order of the members and a dictionary that finds a value by key. Add appends a key only when it
 * is new, and Remove takes it out of both, so the list and the dictionary always hold the same
 * keys. Both indexers and Children read values through the key list. WriteTo walks that list to
 * write the members in insertion order, and a member whose value is null is written as JSON null.
 */
using System.Collections.Generic;
using System.Text;

namespace Sellevo.Core.SimpleJSON
{
    /// <summary>
    /// A JSON object. Keys keep the order they were added in; setting an existing key replaces its
    /// value in place.
    /// </summary>
    public class JSONClass : JSONNode
    {
        /// <summary>
        /// Each key appears here once, in the order it was first added. m_items holds the values
        /// under the same keys.
        /// </summary>
        private readonly List<string> m_keys = new List<string>();
        private readonly Dictionary<string, JSONNode> m_items = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode result;
                // A null key reads as null rather than being passed to the dictionary, which would
                // throw.
                return key != null && m_items.TryGetValue(key, out result) ? result : null;
            }
            // Assignment goes through Add, so setting an existing key replaces its value and keeps
            // its position.
            set { Add(key, value); }
        }

        public override JSONNode this[int index]
        {
            // An index outside 0..Count-1 reads as null, the same answer the base class gives.
            get { return index >= 0 && index < m_keys.Count ? m_items[m_keys[index]] : null; }
        }

        public override int Count
        {
            get { return m_keys.Count; }
        }

        public IEnumerable<string> Keys
        {
            get { return m_keys; }
        }

        public override IEnumerable<JSONNode> Children
        {
            get
            {
                foreach (var key in m_keys)
                {
                    yield return m_items[key];
                }
            }
        }

        /// <summary>
        /// A null key gets a generated unique one, as an array item added to an object would.
        /// </summary>
        public override void Add(string key, JSONNode item)
        {
            if (key == null)
            {
                // The generated key is "_" followed by the current member count; an object holding
                // 2 members gets the key "_2".
                key = "_" + m_keys.Count;
            }
            // Only a new key is appended, so re-adding a key changes its value without moving it.
            if (!m_items.ContainsKey(key))
            {
                m_keys.Add(key);
            }
            m_items[key] = item;
        }

        public JSONNode Remove(string key)
        {
            JSONNode result;
            // Returns the removed node, or null when the key was absent.
            if (m_items.TryGetValue(key, out result))
            {
                m_items.Remove(key);
                m_keys.Remove(key);
            }
            return result;
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < m_keys.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                WriteString(sb, m_keys[i]);
                sb.Append(':');
                var item = m_items[m_keys[i]];
                // Add accepts a null node, and such a member is written as the literal null.
                if (ReferenceEquals(item, null))
                {
                    sb.Append("null");
                }
                else
                {
                    item.WriteTo(sb);
                }
            }
            sb.Append('}');
        }
    }
}
