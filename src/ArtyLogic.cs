/*
 * Cannon logic that redraws ArtyGraphics only when the graphics state actually changes. It handles
 * two dialog outcomes: confirming fire forces Rebuilding, and finishing the final conversation
 * forces Disabled and releases the blocker.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Sellevo.Core;
using DG.Tweening;

public class ArtyLogic : ObjectLogicType2
{
	protected override void UpdateGraphics(FsmState newState, bool animated)
	{
		if (this.m_currentGraphicsState != newState)
		{
			this.m_currentGraphicsState = newState;
			((ArtyGraphics)this.m_graphics).UpdateGraphics(newState, animated);
		}
	}

	public void OnDialogReadyToFireOk()
	{
		EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
		{
			State = new FsmState(FsmStateCannon.Rebuilding)
		});
	}

	public void OnFinalConversationCompleted()
	{
		EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
		{
			State = new FsmState(FsmStateCannon.Disabled)
		});
		this.ReleaseBlocker();
	}
}
