namespace Social
{
    /// <summary>
    /// Result of a "cloud-string/get" request: cancelled before sending, nothing stored, the stored copy
    /// is this install's, another copy is available, or the request failed.
    /// </summary>
    public enum SyncControllerDownloadRequestStatus
    {
        Cancelled,
        Empty,
        Same,
        Available,
        Fail,
    }
}
