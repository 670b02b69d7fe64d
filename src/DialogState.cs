/*
 * Nine dialog steps numbered from zero, None being the default.
 */
using UnityEngine;

public enum DialogState
{
	None,
	Began,
	BeganWaiting,
	StartShowAnimation,
	EndShowAnimation,
	Displayed,
	StartHideAnimation,
	StartHideAnimationWaiting,
	EndHideAnimation
}
