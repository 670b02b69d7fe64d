/*
 * Tracks the player's total play time in whole seconds across launches. A saved offset is loaded
 * from user storage once, when the singleton is first used, and each read adds the time since app
 * start to it. OnBackground writes the current total back, so the next launch starts counting from
 * that total.
 */
using Sellevo.Core;
using Config;
using UnityEngine;

public class PlayingTime {
	#region Constants

	#endregion
	//==================================================================================================================
	#region Fields

	private int m_offset;

	#endregion
	//==================================================================================================================
	#region Properties

	#endregion
	//==================================================================================================================
	#region Singleton creation and destruction

	private PlayingTime() {
        LeakWatcher.Instance.Ctor(this);

		LoadOffset();
	}

	#endregion
	//==================================================================================================================
	#region Singleton instance

	private static PlayingTime s_instance; 

	public static PlayingTime Instance {
		get {
			return s_instance ?? (s_instance = new PlayingTime());
		}
	}

	#endregion
	//==================================================================================================================
	#region Properties

	#endregion
	//==================================================================================================================
	#region Methods

	private void LoadOffset() {
		// When no value has been saved yet, play time starts from 0.
		m_offset = Config.UserManager.Instance.GetValue("Analytics/PlayTime", 0);
	}

	#endregion
	//==================================================================================================================
	#region Finalizer

	~PlayingTime() {
        LeakWatcher.Instance.Dtor(this);
	}

	#endregion
	//==================================================================================================================
	#region Methods

	public int Get() {
		// Fractional seconds are truncated, so an offset of 100 and 42.7 s since start give 142.
		// OnBackground does not change the offset, so saving several times in one run does not
		// count time twice.
		return m_offset + (int)Time.realtimeSinceStartup;
	}

	public void OnBackground() {
		// The saved total becomes the offset that LoadOffset reads on the next launch.
		UserManager.Instance.SetValue("Analytics/PlayTime", Get());
	}

	#endregion
	//==================================================================================================================
}
