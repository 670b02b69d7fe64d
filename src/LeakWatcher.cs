using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
#if LEAKWATCH && DEBUGLOG
using Sellevo.Core;
#endif

/// <summary>
/// Counts, per type, the objects constructed (Ctor) and finalised (Dtor); ToString lists the
/// counts and how many are still alive. Dtor runs on the finaliser thread, hence the lock.
/// </summary>
public class LeakWatcher
{
    private static readonly LeakWatcher s_instance = new LeakWatcher();

    private readonly Dictionary<Type, LeakWatcherEntry> m_entries = new Dictionary<Type, LeakWatcherEntry>();

    public static LeakWatcher Instance { get { return s_instance; } }

    public void Ctor(object target)
    {
        lock (m_entries)
        {
            GetEntry(target.GetType()).Ctors++;
        }
    }

    public void Dtor(object target)
    {
        lock (m_entries)
        {
            GetEntry(target.GetType()).Dtors++;
        }
    }

    public override string ToString()
    {
        var sb = new StringBuilder("LeakWatcher (type: created / finalised / alive)\n");
        lock (m_entries)
        {
            foreach (var pair in m_entries)
            {
                sb.AppendFormat("{0}: {1} / {2} / {3}\n", pair.Key.Name, pair.Value.Ctors, pair.Value.Dtors, pair.Value.Ctors - pair.Value.Dtors);
            }
        }
        return sb.ToString();
    }

    private LeakWatcherEntry GetEntry(Type type)
    {
        LeakWatcherEntry entry;
        if (!m_entries.TryGetValue(type, out entry))
        {
            entry = new LeakWatcherEntry();
            m_entries.Add(type, entry);
        }
        return entry;
    }
}

class LeakWatcherEntry
{
	public int Ctors = 0;
	public int Dtors = 0;
}

public class LeakWatcherPrinter : MonoBehaviour
{
	void Update()
	{
	if (Input.GetKeyUp(KeyCode.D))
	{
#if LEAKWATCH && DEBUGLOG
		Logger.Log(LeakWatcher.Instance.ToString());
#endif
	}
	}
}
