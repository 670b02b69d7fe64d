/*
 * Counts MoveMadeEvent events, skipping pieces placed from levitation, and shows "Moves: n"; the
 * listener lives from Start until OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrentMoveLbl : MonoBehaviour
{
	private int m_moves = 0;
	private Text m_text;

	void Start()
	{
		EventDispatcher.Instance.AddListener<MoveMadeEvent>(OnMoveMadeEvent);
		this.m_text = GetComponent<Text>();
	}

	private void OnMoveMadeEvent(MoveMadeEvent e)
	{
		if (e.PiecePlacedFromLevitation)
		{
			return;
		}
		this.m_moves++;
		this.m_text.text = "Moves: " + this.m_moves;
	}

	private void OnDestroy()
	{
		EventDispatcher.Instance.RemoveListener<MoveMadeEvent>(OnMoveMadeEvent);
	}
}
