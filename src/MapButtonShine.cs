/*
 * Shows or hides a shine object on a map button and can move it to a random local x and y. Start
 * checks that XRandom and YRandom each hold two bounds. It then hides the object while the intro
 * flag is unset, unless ForceEnableIfIntroNotCompleted is true, and subscribes to
 * EnableLevelButtonShineEvent, whose flag sets the active state. OnDestroy unsubscribes.
 */
using System.Linq;
using Sellevo.Core;
using UnityEngine;
using Logger = Sellevo.Core.Logger;

public class MapButtonShine : MonoBehaviour
{ 
	public bool ForceEnableIfIntroNotCompleted = false;
	public float[] XRandom;
	public float[] YRandom;

	private void Start()
	{
		var count = XRandom.Count();
		Logger.Assert(count == 2, "Erroka : XRandom должно быть равно 2!");
		
		count = YRandom.Count();
		Logger.Assert(count == 2, "Erroka : YRandom должно быть равно 2!");
		
		// Start keeps running after deactivation, so the listener is still registered and a later
		// event can show the object again.
		if (!ForceEnableIfIntroNotCompleted && Config.UserManager.Instance.GetValue("Map/IsIntroCompleted", false) == false)
			gameObject.SetActive(false);

		EventDispatcher.Instance.AddListener<EnableLevelButtonShineEvent>(OnEnableLevelButtonShineEvent, ListnerPriority.Low);
	}


	private void OnDestroy()
	{
		EventDispatcher.Instance.RemoveListener<EnableLevelButtonShineEvent>(OnEnableLevelButtonShineEvent, ListnerPriority.Low);
	}


	private void OnEnableLevelButtonShineEvent(EnableLevelButtonShineEvent e)
	{
		gameObject.SetActive(e.isEnabled);
	}


	private float GetXRandom()
	{
		return RandomUtils.FloatRange(XRandom[0], XRandom[1]);
	}



	private float GetYRandom()
	{
		return RandomUtils.FloatRange(YRandom[0], YRandom[1]);
	}

    public void UpdateLocalPosition()
    {
		var position = new Vector3( GetXRandom(), GetYRandom(), transform.localPosition.z);
		transform.localPosition = position;
    }
}
