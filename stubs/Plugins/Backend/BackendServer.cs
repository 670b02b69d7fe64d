// Stands in for the game's own backend server (reached by the game's NetworkUtils at MainConfig's
// "Backend/Protocol"://"Backend/Host"): a plain HTTP server on a loopback port (System.Net.HttpListener)
// serving the methods the game calls, from a store kept in memory while it runs:
// - user/create-or-update (form: user_id, facebook_id, social_token, name, email, login_provider, platform):
//   registers or updates the user; result {backendToken, supportId}, the same token for the same user_id.
// - cloud-string/get (form: install_id, key; header X-Backend-Token): result {status: "ok empty"} when
//   nothing is stored, "ok same" when the stored copy came from this install, else "ok available" with
//   data and timestamp (the copy's age in whole seconds).
// - cloud-string/set (body: the text; query: install_id, key, force; header X-Backend-Token): stores the
//   body, result {status: "ok created" | "ok updated"}; without force, a stored copy from another install
//   is kept and answered {status: "conflict", data, timestamp}.
// - forced-update/check (header X-Backend-Token): the update request stored for the user, result {action,
//   softMessage, forcedMessage}; {action: "Nothing"} when none is stored.
// - client-support/get (form: user_id; header X-Backend-Token): the support entry stored for the user, result
//   {status: "ok available", id, data, startMessage, endMessage}, or {status: "ok empty"}; client-support/complete
//   (form: id) drops the entry with that id once the client has applied it, result {status: "ok"}.
// A server admin stores the last two through SetForcedUpdate and SetClientSupport.
// Replies are JSON {"result":{...}}, or {"error":{"code":n,"message":"..."}} with that HTTP status.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

public class BackendServer : IDisposable
{
    /// <summary>The port of StreamingAssets/common/Configs/MainConfig.xml's Backend/Host.</summary>
    public const int DEFAULT_PORT = 5080;
    public const string TOKEN_HEADER = "X-Backend-Token";

    private class UserRecord
    {
        public string UserId;
        public string BackendToken;
        public string SupportId;
        public Dictionary<string, string> Fields;
    }

    private class CloudString
    {
        public string Data;
        public string InstallId;
        public DateTime StoredUtc;
    }

    private readonly object m_lock = new object();
    private readonly Dictionary<string, UserRecord> m_users = new Dictionary<string, UserRecord>();
    private readonly Dictionary<string, CloudString> m_cloudStrings = new Dictionary<string, CloudString>();
    private readonly Dictionary<string, Dictionary<string, object>> m_forcedUpdates = new Dictionary<string, Dictionary<string, object>>();
    private readonly Dictionary<string, Dictionary<string, object>> m_clientSupport = new Dictionary<string, Dictionary<string, object>>();
    private readonly HttpListener m_listener = new HttpListener();
    private readonly int m_port;

    private BackendServer(int port)
    {
        m_port = port;
    }

    /// <summary>Starts a server on 127.0.0.1:DEFAULT_PORT.</summary>
    public static BackendServer Start()
    {
        return Start(DEFAULT_PORT);
    }

    /// <summary>Starts a server on 127.0.0.1:port; port 0 takes a free one.</summary>
    public static BackendServer Start(int port)
    {
        var server = new BackendServer(port > 0 ? port : FreePort());
        server.m_listener.Prefixes.Add("http://127.0.0.1:" + server.m_port + "/");
        server.m_listener.Start();
        var thread = new Thread(server.Serve) { IsBackground = true, Name = "BackendServer" };
        thread.Start();
        return server;
    }

    public int Port
    {
        get { return m_port; }
    }

    /// <summary>The value for the game's "Backend/Host" setting.</summary>
    public string Host
    {
        get { return "127.0.0.1:" + m_port; }
    }

    public void Stop()
    {
        if (m_listener.IsListening)
        {
            m_listener.Stop();
            m_listener.Close();
        }
    }

