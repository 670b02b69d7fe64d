/*
 * Swaps the bear's broken and rebuilt sprites. The static path swaps them at once. The animated
 * path starts the base zoom and runs the spin effect: its third callback swaps the sprites and its
 * second forces the Rebuilded state.
 */
using UnityEngine;

public class BearGraphics : ObjectGraphics
{
	[SerializeField]
	[Header("Sprites")]
	private GameObject m_broken;
	[SerializeField]
	private GameObject m_rebuilded;
	[Header("Effects")]
	[SerializeField]
	private SpinEffect2 m_spinEffect;

	private void OnDestroy()
	{
	}

	private void Update()
	{
	}

	public void SetGraphicsFixed(bool animated)
	{
		if (animated)
		{
			base.StartZoom();
			this.m_spinEffect.Run(delegate
			{
			}, delegate
			{
				EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
				{
					State = new FsmState(FsmStateBear.Rebuilded)
				});
			}, delegate
			{
				this.m_broken.SetActive(false);
				this.m_rebuilded.SetActive(true);
			});
		}
		else
		{
			this.m_broken.SetActive(false);
			this.m_rebuilded.SetActive(true);
		}
	}

	public void SetGraphicsNotFixed()
	{
		this.m_broken.SetActive(true);
		this.m_rebuilded.SetActive(false);
	}
}
