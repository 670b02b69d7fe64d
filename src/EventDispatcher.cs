/*
 * Type-keyed event bus: listeners subscribe per event class and priority, and raising an event
 * invokes those registered for its exact runtime type. EventDispatcher is a lazily created
 * singleton that owns one SimpleEventDispatcher per ListnerPriority value. It forwards each Raise
 * to all of them, then hands a BroadcastEvent wrapper to every broadcast listener.
 * SimpleEventDispatcher wraps each typed delegate in an untyped one and keeps a lookup from the
 * original to its wrapper so the wrapper can be removed later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Sellevo.Core;

public class GameEvent
{

}

public class BroadcastEvent : GameEvent
{
    public GameEvent Event;
}

public class EventDispatcher
{
    private static EventDispatcher s_instance;
    public static EventDispatcher Instance
    {
        get
        {
            if(s_instance == null)
            {
                s_instance = new EventDispatcher();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// The constructor fills this with every ListnerPriority value, so indexing by any priority
    /// finds a dispatcher.
    /// </summary>
    private readonly Dictionary<ListnerPriority, SimpleEventDispatcher> m_dispatchers;
    private readonly HashSet<IBroadcastEventListner> m_broadcastListners;

    private EventDispatcher()
    {
        // LeakWatcher gets Ctor here and Dtor from the finalizer for each instance.
        LeakWatcher.Instance.Ctor(this);

		m_broadcastListners = new HashSet<IBroadcastEventListner>();
		m_dispatchers = new Dictionary<ListnerPriority, SimpleEventDispatcher>();
        foreach(ListnerPriority value in Enum.GetValues(typeof(ListnerPriority)))
        {
            m_dispatchers.Add(value, new SimpleEventDispatcher());
        }
	}

    ~EventDispatcher()
    {
        LeakWatcher.Instance.Dtor(this);
    }

    public void AddBroadcastListner(IBroadcastEventListner listner)
    {
        // Adding the same listener twice logs an error and keeps a single entry.
        if(!m_broadcastListners.Contains(listner))
        {
            m_broadcastListners.Add(listner);
        }
        else
        {
            Logger.LogError("AddBroadcastListner: duplicate entry!");
        }
    }

    public void RemoveBroadcastListner(IBroadcastEventListner listner)
    {
        m_broadcastListners.Remove(listner);
    }

    public void AddListener<T>(SimpleEventDispatcher.EventDelegate<T> del, ListnerPriority priority = ListnerPriority.Normal) where T : GameEvent
    {
        m_dispatchers[priority].AddListener<T>(del);
    }

    public void RemoveListener<T>(SimpleEventDispatcher.EventDelegate<T> del, ListnerPriority priority = ListnerPriority.Normal) where T : GameEvent
    {
        m_dispatchers[priority].RemoveListener<T>(del);
    }

    public void Raise<T>(T e) where T : GameEvent
    {
        Raise((GameEvent)e);
    }

    public void Raise(GameEvent e)
    {
        // Dispatchers are visited in the dictionary's enumeration order; broadcast listeners are
        // called after all of them.
        foreach(KeyValuePair<ListnerPriority, SimpleEventDispatcher> dispatcher in m_dispatchers)
        {
            dispatcher.Value.Raise(e);
        }

        if(m_broadcastListners.Count > 0)
        {
            // One wrapper is built per Raise, and only when broadcast listeners exist.
            BroadcastEvent be = new BroadcastEvent() { Event = e };
            foreach(IBroadcastEventListner listner in m_broadcastListners)
            {
                listner.OnBroadcastEvent(be);
            }
        }
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        foreach(KeyValuePair<ListnerPriority, SimpleEventDispatcher> kv in m_dispatchers)
        {
            sb.Append("\n" + kv.Key + ":\n");
            sb.Append(kv.Value.ToString());
        }
        return sb.ToString();
    }
}

public class SimpleEventDispatcher
{
    private delegate void EventDelegate(GameEvent e);
    /// <summary>
    /// Maps an event type to the combined multicast of wrappers for that type.
    /// </summary>
    private readonly Dictionary<Type, EventDelegate> m_delegates = new Dictionary<Type, EventDelegate>();
    /// <summary>
    /// Maps the caller's delegate to its wrapper; removal needs that same wrapper instance to
    /// subtract it.
    /// </summary>
    private readonly Dictionary<Delegate, EventDelegate> m_delegateLookup = new Dictionary<Delegate, EventDelegate>();

    public SimpleEventDispatcher()
    {
        LeakWatcher.Instance.Ctor(this);
    }

    ~SimpleEventDispatcher()
    {
        LeakWatcher.Instance.Dtor(this);
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        foreach (KeyValuePair<Type, EventDelegate> de in m_delegates)
        {
            sb.Append(string.Format("{0}: {1}\n", de.Key, de.Value));
        }
        return sb.ToString();
    }

    public void AddListener<T>(EventDelegate<T> del) where T : GameEvent
    {
    	// Delegates compare equal by method and target, so re-adding the same handler is rejected
    	// with an error.
    	if(m_delegateLookup.ContainsKey(del))
        {
            Logger.LogError("Already subscribed: " + del.GetType().ToString());
            return;
        }

    	// The wrapper casts back to T; it is only invoked for events whose runtime type is exactly
    	// T.
    	EventDelegate internalDelegate = (e) => del((T)e);
    	m_delegateLookup[del] = internalDelegate;

    	EventDelegate currDelegate;
    	if(m_delegates.TryGetValue(typeof(T), out currDelegate))
        {
    		m_delegates[typeof(T)] = currDelegate += internalDelegate;
    	}
    	else
        {
    		m_delegates[typeof(T)] = internalDelegate;
    	}
    }

    public void RemoveListener<T>(EventDelegate<T> del) where T : GameEvent
    {
    	EventDelegate internalDelegate;
    	if(m_delegateLookup.TryGetValue(del, out internalDelegate))
    	{
    		EventDelegate currentDel;
    		if(m_delegates.TryGetValue(typeof(T), out currentDel))
    		{
    			currentDel -= internalDelegate;
    			// Removing the last handler yields null, so the type entry is dropped.
    			if(currentDel == null)
                {
    				m_delegates.Remove(typeof(T));
    			}
    			else
                {
    				m_delegates[typeof(T)] = currentDel;
    			}
    		}

    		m_delegateLookup.Remove(del);
    	}
    }

    public void Raise(GameEvent e)
    {
    	EventDelegate del;
    	// The lookup uses e.GetType(), so a handler registered for a base class does not receive
    	// subclass events.
    	if(m_delegates.TryGetValue(e.GetType(), out del))
        {
    		del.Invoke(e);
    	}
    }

    public delegate void EventDelegate<T>(T e) where T : GameEvent;
}
