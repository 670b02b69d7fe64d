/*
 * Pushes the inspector's flash color and amount into the Image's material shader properties every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorFlashingImage : MonoBehaviour
{
	private Image m_image;
	[SerializeField]
	private Color m_flashColor = Color.white;
	[SerializeField, Range(0.0f, 1.0f)]
	private float m_flashAmount;

	private void Start()
	{
		m_image = GetComponent<Image>();

		// Copies the material so these values reach only this Image, not other Images sharing the
		// original.
		m_image.material = Instantiate(m_image.material);
	}

	private void Update()
	{
		if(m_image == null)
		{
			return;
		}

		m_image.material.SetFloat("_FlashAmount", m_flashAmount);
		m_image.material.SetColor("_FlashColor", m_flashColor);
	}
}
