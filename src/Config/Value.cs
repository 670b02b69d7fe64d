namespace Config
{
    /// <summary>
    /// Base of the value handlers: a Container item whose type is not a plain one (number, bool,
    /// text, date, type) is built by the handler named in the item's "type" attribute, either the
    /// handler's own name (type="CellsPositionsValue") or the name of the type it makes
    /// (type="CellsPositions"). Such a handler gets the item as written, attributes included:
    /// &lt;cells type="CellsPositionsValue" mode="modifiers"&gt;...&lt;/cells&gt;. An item
    /// without a type attribute is plain text; asking for it with GetValue&lt;T&gt; of a T that
    /// has a handler passes that handler just the text.
    /// </summary>
    public abstract class Value<T> : IConfigDeserializableFromTextItem, IConfigValue
    {
        protected T m_value;

        public T GetValue()
        {
            return m_value;
        }

        public abstract void Deserialize(string text);

        /// <summary>
        /// The text written as the item's content when the Container is saved.
        /// </summary>
        protected virtual string GetValueForSerialization()
        {
            return m_value == null ? string.Empty : m_value.ToString();
        }

        object IConfigValue.ValueAsObject
        {
            get { return m_value; }
        }

        string IConfigValue.ValueAsText
        {
            get { return GetValueForSerialization(); }
        }
    }
}
