using UnityEngine;

/// <summary>
/// Marks a string field as a localisation key; keys are looked up with the prefix in front.
/// </summary>
public class UILocalisationAttribute : PropertyAttribute
{
	public string m_Prefix;

	public UILocalisationAttribute(string pPrefix = null)
	{
		m_Prefix = pPrefix;
	}
}
