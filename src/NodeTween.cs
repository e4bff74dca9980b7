/*
 * Animates the local position, Euler rotation or scale of its transform between vectors set in the
 * inspector. Open and Close copy the matching from, to, delay and duration into the working
 * fields, apply the start value at once and enable the component. Update then waits out the delay,
 * interpolates, and on reaching the duration snaps to the target and disables itself.
 */
using UnityEngine;

public class NodeTween : MonoBehaviour
{

	public enum eNodeTweenType
	{
		Position = 0,
		Rotation = 1,
		Scale	 = 2
	}

	public eNodeTweenType	m_NodeTweenType;
	
	[Header("~ Open ~")]
	public Vector3		m_Open_From;
	public Vector3		m_Open_To;
	public float		m_Open_Delay;
	public float		m_Open_Time;
	public AnimationCurve	m_Open_Curve;
	[Header("~ Close ~")]
	public Vector3		m_Close_From;
	public Vector3		m_Close_To;
	public float		m_Close_Delay;
	public float		m_Close_Time;
	public AnimationCurve	m_Close_Curve;
	public bool		m_Close_Deactivate;
	
	
	private Vector3		m_From;
	private Vector3		m_To;
	private Vector3		m_Result;
	private float		m_CompleteTime;
	private float		m_CurrentTime;
	private float		m_DelayTime;
	private bool		m_Deactivate;

	void Awake()
	{
		// Stays idle until Open or Close enables it.
		enabled = false;
	}

	void Update()
	{
	
		m_DelayTime -= Time.deltaTime;
	
		if(m_DelayTime <= 0.0f)
		{

			m_DelayTime = 0.0f;
			m_CurrentTime += Time.deltaTime;		
		
			// Lerp clamps its factor to 0..1; e.g. a 0.5 s duration at 0.25 s elapsed gives the
			// midpoint.
			m_Result = Vector3.Lerp(m_From, m_To, (1.0f / m_CompleteTime) * m_CurrentTime);
		
			if(m_CurrentTime >= m_CompleteTime)
			{
		
				m_Result = m_To;
				enabled = false;
			
				// Only Close can set this, so an Open tween never hides the object.
				if(m_Deactivate)
					gameObject.SetActive(false);

			}		

			//Apply
			DoResult();
		}
	
	}
	
	public void Open()
	{

		m_Result = m_From = m_Open_From;
		m_To		      = m_Open_To;
		m_CurrentTime  = 0.0f;
		m_CompleteTime = m_Open_Time;
		m_DelayTime	   = m_Open_Delay;
		m_Deactivate = false;
		enabled	   = true;		
		
		DoResult();
		
	}


	public void Close()
	{

		m_Result = m_From = m_Close_From;
		m_To		      = m_Close_To;
		m_CurrentTime  = 0.0f;
		m_CompleteTime = m_Close_Time;		
		m_DelayTime	   = m_Close_Delay;		
		m_Deactivate = m_Close_Deactivate;
		
		enabled	   = true;		

		DoResult();
	
	}
	

	void DoResult()
	{
		switch(m_NodeTweenType)
		{
			case eNodeTweenType.Position: transform.localPosition = m_Result;break;
			// Euler angles are interpolated per component, then converted.
			case eNodeTweenType.Rotation: transform.localRotation = Quaternion.Euler(m_Result);break;
			case eNodeTweenType.Scale:	  transform.localScale	  = m_Result;break;
		}
	}

}
