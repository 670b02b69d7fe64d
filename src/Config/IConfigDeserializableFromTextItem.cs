namespace Config
{
    /// <summary>
    /// A config value that builds itself from the text of one item (see Value&lt;T&gt;).
    /// </summary>
    public interface IConfigDeserializableFromTextItem
    {
        void Deserialize(string text);
    }
}
