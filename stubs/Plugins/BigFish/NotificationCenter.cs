// Stands in for the Big Fish SDK's NotificationCenter, the message bus on which the SDK's native side
// posts its notifications (branding done, purchase succeeded/failed...) to C# observers. An observer is a
// NotificationHandler registered under a notification name; PostNotification calls, in order of
// registration, every handler registered under that name whose target object is still alive. The SDK
// stand-ins post from the main thread in a later frame (PostLater), as the native side would.
using System.Collections.Generic;
using UnityEngine;

public class NotificationCenter
{
    private static NotificationCenter s_instance;

    private readonly Dictionary<string, List<NotificationHandler>> m_observers = new Dictionary<string, List<NotificationHandler>>();

    public static NotificationCenter Instance
    {
        get { return s_instance ?? (s_instance = new NotificationCenter()); }
    }

    /// <summary>Registers handler for notifications named name (once: a second add is ignored).</summary>
    public void AddObserver(NotificationHandler handler, string name)
    {
        List<NotificationHandler> handlers;
        if (!m_observers.TryGetValue(name, out handlers))
        {
            handlers = new List<NotificationHandler>();
            m_observers.Add(name, handlers);
        }
        if (!handlers.Contains(handler))
        {
            handlers.Add(handler);
        }
    }

    public void RemoveObserver(NotificationHandler handler, string name)
    {
        List<NotificationHandler> handlers;
        if (m_observers.TryGetValue(name, out handlers))
        {
            handlers.Remove(handler);
        }
    }

    /// <summary>Handlers registered under name (whose target, if an engine object, is still alive).</summary>
    public List<NotificationHandler> GetObservers(string name)
    {
        var result = new List<NotificationHandler>();
        List<NotificationHandler> handlers;
        if (m_observers.TryGetValue(name, out handlers))
        {
            handlers.RemoveAll(IsDead);
            result.AddRange(handlers);
        }
        return result;
    }

    /// <summary>Calls now every live handler registered under name, with arg.</summary>
    public void PostNotification(string name, string arg)
    {
        List<NotificationHandler> handlers = GetObservers(name);
        Debug.Log("NotificationCenter: " + name + " (" + arg + ") -> " + handlers.Count + " observer(s)");
        foreach (NotificationHandler handler in handlers)
        {
            if (!IsDead(handler))
            {
                handler(arg);
            }
        }
    }

    /// <summary>Posts from the main thread in a later frame, as the SDK's native side does.</summary>
    public void PostLater(string name, string arg)
    {
        Host.RunOnMainThread(() => PostNotification(name, arg));
    }

    // A handler whose target is a destroyed engine object (e.g. a MonoBehaviour of an unloaded scene).
    private static bool IsDead(NotificationHandler handler)
    {
        Object target = handler.Target as Object;
        return !ReferenceEquals(target, null) && target == null;
    }
}
