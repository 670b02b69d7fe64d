/// <summary>
/// Bear logic whose cancel of the want-resources dialog depends on whether the Apiary FSM object is
/// already Rebuilded.
/// </summary>
public class BearLogic : ObjectLogicType1
{
	public override void OnWantResourcesCancel()
	{
		bool apiaryRebuilt = FsmController.Instance.GetFsmObject("Apiary").CurrentState == FsmStateApiary.Rebuilded;
		// From QuestBubble, a rebuilt apiary leads to QuestBober. Without one it leads to
		// QuestBoberNoApiary and refreshes the bubble and quest button. Any other state highlights
		// its levels, as closing the no-apiary dialog also does.
		if (this.m_fsmObject.CurrentState == this.m_stateQuestBubble && apiaryRebuilt)
		{
			EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
			{
				State = this.m_stateQuestBober
			});
		}
		else if (this.m_fsmObject.CurrentState == this.m_stateQuestBubble && !apiaryRebuilt)
		{
			EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
			{
				State = new FsmState(FsmStateBear.QuestBoberNoApiary)
			});
			this.UpdateTargetBubleStateIfExists();
			this.UpdateMapObjectQuestButtonIfExists();
		}
		else
		{
			this.HighlightLevelsForCurrentStateIfExists(true, false);
		}
	}

	public void OnBoberNoApiaryClosed()
	{
		this.HighlightLevelsForCurrentStateIfExists(true, false);
	}
}
