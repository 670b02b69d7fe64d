/*
 * Applies a dialog button definition to a button. Initialize sets the loader's background sprite
 * path from the button type, then writes the label text.
 */
using UnityEngine;
using System;
using UnityEngine.Assertions;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using Config;

public class ButtonScript : MonoBehaviour
{
	[SerializeField]
	Text m_text;

	public Button Button;

	[SerializeField]
	private ButtonLoader m_buttonLoader;

	/// <summary>
	/// None keeps whatever sprite the loader already has. A value outside the three handled cases
	/// throws.
	/// </summary>
	void UpdateButtonType(DialogButtonType type)
	{
		switch (type)
		{
			case DialogButtonType.None:
				break;
			case DialogButtonType.Orange:
				m_buttonLoader.SourceImage = "Dialog/btnOrange";
				break;
			case DialogButtonType.Blue:
				m_buttonLoader.SourceImage = "Dialog/btnBlue";
				break;
			default:
				throw new ArgumentOutOfRangeException("type", type, null);
		}
	}

	public void UpdateText(string text)
	{
		m_text.text = text;
	}

	public void Initialize(DialogButtonDef e)
	{
		UpdateButtonType(e.ButtonType);
		UpdateText(e.Text);
	}
}
