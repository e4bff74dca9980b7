using System;
using UnityEngine;

/// <summary>
/// A prompt label that shows a text, for a set time or until hidden, and then calls back.
/// </summary>
public class FancyLabel : MonoBehaviour
{
	[SerializeField]
	private UILabel m_Label;

	private float m_TimeLeft;

	private Action m_OnHidden;

	/// <summary>
	/// With a duration above zero the label hides itself after that many seconds and then calls
	/// pOnHidden; with zero it stays until Hide.
	/// </summary>
	public void Show(string pText, float pDuration, Action pOnShown = null, Action pOnHidden = null)
	{
		m_Label.text = pText;
		m_TimeLeft = pDuration;
		m_OnHidden = pOnHidden;
		gameObject.SetActive(true);
		if (pOnShown != null)
		{
			pOnShown();
		}
	}

	public void Hide(Action pOnHidden = null)
	{
		if (pOnHidden != null)
		{
			m_OnHidden = pOnHidden;
		}
		HideImmediate();
	}

	/// <summary>
	/// Hides at once; a pending callback is still called.
	/// </summary>
	public void HideImmediate()
	{
		m_TimeLeft = 0f;
		gameObject.SetActive(false);
		Action lOnHidden = m_OnHidden;
		m_OnHidden = null;
		if (lOnHidden != null)
		{
			lOnHidden();
		}
	}

	private void Update()
	{
		if (m_TimeLeft > 0f)
		{
			m_TimeLeft -= Time.deltaTime;
			if (m_TimeLeft <= 0f)
			{
				HideImmediate();
			}
		}
	}
}
