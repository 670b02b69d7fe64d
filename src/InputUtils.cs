/*
 * Wraps Unity's touches into TouchInfo objects that also carry where each finger started and how
 * long it has stayed in its current phase. Per-finger data lives in a static dictionary keyed by
 * fingerId and is advanced at most once per frame, so several callers in the same frame see the
 * same values. Touches and ForeachTouch both go through ProcessTouches, which hands each touch to
 * a callback.
 */
using UnityEngine;
using System.Collections.Generic;
 
public static class InputUtils
{
	public enum TouchDirection
	{
		Left,
            Right,
            Top,
            Bottom
	}
	public delegate void OnTouch(TouchInfo touch);
	
	public class TouchAdditional
	{
		public Vector2 StartPosition;
		
		public float PhaseTime;
		
		public TouchPhase LastPhase;
	}
	
	public class TouchInfo
	{
		public Vector2 Position;
		
		public TouchPhase Phase;
		
		public int FingerId;
		
		public Vector2 DeltaPosition;
		
		public Vector2 StartPosition;
		
		public float PhaseTime;
		
		public float Distance { get { return Vector2.Distance(StartPosition, Position); } }
		
		/// <summary>
		/// Gives the angle from the start to the current position in degrees, from -180 to 180,
		/// with 0 pointing right and 90 pointing up. A purely vertical move returns ±90 directly,
		/// and no movement at all gives -90.
		/// </summary>
		public float Angle 
		{
			get 
			{
				float secondArg = this.Position.x - this.StartPosition.x;
				float firstArg = this.Position.y - this.StartPosition.y;
				if (secondArg == 0.0f)
				{
					return firstArg>0.0f? 90: -90;
				}
				return Mathf.Atan2(firstArg, secondArg) * Mathf.Rad2Deg;
			}
		}
		
		public Vector2 TotalDeltaPosition 
		{
			get 
			{ 
				return this.Position - this.StartPosition;
			}
		}

		/// <summary>
		/// Angles of exactly ±45 or ±135 fall through to Left, as does anything beyond ±135. For
		/// example, a move of (1, 1) gives 45 and so Left.
		/// </summary>
		public TouchDirection Direction
		{
			get
			{
                float angle = Angle;
				if (angle > -45.0f && angle < 45.0f)
				{
					return TouchDirection.Right;
				}
				else if (angle > 45.0f && angle < 135.0f)
				{
					return TouchDirection.Top;
				}
				else if (angle < -45.0f && angle > -135.0f)
				{
					return TouchDirection.Bottom;
				}
                return TouchDirection.Left;
			}
		}

        public TouchInfo(Vector2 position, TouchPhase phase, int fingerId, Vector2 deltaPosition, Vector2 startPosition, float phaseTime)
        {
            Position = position;
            Phase = phase;
            FingerId = fingerId;
            DeltaPosition = deltaPosition;
            StartPosition = startPosition;
            PhaseTime = phaseTime;
        }
        
        public TouchInfo(Touch touch, TouchAdditional additional) :
                this(touch.position, touch.phase, touch.fingerId, touch.deltaPosition, additional.StartPosition, additional.PhaseTime)
		{
		}
	}
	
	/// <summary>
	/// Holds the frame in which touch data was last advanced; it keeps Time.deltaTime from being
	/// added twice in one frame.
	/// </summary>
	private static int _lastFrameCount;
	
	private static readonly Dictionary<int, TouchAdditional> _touchAdditionals = new Dictionary<int, TouchAdditional> ();
	
	/// <summary>
	/// A Began phase resets the start position and the timer. A repeated phase adds delta time, and
	/// any other phase change restarts the timer but keeps the start position. Entries are only
	/// ever added, so a reused fingerId keeps its old data until its next Began.
	/// </summary>
	private static void ProcessTouchAdditionals (int fingerId, TouchPhase phase, Vector2 position)
	{
		if (!_touchAdditionals.ContainsKey(fingerId)) 
		{
			_touchAdditionals.Add (fingerId, new TouchAdditional ());
		}
		if (phase == TouchPhase.Began) 
		{
			_touchAdditionals [fingerId].StartPosition = position;
			_touchAdditionals [fingerId].LastPhase = phase;
			_touchAdditionals [fingerId].PhaseTime = 0.0f;
		}
		else if (phase == _touchAdditionals [fingerId].LastPhase) 
		{
			_touchAdditionals [fingerId].PhaseTime += Time.deltaTime;
		} 
		else 
		{
			_touchAdditionals [fingerId].LastPhase = phase;
			_touchAdditionals [fingerId].PhaseTime = 0.0f;
		}
		
	}
	
	private static void ProcessTouches (OnTouch onTouch)
	{
		foreach (Touch touch in Input.touches)
		{
			// The stored frame is updated only after the loop, so the first call in a frame
			// advances every touch and later calls in that frame only read.
			if (_lastFrameCount != Time.frameCount)
			{
				ProcessTouchAdditionals (touch.fingerId, touch.phase, touch.position);
			}
			
			onTouch(new TouchInfo(touch, _touchAdditionals[touch.fingerId]));
		}
		
		_lastFrameCount = Time.frameCount;
	}

    public static void ForeachTouch(OnTouch onTouch)
    {
        ProcessTouches(onTouch);
    }

    public static TouchInfo[] Touches()
    {
        List<TouchInfo> touches = new List<TouchInfo>();
        ForeachTouch(touches.Add);

        return touches.ToArray();
    }
}
