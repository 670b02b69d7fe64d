// Stands in for BestHTTP's BestHTTP.HTTPRequest: an HTTP request sent through System.Net.Http. Send()
// returns at once; the exchange runs on a worker thread and the callback is called on the main thread in
// a later frame (through UnityEngine.Host.RunOnMainThread). Body: RawData when set, else the fields added
// with AddField as an application/x-www-form-urlencoded form (fields are not sent when RawData is set).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    public class HTTPRequest
    {
        /// <summary>
        /// Cookies are switched off in this stub, so a Set-Cookie reply is neither kept nor sent
        /// back later; BestHTTP keeps and sends cookies by default.
        /// </summary>
        private static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseCookies = false })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan,
        };

        private readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, string>> m_headers = new List<KeyValuePair<string, string>>();
        private CancellationTokenSource m_cancel;

        public HTTPRequest(Uri uri)
            : this(uri, HTTPMethods.Get, null)
        {
        }

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
            : this(uri, HTTPMethods.Get, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
            Timeout = TimeSpan.FromSeconds(60);
            State = HTTPRequestStates.Initial;
        }

        public Uri Uri { get; private set; }

        public HTTPMethods MethodType { get; set; }

        public OnRequestFinishedDelegate Callback { get; set; }

        /// <summary>Time allowed for the whole exchange; past it the request ends TimedOut.</summary>
        public TimeSpan Timeout { get; set; }

        /// <summary>When set, the whole request body.</summary>
        public byte[] RawData { get; set; }

        public HTTPRequestStates State { get; private set; }

        public HTTPResponse Response { get; private set; }

        /// <summary>Why the request ended in Error, if it did.</summary>
        public Exception Exception { get; private set; }

        /// <summary>Any object the caller wants to carry along to the callback.</summary>
        public object Tag { get; set; }

        public void AddField(string fieldName, string value)
        {
            m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddHeader(string name, string value)
        {
            m_headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void SetHeader(string name, string value)
        {
            m_headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            AddHeader(name, value);
        }

        public HTTPRequest Send()
        {
            if (State != HTTPRequestStates.Initial)
            {
                throw new InvalidOperationException("HTTPRequest: already sent");
            }
            State = HTTPRequestStates.Queued;
            m_cancel = new CancellationTokenSource();
            HttpRequestMessage message = BuildMessage();
            Task.Run(() => Exchange(message));
            return this;
        }

        /// <summary>Stops the request; it ends Aborted and its callback still comes.</summary>
        public void Abort()
        {
            if (m_cancel != null && !IsEnded)
            {
                m_cancel.Cancel();
            }
        }

        private bool IsEnded
        {
            get { return State >= HTTPRequestStates.Finished; }
        }

        private HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
            if (RawData != null)
            {
                message.Content = new ByteArrayContent(RawData);
            }
            else if (m_fields.Count > 0)
            {
                message.Content = new FormUrlEncodedContent(m_fields);
            }
            foreach (KeyValuePair<string, string> header in m_headers)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    if (message.Content == null)
                    {
                        message.Content = new ByteArrayContent(new byte[0]);
                    }
                    if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                    }
                    else
                    {
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
            }
            return message;
        }

        private async Task Exchange(HttpRequestMessage message)
        {
            HTTPRequestStates state;
            HTTPResponse response = null;
            Exception error = null;
            using (var timeout = new CancellationTokenSource(Timeout))
            using (var linked = CancellationTokenSource.CreateLinkedTokenSource(timeout.Token, m_cancel.Token))
            {
                try
                {
                    State = HTTPRequestStates.Processing;
                    using (HttpResponseMessage reply = await s_client.SendAsync(message, linked.Token).ConfigureAwait(false))
                    {
                        byte[] data = await reply.Content.ReadAsByteArrayAsync(linked.Token).ConfigureAwait(false);
                        var headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                        foreach (KeyValuePair<string, IEnumerable<string>> header in reply.Headers)
                        {
                            headers[header.Key] = new List<string>(header.Value);
                        }
                        foreach (KeyValuePair<string, IEnumerable<string>> header in reply.Content.Headers)
                        {
                            headers[header.Key] = new List<string>(header.Value);
                        }
                        response = new HTTPResponse((int)reply.StatusCode, reply.ReasonPhrase, headers, data);
                        state = HTTPRequestStates.Finished;
                    }
                }
                catch (OperationCanceledException e)
                {
                    // Any cancel not asked for through Abort counts as the Timeout running out, so
                    // a connection that cannot be made in time also ends TimedOut. This stub never
                    // gives ConnectionTimedOut, which BestHTTP uses when its separate
                    // ConnectTimeout expires.
                    state = m_cancel.IsCancellationRequested ? HTTPRequestStates.Aborted : HTTPRequestStates.TimedOut;
                    error = e;
                }
                catch (Exception e)
                {
                    state = HTTPRequestStates.Error;
                    error = e;
                }
                finally
                {
                    message.Dispose();
                }
            }

            UnityEngine.Host.RunOnMainThread(() => Finish(state, response, error));
        }

        private void Finish(HTTPRequestStates state, HTTPResponse response, Exception error)
        {
            State = state;
            Response = response;
            Exception = error;
            if (error != null)
            {
                UnityEngine.Debug.LogWarning("HTTPRequest " + MethodType + " " + Uri + ": " + state + ": " + error.Message);
            }
            if (Callback != null)
            {
                Callback(this, response);
            }
        }
    }
}
