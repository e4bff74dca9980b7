using System;
using System.Collections.Generic;

/// <summary>
/// Picks the loading hints, the LocalisationEnum keys Hint_0, Hint_1 ..., at random, never the
/// same one twice in a row.
/// </summary>
public class HintManager : SingletonMonoBehaviour<HintManager>
{
	private List<string> m_HintKeys;

	private int m_LastHint = -1;

	public string GetHint()
	{
		if (m_HintKeys == null)
		{
			m_HintKeys = new List<string>();
			foreach (string lKey in Enum.GetNames(typeof(LocalisationEnum)))
			{
				if (lKey.StartsWith("Hint_"))
				{
					m_HintKeys.Add(lKey);
				}
			}
		}
		int lHint = UnityEngine.Random.Range(0, m_HintKeys.Count);
		if (lHint == m_LastHint)
		{
			lHint = (lHint + 1) % m_HintKeys.Count;
		}
		m_LastHint = lHint;
		return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(m_HintKeys[lHint]);
	}
}
