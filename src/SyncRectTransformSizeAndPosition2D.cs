/*
 * Each frame, in edit and play mode, copies the target's size and x/y position onto this
 * RectTransform while keeping its own z.
 */
using UnityEngine;
 
[ExecuteInEditMode]
public class SyncRectTransformSizeAndPosition2D : MonoBehaviour
{
	[SerializeField]
	public RectTransform m_target;
	private RectTransform m_rectTransform;
	
	void Start()
	{
		m_rectTransform = GetComponent<RectTransform>();
	}
	
	void Update () 
	{
		if(m_target) 
		{
			m_rectTransform.sizeDelta = m_target.sizeDelta;
			transform.position = new Vector3(m_target.transform.position.x, m_target.transform.position.y, transform.position.z);
		}
	}
}
