/*
 * Army FSM logic that hands graphics updates to ArmyGraphics and moves the cannoner dialogs along
 * with forced transitions. The chain runs CannonerBubble, then RobinQuestBubble, then
 * WantResources, with the map blocker released on that last step. ArmyGraphics calls
 * ShowCannonerBubble after its spawn timer.
 */
using UnityEngine;
using DG.Tweening;

public class ArmyLogic : ObjectLogicType1
{
	private ArmyGraphics m_armyGraphics;

	protected override void Start()
	{
		base.Start();
		this.m_armyGraphics = base.GetComponent<ArmyGraphics>();
	}

	public override void ChangeState(bool isLoading, FsmTransition transition)
	{
		// CurrentState is read before base.ChangeState runs. If the object is in WantResources and
		// stage ("15", 1) is completed, level 15-1 and its button are unlocked.
		if (this.m_fsmObject.CurrentState == FsmStateArmy.WantResources && LevelsController.Instance.IsStageCompleted("15", 1))
		{
			LevelsController.Instance.UnlockLevel("15-1");
			EventDispatcher.Instance.Raise(new UnlockLevelButtonEvent
			{
				LevelId = "15-1"
			});
		}
		base.ChangeState(isLoading, transition);
	}

	protected override void UpdateGraphics(FsmState newState, bool animated)
	{
		this.m_armyGraphics.UpdateGraphics(newState, animated);
	}

	public override void OnWantResourcesCancel()
	{
		base.OnWantResourcesCancel();
	}

	public void ShowCannonerBubble()
	{
		EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
		{
			State = new FsmState(FsmStateArmy.CannonerBubble)
		});
	}

	public void OnCloseCannonerBubble()
	{
		EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
		{
			State = new FsmState(FsmStateArmy.RobinQuestBubble)
		});
	}

	public void OnRobinQuestBubbleCancel()
	{
		EventDispatcher.Instance.Raise(new MapBlockerReleasedEvent());
		EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
		{
			State = new FsmState(FsmStateArmy.WantResources)
		});
	}
}
