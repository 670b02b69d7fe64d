/*
 * Sends HTTP requests to the game's backend and turns each reply into a BackendResponse.
 * PostToBackend is RequestToBackend fixed to POST with no body. RequestToBackend builds the URL
 * from one snapshot of Settings, sets headers and either a text body or form fields, and sends
 * without waiting. When the request ends, CreateResponse sorts the outcome into a connection
 * error, an unparsable reply or a parsed reply before the callback, if any, receives it. Settings
 * are looked up anew on each call, so changes in MainConfig apply from the next request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BestHTTP;
using Sellevo.Core.SimpleJSON;

namespace Sellevo.Core
{
    /// <summary>
    /// Calls the game's backend: "&lt;Protocol&gt;://&lt;Host&gt;/&lt;method&gt;", with the settings read from
    /// MainConfig "Backend/*" at each call. The request carries the saved profile's backend token and the
    /// client's platform and version as headers. The reply is JSON {"result":{...}} or {"error":{...}};
    /// the callback gets it as a BackendResponse on the main thread.
    /// </summary>
    public class NetworkUtils
    {
        public delegate void PostToBackendCallback(BackendResponse response);

        public const string HEADER_BACKEND_TOKEN = "X-Backend-Token";
        public const string HEADER_CLIENT_PLATFORM = "X-Client-Platform";
        public const string HEADER_GAME_VERSION = "X-Game-Version";

        private static NetworkUtils s_instance;

        public static NetworkUtils Instance
        {
            get { return s_instance ?? (s_instance = new NetworkUtils()); }
        }

        public BackendSettings Settings
        {
            get
            {
                Config.Container config = ConfigsCache.Instance.GetConfigData("MainConfig");
                return new BackendSettings
                {
                    Host = config.GetValue("Backend/Host", string.Empty),
                    Protocol = config.GetValue("Backend/Protocol", "http"),
                    ClientPlatform = config.GetValue("Backend/ClientPlatform", string.Empty),
                    GameVersion = Versions.GAME,
                };
            }
        }

        /// <summary>
        /// Posts the fields as a form.
        /// </summary>
        public void PostToBackend(string method, Dictionary<string, string> fields, PostToBackendCallback callback, int timeoutSec)
        {
            RequestToBackend(method, null, fields, callback, timeoutSec, HTTPMethods.Post);
        }

        /// <summary>
        /// Sends body (if not null) as the request's content, the fields then going in the query string;
        /// without a body the fields are sent as a form.
        /// </summary>
        public void RequestToBackend(string method, string body, Dictionary<string, string> fields, PostToBackendCallback callback, int timeoutSec, HTTPMethods httpMethod)
        {
            // Read once so the URL and the headers come from the same settings.
            BackendSettings settings = Settings;
            var url = new StringBuilder();
            url.AppendFormat("{0}://{1}/{2}", settings.Protocol, settings.Host, method);
            // Fields go into the query string only when a body takes the content; for example
            // fields a=1 and b=null give "?a=1&b=", with keys and values percent-escaped.
            if (body != null && fields != null)
            {
                var separator = '?';
                foreach (var field in fields)
                {
                    url.Append(separator).Append(Uri.EscapeDataString(field.Key)).Append('=').Append(Uri.EscapeDataString(field.Value ?? string.Empty));
                    separator = '&';
                }
            }

            Logger.LogFormat("NetworkUtils: {0} {1}", httpMethod, url);
            // The handler also runs for requests that did not finish, which CreateResponse reports
            // as connection errors; a null callback only skips the hand-off, and the reply is
            // still logged.
            var request = new HTTPRequest(new Uri(url.ToString()), httpMethod, (req, resp) =>
            {
                BackendResponse response = CreateResponse(req, resp);
                Logger.LogFormat("NetworkUtils: {0}: ok: {1}, code: {2}, {3}", method, response.IsOk, response.Code, response.ResponseAsText);
                if (callback != null)
                {
                    callback(response);
                }
            });
            request.Timeout = TimeSpan.FromSeconds(timeoutSec);

            // The token header is left out when the saved profile has none, while platform and
            // version are always sent, even when empty.
            var token = Social.SocialController.Instance.SavedUser.BackendToken;
            if (!string.IsNullOrEmpty(token))
            {
                request.SetHeader(HEADER_BACKEND_TOKEN, token);
            }
            request.SetHeader(HEADER_CLIENT_PLATFORM, settings.ClientPlatform);
            request.SetHeader(HEADER_GAME_VERSION, settings.GameVersion);

            // A body is sent as UTF-8 plain text; otherwise each field becomes a form field, with
            // null values passed as they are.
            if (body != null)
            {
                request.RawData = Encoding.UTF8.GetBytes(body);
                request.SetHeader("Content-Type", "text/plain; charset=utf-8");
            }
            else if (fields != null)
            {
                foreach (var field in fields)
                {
                    request.AddField(field.Key, field.Value);
                }
            }
            request.Send();
        }

        private static BackendResponse CreateResponse(HTTPRequest request, HTTPResponse response)
        {
            var result = new BackendResponse { Request = request, Response = response };
            // An unfinished request or a missing response is reported by its request state name,
            // with no status code or parsed JSON set.
            if (request.State != HTTPRequestStates.Finished || response == null)
            {
                result.IsConnectionError = true;
                result.ErrorAsText = request.State.ToString();
                return result;
            }

            result.Code = response.StatusCode;
            result.ResponseAsText = response.DataAsText ?? string.Empty;
            // A parse failure is stored in ErrorAsText, and the method returns before the error
            // and result nodes are read.
            try
            {
                result.ResponseAsJson = JSON.Parse(result.ResponseAsText);
            }
            catch (Exception e)
            {
                result.ErrorAsText = "Wrong response: " + e.Message;
                return result;
            }

            result.ErrorAsJson = result.ResponseAsJson["error"];
            result.ResultAsJson = result.ResponseAsJson["result"];
            // ReferenceEquals tests the actual reference, so any equality operator defined on the
            // node types does not change these checks.
            if (!ReferenceEquals(result.ErrorAsJson, null))
            {
                result.ErrorAsText = result.ErrorAsJson.ToString();
            }
            if (!ReferenceEquals(result.ResultAsJson, null))
            {
                result.ResultAsText = result.ResultAsJson.ToString();
            }
            // Ok needs all three: a success status, a null error node and a non-null result node;
            // a success status with an error node, or an error status with a result node, is not
            // ok.
            result.IsOk = response.IsSuccess && ReferenceEquals(result.ErrorAsJson, null) && !ReferenceEquals(result.ResultAsJson, null);
            result.IsError = !result.IsOk;
            return result;
        }
    }
}
