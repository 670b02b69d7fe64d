/*
 * Forwards KIllBratva, ShowFinalConversation and ShowRainingMan calls to the linked ArtyGraphics.
 */
using UnityEngine;

public class ArtyKillBratvaTrigger : MonoBehaviour
{
	[SerializeField]
	private ArtyGraphics m_graphics;

	public void KIllBratva()
	{
		this.m_graphics.KillBratva();
	}

	public void ShowFinalConversation()
	{
		this.m_graphics.ShowFinalConversation();
	}

	public void ShowRainingMan()
	{
		this.m_graphics.ShowRainingMan();
	}
}
