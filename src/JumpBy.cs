using UnityEngine;
 
public class JumpBy : MonoBehaviour
{
	public float Height;
	public float Width;
	public float Duration;
	
	public bool StopOnGround;
	public float GroundPosition;
	
	private float stepX;
	private float elapsedTime;
	private float curvature;
	private Vector3 startPos;
	
	[SerializeField]
	public bool AutoStart;
	
	private bool m_isInProgress;
	
	private bool m_isInitialized;
	
	private void Start()
	{
		Init();
	}
	
	private void Init()
	{
		if(!m_isInitialized)
		{
			m_isInitialized = true;
			if (Width == 0)
			{
				Width = 0.00001f;
			}
			startPos = transform.position;
			stepX = Width / Duration;
            float x = Width / 2;
			// Makes y zero at both ends of the arc and Height at its middle. For example, Width 4
			// and Height 2 give x = 2 and curvature -0.5, so y(±2) = 0 and y(0) = 2.
			curvature = -Height / (x * x);
			m_isInProgress = AutoStart;
		}
	}
	
	private void Update()
	{	
		if(m_isInProgress)
		{
			elapsedTime += Time.deltaTime;
			// With b = 0 and c = elapsedTime this yields elapsedTime squared over Duration, so the
			// object speeds up along the arc instead of moving at a constant rate.
			float time = Ease(elapsedTime, 0, elapsedTime, Duration);
			float x =  stepX * time - Width / 2;
			float y = curvature * x * x + Height;
			transform.position = new Vector3(startPos.x + stepX * time, startPos.y + y, startPos.z);
			if(time > Duration && StopOnGround)
			{
				if(GroundPosition >= transform.position.y)
				{
					m_isInProgress = false;
					transform.position = new Vector3(transform.position.x, GroundPosition, transform.position.z);
				}
			}
		}
	}
	
	public void Run()
	{
		Init();
		elapsedTime = 0;
		startPos = transform.position;
		m_isInProgress = true;
	}
	
	public void Stop()
	{
        m_isInProgress = false;
	}
	
	private float Ease(float t, float b, float c, float d)
    {
        return b + c * t / d;
    }
}
