/*
 * Writes "L id-stage" for the current level into the Text once at Start, or "[debug]" without a
 * level.
 */
using UnityEngine;
using UnityEngine.UI;


public class CurrentLevelLbl : MonoBehaviour 
{
	void Start () 
	{
		if (GameManager.Instance.CurrentLevel != null)
			GetComponent<Text>().text = string.Format("L {0}-{1}", GameManager.Instance.CurrentLevel.Id, GameManager.Instance.CurrentStage);
		else
            GetComponent<Text>().text = "[debug]";
	}


}
