/*
 * While alive, and across scene loads, listens to Unity's log. For each error or exception whose
 * header has not been seen this session, it appends a timestamped entry with the scene, message
 * and stack trace to an in-memory log, then calls PushLog.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class LogExceptionsToServer : MonoBehaviour
{
	private StringBuilder _log = new StringBuilder ();
	
	private readonly List<string> _sendedHeadersInSession = new List<string> ();

	public const int MinHeaderLen = 10;
	public const int MaxHeaderLen = 50;

	void Awake ()
	{
		Application.RegisterLogCallback (HandleLog);
		DontDestroyOnLoad (this);
    }

    void OnDestroy ()
    {
        Application.RegisterLogCallback(null);
    }

	void HandleLog (string log, string stackTrace, LogType logType)
	{
		if (logType != LogType.Exception && logType != LogType.Error)
		{
			return;
		}

		// The header is the type plus the first stack-trace line, capped at 50 chars; traces of 10
		// chars or fewer use the message's first 50 chars instead. For example, the trace
		// "Foo.Bar()\nBaz()" gives "Exception: Foo.Bar()".
		string header = logType + ": " + (stackTrace.Length > MinHeaderLen ?
				stackTrace.Substring (0, Math.Min ((stackTrace.IndexOf ('\n') < 0 ? stackTrace.Length : stackTrace.IndexOf ('\n')), Mathf.Min (MaxHeaderLen, stackTrace.Length))) :
                log.Substring(0, Mathf.Min(log.Length, MaxHeaderLen)));
		// Headers are kept for the object's lifetime, so repeats of the same error are dropped
		// even when their messages differ.
		if (_sendedHeadersInSession.Contains (header))
		{
			return;
		}
		_sendedHeadersInSession.Add (header);
		_log.AppendLine (BuildLogString (log, stackTrace));
		
		PushLog (header, logType);
	}

	private string BuildLogString(string log, string stackTrace)
	{
		var sb = new StringBuilder();
		sb.Append(DateTime.Now);
		sb.Append(" : Scene: ");
		sb.Append(Application.loadedLevelName);
		sb.Append("\n\n Log: \n");
		sb.Append(log);
		sb.Append("\n\n StackTrace: \n");
		sb.Append(stackTrace);
		sb.Append("\n\n");
		
		return sb.ToString();
	}

	private void PushLog(string header, LogType logType)
	{
		var log = _log.ToString();
		if (log.Length <= 0)
		{
			return;
		}
	}
}
