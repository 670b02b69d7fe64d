/// <summary>
/// Two independent enums; each member's value is its declared position from zero.
/// </summary>
public enum ClientSupportState
{
    Unknown,
    NoData,
    Error,
    StartMessage,
    EndMessage,
    Completed,
    Cancelled
}

public enum ClientUpdateState
{
    Idle,
    RequestUpdates,
    DownloadingZips,
    ZipsExpanding,
    ReadyToApply,
    Applying
};
