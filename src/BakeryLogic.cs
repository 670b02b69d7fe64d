/*
 * Bakery logic that reacts to rebuilding after the base state change. It checks the conditions for
 * the orphans object going from BakerWantResources to BakerHasResources. If they hold it moves on
 * to WaitForGrab; otherwise it forces Disabled and releases the blocker.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class BakeryLogic : ObjectLogicType2
{
	public override void ChangeState(bool isLoading, FsmTransition transition)
	{
		base.ChangeState(isLoading, transition);
		// Only live transitions act here; while loading, both branches are skipped.
		if (!isLoading && (transition.StateTo == FsmStateBakery2.Rebuilding || transition.StateTo == FsmStateBakery2.Rebuilded))
		{
			this.ProcessRebuildState();
		}
		else if (!isLoading && transition.StateTo == FsmStateBakery2.Disabled)
		{
			this.ReleaseBlocker();
		}
	}

	public void ProcessRebuildState()
	{
		if (!FsmController.Instance.CheckTransitionConditions(new FsmState(FsmStateOrphans.BakerWantResources), new FsmState(FsmStateOrphans.BakerHasResources)))
		{
			EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
			{
				State = this.m_stateDisabled
			});
			this.ReleaseBlocker();
		}
		else
		{
			EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
			{
				State = new FsmState(FsmStateBakery2.WaitForGrab)
			});
		}
	}

	/// <summary>
	/// Empty override, so the base reaction to cancelling the rebuilt dialog does not run.
	/// </summary>
	public override void OnRebuildedDlgCancel()
	{
	}

	protected override void Start()
	{
		base.Start();
		this.m_statesWithFixedGraphics.Add(new FsmState(FsmStateBakery2.WaitForGrab));
	}
}
