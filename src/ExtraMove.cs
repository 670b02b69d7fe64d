/*
 * Behaviour whose Start and Update contain no code.
 */
using UnityEngine;

public class ExtraMove : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