    public void Dispose()
    {
        Stop();
    }

    /// <summary>The backend token issued to a user, or null if the user never registered.</summary>
    public string TokenOf(string userId)
    {
        lock (m_lock)
        {
            UserRecord user;
            return m_users.TryGetValue(userId, out user) ? user.BackendToken : null;
        }
    }

    /// <summary>A user's stored text under key, or null.</summary>
    public string GetCloudString(string userId, string key)
    {
        lock (m_lock)
        {
            CloudString item;
            return m_cloudStrings.TryGetValue(CloudKey(userId, key), out item) ? item.Data : null;
        }
    }

    /// <summary>Stores a text for a user as a set from the given install would, stored at storedUtc.</summary>
    public void SetCloudString(string userId, string key, string data, string installId, DateTime storedUtc)
    {
        lock (m_lock)
        {
            m_cloudStrings[CloudKey(userId, key)] = new CloudString { Data = data, InstallId = installId, StoredUtc = storedUtc };
        }
    }

    /// <summary>Stores the update request answered to the user (action: Skip, Nothing, Soft or Forced).</summary>
    public void SetForcedUpdate(string userId, string action, string softMessage, string forcedMessage)
    {
        lock (m_lock)
        {
            m_forcedUpdates[userId] = new Dictionary<string, object>
            {
                { "action", action }, { "softMessage", softMessage }, { "forcedMessage", forcedMessage },
            };
        }
    }

    /// <summary>
    /// Stores a support entry for the user: data holds its field changes as a JSON array of
    /// {path, value, type, action}, with the messages shown before and after they are applied.
    /// </summary>
    public void SetClientSupport(string userId, string id, string data, string startMessage, string endMessage)
    {
        lock (m_lock)
        {
            m_clientSupport[userId] = new Dictionary<string, object>
            {
                { "status", "ok available" }, { "id", id }, { "data", data }, { "startMessage", startMessage }, { "endMessage", endMessage },
            };
        }
    }

    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private static string CloudKey(string userId, string key)
    {
        return userId + "\n" + key;
    }

    private void Serve()
    {
        while (m_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = m_listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(_ => Answer(context));
        }
    }

    private void Answer(HttpListenerContext context)
    {
        int status = 200;
        object reply;
        try
        {
            reply = Handle(context.Request, ref status);
        }
        catch (Exception e)
        {
            status = 500;
            reply = Error(status, e.Message);
        }

        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
        catch (Exception)
        {
            // The client went away.
        }
    }

    private object Handle(HttpListenerRequest request, ref int status)
    {
        string method = request.Url.AbsolutePath.Trim('/');
        string body;
        using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
        {
            body = reader.ReadToEnd();
        }

        NameValueCollection fields = new NameValueCollection(request.QueryString);
        bool isForm = request.ContentType != null && request.ContentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase);
        if (isForm)
        {
            fields.Add(HttpUtility.ParseQueryString(body));
        }

