/*
 * Sets this object's CanvasScaler to scale from a 640x960 reference, choosing which axis to match
 * from the screen's aspect ratio.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CanvasRatioSelector : MonoBehaviour
{
	void Start()
	{
		CanvasScaler canvasScaler = GetComponent<CanvasScaler>();
		
		canvasScaler.referencePixelsPerUnit = 1f;

		canvasScaler.referenceResolution = new Vector2(640, 960);
		canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
		canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;

		float tmp = (float)Screen.height / (float)Screen.width;
		// A height/width ratio at or above 1.5 (the 640x960 shape) matches width: 1080x1920 gives
		// 1.78, so width is matched; 768x1024 gives 1.33, so height is matched.
		canvasScaler.matchWidthOrHeight = (tmp >= 1.5f) ? 0f : 1f;
	}
}
