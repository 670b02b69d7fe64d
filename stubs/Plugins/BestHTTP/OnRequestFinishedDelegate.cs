// Stands in for BestHTTP's BestHTTP.OnRequestFinishedDelegate: the callback an HTTPRequest calls, on the
// main thread, once it has finished, failed, timed out or been aborted (response is null unless Finished).
namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
}