        lock (m_lock)
        {
            switch (method)
            {
                case "user/create-or-update":
                    return CreateOrUpdateUser(fields, ref status);
                case "cloud-string/get":
                case "cloud-string/set":
                case "forced-update/check":
                case "client-support/get":
                case "client-support/complete":
                    UserRecord user = FindByToken(request.Headers[TOKEN_HEADER]);
                    if (user == null)
                    {
                        status = 401;
                        return Error(status, "unknown backend token");
                    }
                    if (method == "forced-update/check")
                    {
                        Dictionary<string, object> update;
                        return Result(m_forcedUpdates.TryGetValue(user.UserId, out update) ? update : new Dictionary<string, object> { { "action", "Nothing" } });
                    }
                    if (method.StartsWith("client-support/"))
                    {
                        return ClientSupport(user, method, fields, ref status);
                    }
                    string key = fields["key"];
                    if (string.IsNullOrEmpty(key))
                    {
                        status = 400;
                        return Error(status, "no key");
                    }
                    return method == "cloud-string/get"
                        ? GetCloudString(user, key, fields["install_id"])
                        : SetCloudString(user, key, fields["install_id"], fields["force"] == "true", body);
                default:
                    status = 404;
                    return Error(status, "no method " + method);
            }
        }
    }

    private object CreateOrUpdateUser(NameValueCollection fields, ref int status)
    {
        string userId = fields["user_id"];
        if (string.IsNullOrEmpty(userId))
        {
            status = 400;
            return Error(status, "no user_id");
        }

        UserRecord user;
        if (!m_users.TryGetValue(userId, out user))
        {
            user = new UserRecord
            {
                UserId = userId,
                BackendToken = Guid.NewGuid().ToString("N"),
                SupportId = (m_users.Count + 1).ToString("D6"),
            };
            m_users.Add(userId, user);
        }
        user.Fields = new Dictionary<string, string>();
        foreach (string name in fields.AllKeys)
        {
            user.Fields[name] = fields[name];
        }

        return Result(new Dictionary<string, object>
        {
            { "backendToken", user.BackendToken },
            { "supportId", user.SupportId },
        });
    }

    private UserRecord FindByToken(string token)
    {
        if (string.IsNullOrEmpty(token))
        {
            return null;
        }
        foreach (UserRecord user in m_users.Values)
        {
            if (user.BackendToken == token)
            {
                return user;
            }
        }
        return null;
    }

    private object GetCloudString(UserRecord user, string key, string installId)
    {
        CloudString item;
        if (!m_cloudStrings.TryGetValue(CloudKey(user.UserId, key), out item))
        {
            return Result(new Dictionary<string, object> { { "status", "ok empty" } });
        }
        if (item.InstallId == installId)
        {
            return Result(new Dictionary<string, object> { { "status", "ok same" } });
        }
        return Result(WithCopy("ok available", item));
    }

    private object SetCloudString(UserRecord user, string key, string installId, bool force, string data)
    {
        string cloudKey = CloudKey(user.UserId, key);
        CloudString item;
        bool exists = m_cloudStrings.TryGetValue(cloudKey, out item);
        if (exists && !force && item.InstallId != installId)
        {
            return Result(WithCopy("conflict", item));
        }
        m_cloudStrings[cloudKey] = new CloudString { Data = data, InstallId = installId, StoredUtc = DateTime.UtcNow };
        return Result(new Dictionary<string, object> { { "status", exists ? "ok updated" : "ok created" } });
    }

    private object ClientSupport(UserRecord user, string method, NameValueCollection fields, ref int status)
    {
        Dictionary<string, object> entry;
        if (method == "client-support/complete")
        {
            if (m_clientSupport.TryGetValue(user.UserId, out entry) && (string)entry["id"] == fields["id"])
            {
                m_clientSupport.Remove(user.UserId);
            }
            return Result(new Dictionary<string, object> { { "status", "ok" } });
        }
        if (fields["user_id"] != user.UserId)
        {
            status = 403;
            return Error(status, "user_id does not match the token");
        }
        return Result(m_clientSupport.TryGetValue(user.UserId, out entry) ? entry : new Dictionary<string, object> { { "status", "ok empty" } });
    }

    private static Dictionary<string, object> WithCopy(string status, CloudString item)
    {
        return new Dictionary<string, object>
        {
            { "status", status },
            { "data", item.Data },
            { "timestamp", (long)Math.Max(0, (DateTime.UtcNow - item.StoredUtc).TotalSeconds) },
        };
    }

    private static object Result(Dictionary<string, object> result)
    {
        return new Dictionary<string, object> { { "result", result } };
    }

    private static object Error(int code, string message)
    {
        return new Dictionary<string, object>
        {
            { "error", new Dictionary<string, object> { { "code", code }, { "message", message } } },
        };
    }
}
