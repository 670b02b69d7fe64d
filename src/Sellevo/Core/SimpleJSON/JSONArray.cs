/*
 * Holds its child nodes in one list, in insertion order. Count and Children read that list
 * directly. WriteTo serialises the items in order as compact JSON text.
 */
using System.Collections.Generic;
using System.Text;

namespace Sellevo.Core.SimpleJSON
{
    /// <summary>
    /// A JSON array. Reading past the end gives null; setting past the end appends.
    /// </summary>
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> m_items = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < m_items.Count ? m_items[index] : null; }
            // Any index outside 0..Count-1, negative included, appends at the end instead of
            // placing at that index; on a two-item array, setting [5] or [-1] puts the value at
            // index 2.
            set
            {
                if (index >= 0 && index < m_items.Count)
                {
                    m_items[index] = value;
                }
                else
                {
                    m_items.Add(value);
                }
            }
        }

        public override int Count
        {
            get { return m_items.Count; }
        }

        public override IEnumerable<JSONNode> Children
        {
            get { return m_items; }
        }

        /// <summary>
        /// Arrays have no keys, so the key is ignored and the item appended.
        /// </summary>
        public override void Add(string key, JSONNode item)
        {
            m_items.Add(item);
        }

        internal override void WriteTo(StringBuilder sb)
        {
            // No whitespace is written, so three items with a null in the middle come out as
            // [x,null,y].
            sb.Append('[');
            for (int i = 0; i < m_items.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                // ReferenceEquals tests for a real null whatever == JSONNode may define; a null
                // item cannot write itself, so the literal null is written for it.
                if (ReferenceEquals(m_items[i], null))
                {
                    sb.Append("null");
                }
                else
                {
                    m_items[i].WriteTo(sb);
                }
            }
            sb.Append(']');
        }
    }
}
