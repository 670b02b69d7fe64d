/*
 * Each call returns a new id from an incrementing counter, starting at ANIMATION_ID_1.
 */
using UnityEngine;
 
public static class UniqueAnimationId
{
	private static int s_id;
	
	public static string Get()
	{
		s_id++;
		return "ANIMATION_ID_" + s_id;
	}
}
