/*
 * Shows the first pack's countdown and opens the shop on click. It removes itself when that pack
 * is inactive or its timer has ended.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarterPackButton : MonoBehaviour {
	[SerializeField]
	Text m_timerLabel;
	
	StarterPackTimer m_timer;
	
	void Awake() {
		var gameData = GameData.Instanse;
		
		if( !gameData.Packs[0].IsActive )
		{
			Destroy(gameObject);
			return;
		}
		
		m_timer = new StarterPackTimer(gameData.Packs[0].Delay);
		
		CheckRemove();
	}
	
	void Update() {
		// Null when Awake destroyed the button for an inactive pack, since Destroy only takes
		// effect later.
		if(m_timer == null)
			return;
		
		CheckRemove();
		
		m_timerLabel.text = m_timer.Time;
	}
	
	public void OnClick()
	{
		DialogShop.CreateAndShow(ShopType.All, false);
	}
	
	void CheckRemove()
	{
		if(m_timer.IsActive())
			return;
		
		Destroy(gameObject);
	}
}
