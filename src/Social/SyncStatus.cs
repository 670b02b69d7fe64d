namespace Social
{
    /// <summary>
    /// State of the cloud progress sync, raised through SyncStatusChangedEvent. Unknown is the state
    /// before any check and after a logout.
    /// </summary>
    public enum SyncStatus
    {
        Unknown = 0,
        NoData,
        Loading,
        DataAvailable,
        Error,
    }
}
