/*
 * Fluent extension methods that register or clear a dialog's event callbacks and return the same
 * dialog, typed as its concrete class, so calls can chain.
 */
using UnityEngine;
using UnityEngine.Events;

public static class DialogBaseHelper
{
	public static T AddCallbackOnEvent<T>(this T type, DialogState state, UnityAction callback) where T : DialogBase
	{
		type.SetCallbackOnEvent(state, callback);
		return type;
	}

	public static T RemoveCallbackAnEvent<T>(this T type, DialogState state) where T : DialogBase
	{
		type.RemoveAllCallbackAnEvent(state);
		return type;
	}
}
