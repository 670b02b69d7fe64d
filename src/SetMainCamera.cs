/*
 * In Start, points this object's Canvas, if there is one, at the main camera.
 */
using UnityEngine;
 
public class SetMainCamera : MonoBehaviour
{
	void Start()
	{
		Canvas canvas = GetComponent<Canvas>();
		if (canvas)
		{
			canvas.worldCamera = Camera.main;
		}
	}
}
