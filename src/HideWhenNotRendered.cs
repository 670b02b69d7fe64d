/*
 * Turns an Image off while its rectangle lies wholly outside the main camera's view, and back on
 * when any part is inside. The camera rectangle and image size are captured once in Start, so
 * later camera moves or resizes are not seen; only the image position is read each frame.
 */
using System;
using UnityEngine;
 
public class HideWhenNotRendered : MonoBehaviour
{
	private UnityEngine.UI.Image m_image;
	
	private Vector2 m_imageSize;
	
	private Rect m_cameraRect;
	
	private void Start()
	{
		m_image = GetComponent<UnityEngine.UI.Image>();      
		m_imageSize = m_image.rectTransform.sizeDelta;

        Vector2 camSize = CameraUtils.CameraSizeInPoints();
		Vector2 camPos = (Vector2)Camera.main.transform.position;
		m_cameraRect =  new Rect(camPos.x  - camSize.x / 2, camPos.y  - camSize.y / 2 , camSize.x, camSize.y);        
		m_imageSize = m_image.rectTransform.sizeDelta;
	}
	
    private void Update()
	{
        // Shifts the world position by size times anchorMin to get the lower-left corner. For
        // example, position (100, 50), size (40, 20) and anchorMin (0.5, 0.5) give a rect from
        // (80, 40) to (120, 60).
        Rect imageRect = new Rect(m_image.gameObject.transform.position.x - m_imageSize.x * m_image.rectTransform.anchorMin.x,
              m_image.gameObject.transform.position.y - m_imageSize.y * m_image.rectTransform.anchorMin.y,
			m_imageSize.x, m_imageSize.y);
		Vector2 leftBottomCorner = new Vector2(imageRect.xMin, imageRect.yMin);
		Vector2 RightBottomCorner = new Vector2(imageRect.xMax, imageRect.yMin);
		Vector2 LeftTopCorner = new Vector2(imageRect.xMin, imageRect.yMax);
		Vector2 RightTopCorner = new Vector2(imageRect.xMax, imageRect.yMax);

		m_image.enabled = (m_cameraRect.Contains(leftBottomCorner)
				|| m_cameraRect.Contains(RightBottomCorner)
				|| m_cameraRect.Contains(LeftTopCorner)
				|| m_cameraRect.Contains(RightTopCorner)
				|| m_cameraRect.Overlaps(imageRect));
	}
}
