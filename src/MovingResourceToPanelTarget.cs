/*
 * Holds a public last-target id and three public UnityAction callback slots for other components
 * to assign.
 */
using UnityEngine;
using UnityEngine.Events;

public class MovingResourceToPanelTarget : MonoBehaviour
{
    // Последний Id цели
    public int LastId = 0;

    public UnityAction CallbackFirstIntersection;
    public UnityAction CallbackLastIntersection;

    public UnityAction CallbackIntersection;

	public void Update () 
    {
	
	}
}
