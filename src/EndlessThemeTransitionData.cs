using System;

/// <summary>
/// The tunnels between themes: their theme context, effects and how far the track turns in them.
/// </summary>
[Serializable]
public class EndlessThemeTransitionData
{
	public ResourceMan.Context themeContext = new ResourceMan.Context();
	public string effectsName;
	public float curveBendXZMin;
	public float curveBendXZMax;
}
