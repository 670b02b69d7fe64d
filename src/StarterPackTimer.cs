/*
 * Counts down a starter pack offer from a start time stored once in user progress. Each read of
 * Time or IsActive recomputes the remaining span, and once it reaches zero a finish flag is
 * written that keeps the offer inactive from then on.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Config;

public class StarterPackTimer
{
	//  user progress file key constants
	const string STARTER_PACK_TIMESTAMP = "starterPackTimeStamp";
	const string STARTER_PACK_FINISH	= "starterPackFinish";

	DateTime m_then;
	readonly TimeSpan m_delay;
	
	public StarterPackTimer(TimeSpan delay)
	{
		m_delay = delay;
		Init();
	}
	
	public string Time
	{
		get
		{
			TimeSpan left = Update();
			
			// Example: 2 h 5 min left gives "02" hour-abbr " 05" minute-abbr. Under one hour,
			// minutes and seconds are shown instead.
			if(left.TotalDays > 1)
				return left.Days + Localizator.Instance.Get("common.abbr.day") + " " + Format(left.Hours) + Localizator.Instance.Get("common.abbr.hour") + " ";
			
			if(left.Hours >= 1)
				return Format(left.Hours) + Localizator.Instance.Get("common.abbr.hour") + " " + Format(left.Minutes) + Localizator.Instance.Get("common.abbr.minute") + " ";
			
			return Format(left.Minutes) + Localizator.Instance.Get("common.abbr.minute") + " " + Format(left.Seconds) + Localizator.Instance.Get("common.abbr.second") + " ";
		}
	}
	
	public void Init()
	{
		if(!UserManager.Instance.IsValueExists(STARTER_PACK_TIMESTAMP))
		{
			UserManager.Instance.SetValue<DateTime> (STARTER_PACK_TIMESTAMP, TimeController.Instance.UtcNow());
		}
		m_then = UserManager.Instance.GetValue<DateTime>(STARTER_PACK_TIMESTAMP);
	}
	
	TimeSpan Update()
	{
		DateTime now = TimeController.Instance.UtcNow();
		TimeSpan left = m_delay - (now - m_then);
		
		if(left.TotalSeconds <= 0)
		{
			Finish();
		}
		
		return left;
	}
	
	string Format(int value)
	{
		// Pads single digits with a leading zero: 7 gives "07", and 12 stays "12".
		return (value > 9 ? string.Empty : "0") + value;
	}
	
	public void Finish()
	{
		UserManager.Instance.SetValue(STARTER_PACK_FINISH, true);
	}
	
	public bool IsActive()
	{
		// Checked in order: finish flag absent, start time stored, then positive remaining time.
		// The last check calls Update, which may write the finish flag.
		return !UserManager.Instance.IsValueExists(STARTER_PACK_FINISH)
			&& UserManager.Instance.IsValueExists(STARTER_PACK_TIMESTAMP)
				&& Update().TotalMilliseconds > 0;
	}
}
