// Stands in for BestHTTP's BestHTTP.HTTPRequestStates: where an HTTPRequest is in its life. Finished means
// a response arrived (any status code); Error, Aborted and TimedOut mean none did.
namespace BestHTTP
{
    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }
}
