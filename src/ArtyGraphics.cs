/*
 * Shows the cannon scene for each cannon FSM state. UpdateGraphics, called from ArtyLogic, toggles
 * the resting cannoner, cannoner, cannon and both Bratva hosts. An animated Rebuilding disables
 * input and fires the cannon and cannoner animators. ArtyKillBratvaTrigger forwards KillBratva,
 * ShowRainingMan and ShowFinalConversation here, and ShowFinalConversation re-enables input and
 * forces FinalDialog. Batch events relayer or hide the cannon host depending on whether the state
 * is ReadyForFire.
 */
using UnityEngine;
using Sellevo.Core;

public class ArtyGraphics : ObjectGraphics, IObjectGraphicsType2
{
	[SerializeField]
	private GameObject m_cannonerRestingHost;
	[SerializeField]
	private GameObject m_cannonerHost;
	[SerializeField]
	private GameObject m_cannonHost;
	[SerializeField]
	private GameObject m_bratvaLiveHost;
	[SerializeField]
	private GameObject m_bratvaDeadHost;
	[SerializeField]
	private GameObject m_rainingMan;
	[SerializeField]
	private ArtyLogic m_Logic;

	private void Awake()
	{
		this.SubscribeEvents();
	}

	private void OnDestroy()
	{
		this.UnSubscribeEvents();
	}

	private void SubscribeEvents()
	{
		EventDispatcher.Instance.AddListener<BatchStartEvent>(new SimpleEventDispatcher.EventDelegate<BatchStartEvent>(this.OnBatchStart), ListnerPriority.Normal);
		EventDispatcher.Instance.AddListener<BatchEndEvent>(new SimpleEventDispatcher.EventDelegate<BatchEndEvent>(this.OnBatchEnd), ListnerPriority.Normal);
	}

	private void UnSubscribeEvents()
	{
		EventDispatcher.Instance.RemoveListener<BatchStartEvent>(new SimpleEventDispatcher.EventDelegate<BatchStartEvent>(this.OnBatchStart), ListnerPriority.Normal);
		EventDispatcher.Instance.RemoveListener<BatchEndEvent>(new SimpleEventDispatcher.EventDelegate<BatchEndEvent>(this.OnBatchEnd), ListnerPriority.Normal);
	}

	private void OnBatchStart(BatchStartEvent e)
	{
		// In ReadyForFire every RectTransform under the cannon host is moved to layer 5 for the
		// batch.
		if (this.m_Logic.GetCurrFsmState() == FsmStateCannon.ReadyForFire)
		{
			RectTransform[] componentsInChildren = this.m_cannonHost.GetComponentsInChildren<RectTransform>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				RectTransform rectTransform = componentsInChildren[i];
				rectTransform.gameObject.layer = 5;
			}
		}
	}

	private void OnBatchEnd(BatchEndEvent e)
	{
		// In any other state the cannon host is hidden once the batch ends.
		if (this.m_Logic.GetCurrFsmState() != FsmStateCannon.ReadyForFire)
		{
			this.m_cannonHost.SetActive(false);
		}
	}

	public void SetGraphicsFixed(FsmState state, bool animated)
	{
	}

	public void SetGraphicsBroken(FsmState state, bool animated)
	{
	}

	public void ShowEffects()
	{
	}

	public void UpdateGraphics(FsmState newState, bool animated)
	{
		int i = newState.ToEnumInt();
		if (newState == FsmStateCannon.Hi)
		{
			// In Hi the resting cannoner appears only once stage ("15", 1) is completed.
			bool active = LevelsController.Instance.IsStageCompleted("15", 1);
			this.m_cannonerRestingHost.SetActive(active);
			this.m_cannonHost.SetActive(true);
			this.m_cannonerHost.SetActive(false);
		}
		else if (newState == FsmStateCannon.QuestBubble || newState == FsmStateCannon.QuestBober || newState == FsmStateCannon.WaitForQuest || newState == FsmStateCannon.ReadyForFire)
		{
			this.m_cannonerRestingHost.SetActive(false);
			this.m_cannonHost.SetActive(true);
			this.m_cannonerHost.SetActive(true);
		}
		else if (newState == FsmStateCannon.Rebuilding)
		{
			this.m_cannonerRestingHost.SetActive(false);
			this.m_cannonHost.SetActive(true);
			this.m_cannonerHost.SetActive(true);
			if (animated)
			{
				// Input stays off until ShowFinalConversation turns it back on.
				InputController.Instance.InputEnabled = false;
				this.m_cannonHost.GetComponent<Animator>().SetTrigger("Fire");
				this.m_cannonerHost.GetComponent<Animator>().SetTrigger("Fire");
			}
		}
		else if (newState == FsmStateCannon.Disabled && !animated)
		{
			// Only a loaded Disabled state sets the hosts here; an animated Disabled keeps
			// whatever the firing sequence left.
			this.m_cannonerRestingHost.SetActive(true);
			this.m_cannonHost.SetActive(true);
			this.m_cannonerHost.SetActive(false);
		}
		// Ordinals below 5 show the live Bratva. From 6 up both hosts are hidden only when
		// loading, so after firing the dead host set by KillBratva stays visible. Ordinal 5
		// changes neither host.
		if (i < 5)
		{
			this.m_bratvaDeadHost.SetActive(false);
			this.m_bratvaLiveHost.SetActive(true);
		}
		else if (i >= 6 && !animated)
		{
			this.m_bratvaDeadHost.SetActive(false);
			this.m_bratvaLiveHost.SetActive(false);
		}
	}

	public void KillBratva()
	{
		Sellevo.Core.Logger.Log("KillBratva triggered");
		this.m_bratvaDeadHost.SetActive(true);
		this.m_bratvaLiveHost.SetActive(false);
	}

	public void ShowFinalConversation()
	{
		InputController.Instance.InputEnabled = true;
		EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
		{
			State = new FsmState(FsmStateCannon.FinalDialog)
		});
	}

	public void ShowRainingMan()
	{
		this.m_rainingMan.SetActive(true);
		GameSoundManager.PlayСannonShotEffect();
		GameSoundManager.PlayArmyHitEffect();
	}
}
