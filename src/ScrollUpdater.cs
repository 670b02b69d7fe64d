/*
 * Pauses the target object while the user drags this element and resumes it when the drag ends, by
 * sending it Pause and Play messages.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollUpdater : MonoBehaviour, IEndDragHandler, IBeginDragHandler
{
	[SerializeField]
	private GameObject m_target;
	
	//--------------------------------------------------------------------------
	public void OnBeginDrag(PointerEventData eventData)
	{
		// SendMessage reaches every method named Pause on the target's components.
		m_target.SendMessage("Pause");
	}
	//--------------------------------------------------------------------------
	
	//--------------------------------------------------------------------------
	public void OnEndDrag(PointerEventData eventData)
	{
		m_target.SendMessage("Play");
	}
	//--------------------------------------------------------------------------
	
}
