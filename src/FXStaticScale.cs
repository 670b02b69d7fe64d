/*
 * Forces the object's local scale to the configured vector every frame, overriding other changes.
 */
using UnityEngine;

public class FXStaticScale : MonoBehaviour
{
	[SerializeField]
	private Vector3 scale;

	private Transform currentTransform;

	private void Awake()
	{
		this.currentTransform = this.transform;
	}

	private void Update()
	{
		this.currentTransform.localScale = this.scale;
	}
}
