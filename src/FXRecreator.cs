/*
 * Spawns copies of a target prefab using this object's local position, scale and rotation. One
 * copy is made when enabled; unless one-shot, another follows each time the accumulated frame time
 * reaches the duration.
 */
using UnityEngine;

public class FXRecreator : MonoBehaviour
{
	[SerializeField]
	private bool isOneShot;

	[SerializeField]
	private Transform targetObject;
    
    [SerializeField]
	private float durationTime = 1f;
    
    private float currentTime;

	public bool IsOneShot
	{
		get
		{
			return this.isOneShot;
		}

		set
		{
			this.isOneShot = value;
		}
	}

	public Transform TargetObject
	{
		get
		{
			return this.targetObject;
		}

		set
		{
			this.targetObject = value;
		}
	}

	public float DurationTime
	{
		get
		{
			return this.durationTime;
		}

		set
		{
			this.durationTime = value;
		}
	}

	protected virtual void OnEnable()
	{
		this.currentTime = 0;

		Recreate();
	}

	protected virtual void Update()
	{
		if (isOneShot)
		{
			return;
		}

		// A duration of 0 or less never enters this branch, so only the copy made on enable
		// appears.
		if (this.currentTime < this.durationTime)
        {
            this.currentTime += Time.deltaTime;

			if (this.currentTime >= this.durationTime)
			{
				Recreate();

                // The timer restarts at 0, so with a duration of 1 at 60 fps a copy appears about
                // every 60 frames.
                this.currentTime = 0;
            }
        }
    }

	protected virtual void Recreate()
	{
		// Without a target nothing is spawned, either on enable or on the timer.
		if (this.targetObject == null)
		{
			return;
		}

		Transform newInstance = (Transform)Instantiate(this.targetObject);

		// The copy has no parent, so these local values act as world values.
		newInstance.localPosition = this.transform.localPosition;

		newInstance.localScale = this.transform.localScale;

		newInstance.localRotation = this.transform.localRotation;
	}
}
