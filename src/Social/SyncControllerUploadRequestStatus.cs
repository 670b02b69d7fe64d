namespace Social
{
    /// <summary>
    /// Result of a "cloud-string/set" request: cancelled before sending, stored, refused because the
    /// cloud holds another install's copy, or the request failed.
    /// </summary>
    public enum SyncControllerUploadRequestStatus
    {
        Cancelled,
        Ok,
        Conflict,
        Fail,
    }
}
