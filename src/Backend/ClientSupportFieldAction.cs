namespace Backend
{
    /// <summary>
    /// How a client-support field changes progress: Add shifts the value, Set replaces it.
    /// </summary>
    public enum ClientSupportFieldAction
    {
        Add,
        Set
    }
}
