namespace Config
{
    /// <summary>
    /// What Container needs from a value handler whatever its T: the value it holds and the text
    /// it is saved as.
    /// </summary>
    public interface IConfigValue
    {
        object ValueAsObject { get; }

        string ValueAsText { get; }
    }
}
