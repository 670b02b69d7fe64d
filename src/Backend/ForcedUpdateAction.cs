namespace Backend
{
    /// <summary>
    /// What the backend asks the client to do about a newer version: Soft offers the update,
    /// Forced requires it; Skip and Nothing show nothing.
    /// </summary>
    public enum ForcedUpdateAction
    {
        Skip,
        Nothing,
        Soft,
        Forced
    }
}
