/*
 * Each frame, in edit and play mode, caps the LayoutElement's preferred width and height at the
 * serialized maxima once the RectTransform's current size exceeds them. A maximum of 0 or less
 * turns off that axis.
 */
using UnityEngine;
using UnityEngine.UI;
 
[ExecuteInEditMode]
[RequireComponent(typeof(LayoutElement))]
[RequireComponent(typeof(RectTransform))]
public class LimitMaxSizeForLayoutElement :  MonoBehaviour
{
	private LayoutElement m_layoutElement;
	
	private RectTransform m_rectTransform;
	
	[SerializeField]
	private float m_maxHeight;
	
	[SerializeField]
	private float m_maxWitdh;
	
	void Start()
	{
		m_layoutElement = GetComponent<LayoutElement>();
		m_rectTransform = GetComponent<RectTransform>();
		DoIt();
	}
	
	void OnDestroy()
	{
		
	}
	
	void Update()
	{
		DoIt();
	}
	
	private void DoIt()
	{
		if(m_rectTransform == null || m_layoutElement == null)
		{
			return;
		}

        Vector2 size = m_rectTransform.sizeDelta;
		// The preferred size is only ever lowered here, never restored when the size falls back
		// under the limit.
		if (m_maxWitdh > 0 && size.x > m_maxWitdh)
		{
			m_layoutElement.preferredWidth = m_maxWitdh;
		}
		if (m_maxHeight > 0 && size.y > m_maxHeight)
		{
			m_layoutElement.preferredHeight = m_maxHeight;
		}

	}
}
