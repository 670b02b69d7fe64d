/*
 * Lazily created singleton that returns the current UTC time and registers with LeakWatcher when
 * it is constructed and again when it is finalized.
 */
using System;
using UnityEngine;

public class TimeController {
    

	public static TimeController Instance {
		get {
            return s_instance ?? (s_instance = new TimeController());
		}
	}

    private static TimeController s_instance;

    private TimeController()
    {
        LeakWatcher.Instance.Ctor(this);
    }

    ~TimeController()
    {
        LeakWatcher.Instance.Dtor(this);
    }

    public DateTime UtcNow() {
        DateTime time = DateTime.UtcNow;

        return time;
    }
}
