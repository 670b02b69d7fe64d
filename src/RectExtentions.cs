/*
 * True when both the min corner and the max corner of rect lie inside self.
 */
using UnityEngine;
 
public static class RectExtentions
{
    public static bool Contains(this Rect self,Rect rect)
    {
    	return self.Contains(new Vector2(rect.xMin, rect.yMin)) && self.Contains(new Vector2(rect.xMax, rect.yMax));
    }
}
