// Stands in for BestHTTP's BestHTTP.HTTPResponse: what a finished HTTPRequest received (status, headers,
// body bytes and the body as UTF-8 text).
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        private string m_dataAsText;

        public HTTPResponse(int statusCode, string message, Dictionary<string, List<string>> headers, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            Headers = headers ?? new Dictionary<string, List<string>>();
            Data = data ?? new byte[0];
        }

        public int StatusCode { get; private set; }

        public string Message { get; private set; }

        /// <summary>True for a 2xx status code.</summary>
        public bool IsSuccess
        {
            get { return StatusCode >= 200 && StatusCode < 300; }
        }

        public Dictionary<string, List<string>> Headers { get; private set; }

        public byte[] Data { get; private set; }

        public string DataAsText
        {
            get { return m_dataAsText ?? (m_dataAsText = Encoding.UTF8.GetString(Data)); }
        }

        /// <summary>The first value of a header (case-insensitive name), or null.</summary>
        public string GetFirstHeaderValue(string name)
        {
            foreach (KeyValuePair<string, List<string>> header in Headers)
            {
                if (string.Equals(header.Key, name, System.StringComparison.OrdinalIgnoreCase) && header.Value.Count > 0)
                {
                    return header.Value[0];
                }
            }
            return null;
        }
    }
}
