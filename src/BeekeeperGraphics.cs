/*
 * Shows the beekeeper broken or rebuilt, with the happy beehives only when rebuilt and the sad
 * ones otherwise. The animated fix starts the base zoom and runs the spin effect: its third
 * callback swaps sprites and beehives, and its second forces Rebuilded. The static fix does the
 * swap at once.
 */
using UnityEngine;

public class BeekeeperGraphics : ObjectGraphics
{
	[SerializeField]
	[Header("Sprites")]
	private GameObject m_broken;
	[SerializeField]
	private GameObject m_rebuilded;
	[Header("Effects")]
	[SerializeField]
	private SpinEffect2 m_spinEffect;
	[SerializeField]
	[Header("Beehives Hosts")]
	private GameObject m_sadBeehivesHost;
	[SerializeField]
	private GameObject m_happyBeehivesHost;

	private void OnDestroy()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Keeps exactly one of the two beehive hosts active.
	/// </summary>
	private void BeehivesUpdate(bool isHappy)
	{
		this.m_happyBeehivesHost.SetActive(isHappy);
		this.m_sadBeehivesHost.SetActive(!isHappy);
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
					State = new FsmState(FsmStateBeekeeper.Rebuilded)
				});
			}, delegate
			{
				this.m_broken.SetActive(false);
				this.m_rebuilded.SetActive(true);
				this.BeehivesUpdate(true);
			});
		}
		else
		{
			this.m_broken.SetActive(false);
			this.m_rebuilded.SetActive(true);
			this.BeehivesUpdate(true);
		}
	}

	public void SetGraphicsNotFixed()
	{
		this.m_broken.SetActive(true);
		this.m_rebuilded.SetActive(false);
		this.BeehivesUpdate(false);
	}
}
