/*
 * Once in Start, sizes the RectTransform to the camera's size in points. By default it also moves
 * the object so its position sits at half that size, e.g. (960, 540) for 1920 by 1080.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class SetRectTransformSizeToScreenSize : MonoBehaviour
{
    [SerializeField]
    private bool m_alsoCenterTransform = true;
	
	void Start()
	{
		RectTransform rectTransform = GetComponent<RectTransform>();
        rectTransform.sizeDelta = CameraUtils.CameraSizeInPoints();

        if (m_alsoCenterTransform)
        {
            transform.position = new Vector3(rectTransform.sizeDelta.x / 2, rectTransform.sizeDelta.y / 2, transform.position.z);
        }
    }
	
	void OnDestroy()
	{
		
	}
	
	void Update()
	{
		
	}
}
