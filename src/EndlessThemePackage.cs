using System;

/// <summary>
/// The themes of the endless run, the context every theme builds on and the tunnels between them.
/// </summary>
[Serializable]
public class EndlessThemePackage
{
	public ResourceMan.Context coreThemeContext = new ResourceMan.Context();
	public EndlessTheme[] themes = new EndlessTheme[0];
	public EndlessThemeTransitionData transitionData = new EndlessThemeTransitionData();

	[NonSerialized]
	private EndlessThemeTransition m_Transition;

	public EndlessThemeTransition transition
	{
		get
		{
			if (m_Transition == null)
			{
				m_Transition = new EndlessThemeTransition(transitionData);
			}
			return m_Transition;
		}
	}
}
