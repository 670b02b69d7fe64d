/*
 * Carries one backend call's outcome: status flags, the HTTP request and response, and the body,
 * error and result as text and JSON.
 */
using Backend;
using BestHTTP;
using Sellevo.Core.SimpleJSON;

public class BackendResponse
{
    public bool IsOk;
    public bool IsConnectionError;
    /// <summary>
    /// Until filled in, a response reads as failed, with Code -1.
    /// </summary>
    public bool IsError=true;

    public HTTPRequest Request;

    public HTTPResponse Response;

    public JSONNode ResponseAsJson;

    public JSONNode ErrorAsJson;
    public JSONNode ResultAsJson;

    public int Code = -1;

    public string ResponseAsText = string.Empty;
    public string ErrorAsText = string.Empty;
    public string ResultAsText = string.Empty;
}
