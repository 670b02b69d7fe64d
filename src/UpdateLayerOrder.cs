/*
 * Defines a component whose Start and Update do nothing when run.
 */
using UnityEngine;

public class UpdateLayerOrder : MonoBehaviour
{
	void Start ()
    {
	    
	}
	
	void Update ()
    {
	    
	}
}
