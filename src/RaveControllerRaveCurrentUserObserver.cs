/*
 * Registered once Rave initializes, this observer logs each list of changed user fields and then
 * pushes the current Rave id to the reporter again.
 */
using System.Collections.Generic;

using UnityEngine;
using Sellevo.Core;

public class RaveControllerRaveCurrentUserObserver : RaveCurrentUserObserver
{
	public string CallbackId { get; set; }
	public void UserChanged(List<string> changes)
	{
		Logger.Log("CustomRaveCurrentUserObserver: UserChanged: " + string.Join(",", changes.ToArray()));

		RaveController.Instance.SetRaveIdForReporter();
	}
}
