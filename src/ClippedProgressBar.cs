using UnityEngine;

/// <summary>
/// Progress bar whose fill sprite is clipped to the value. SetValue moves the shown value towards
/// the target at m_Speed per second, after an optional delay; assigning value sets it at once.
/// </summary>
public class ClippedProgressBar : MonoBehaviour
{
	[SerializeField]
	private UISprite m_Fill;

	[SerializeField]
	private float m_Speed = 1f;

	private float m_Value;

	private float m_Target;

	private float m_Delay;

	public float value
	{
		get { return m_Value; }
		set
		{
			m_Value = m_Target = Mathf.Clamp01(value);
			m_Delay = 0f;
			Apply();
		}
	}

	public void SetValue(float pTarget, float pDelay = 0f)
	{
		m_Target = Mathf.Clamp01(pTarget);
		m_Delay = pDelay;
	}

	public void ForceAnimationEnd()
	{
		value = m_Target;
	}

	private void Update()
	{
		if (m_Delay > 0f)
		{
			m_Delay -= Time.unscaledDeltaTime;
			return;
		}
		if (m_Value != m_Target)
		{
			m_Value = Mathf.MoveTowards(m_Value, m_Target, m_Speed * Time.unscaledDeltaTime);
			Apply();
		}
	}

	private void Apply()
	{
		if (m_Fill != null)
		{
			m_Fill.fillAmount = m_Value;
		}
	}
}
