/*
 * Each frame, while a target is assigned, sets this object's local scale to the target's local
 * scale times a serialized ratio.
 */
using UnityEngine;
 
public class FollowGameObjectScale : MonoBehaviour
{
	[SerializeField]
	private Transform m_target;
	
	public Transform Target
	{
		get
		{
			return m_target;
		}
		
		set
		{
			m_target = value;
		}
	}
	
	[SerializeField]
	private float m_ratio = 1;
	
	private void Update()
	{
		if(m_target != null)
		{
			this.transform.localScale = m_target.localScale * m_ratio;
		}
	}
}
