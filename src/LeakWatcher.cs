using UnityEngine;
#if LEAKWATCH && DEBUGLOG
using Sellevo.Core;
#endif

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
