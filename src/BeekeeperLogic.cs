/*
 * Beekeeper FSM logic that manages its own graphics. ChangeState picks the target state, redraws
 * BeekeeperGraphics (animated unless loading), completes the transition only when live, and
 * refreshes the target bubble. Dialog handlers force QuestBober or Rebuilding, highlight levels,
 * or release the map blocker.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class BeekeeperLogic : MapFsmObject
{
	private BeekeeperGraphics m_graphics;

	private void Start()
	{
		this.m_graphics = base.GetComponent<BeekeeperGraphics>();
	}

	private void Update()
	{
	}

	public override void ChangeState(bool isLoading, FsmTransition transition)
	{
		// A null transition falls back to the current state.
		FsmState newState = (!(transition != null)) ? this.m_fsmObject.CurrentState : transition.StateTo;
		this.UpdateGraphics(newState, !isLoading);
		if (!isLoading)
		{
			this.CompleteTransition(transition);
		}
		this.UpdateTargetBubleStateIfExists();
	}

	private void UpdateGraphics(FsmState newState, bool animated)
	{
		// Redraws only when the state differs from the last one drawn, so repeated calls with the
		// same state do nothing.
		if (this.m_currentGraphicsState != newState)
		{
			this.m_currentGraphicsState = newState;
			int i = this.m_currentGraphicsState.ToEnumInt();
			// Ordinals 5 and up draw the rebuilt look. The spin runs only for an animated
			// Rebuilding, so later states, loaded or live, appear fixed at once.
			if (i >= 5)
			{
				bool animated2 = animated && newState == FsmStateBeekeeper.Rebuilding;
				this.m_graphics.SetGraphicsFixed(animated2);
			}
			else
			{
				this.m_graphics.SetGraphicsNotFixed();
			}
		}
	}

	public void OnWantResourcesCancel()
	{
		if (this.m_fsmObject.CurrentState == FsmStateBeekeeper.QuestBubble)
		{
			EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
			{
				State = new FsmState(FsmStateBeekeeper.QuestBober)
			});
		}
		else
		{
			this.HighlightLevelsForCurrentStateIfExists(true, false);
		}
	}

	public void OnWantResourcesOk()
	{
		EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
		{
			State = new FsmState(FsmStateBeekeeper.Rebuilding)
		});
	}

	public void OnRebuildedDlgCancel()
	{
		EventDispatcher.Instance.Raise(new MapBlockerReleasedEvent());
	}

	public void OnDebugReset()
	{
		// Puts the object back to HasResourses and redraws statically. It also sets the SpecialBee
		// currency to 150 before stepping the FSM.
		FsmController.Instance.SetStateForObject(this.m_fsmObject, new FsmState(FsmStateBeekeeper.HasResourses));
		this.UpdateGraphics(new FsmState(FsmStateBeekeeper.HasResourses), false);
		Config.UserManager.Instance.SetValue<ObscuredInt>(CurrencyType.SpecialBee.ToString(), 150);
		FsmController.Instance.Step();
	}
}
