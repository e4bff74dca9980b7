
/// <summary>
/// Wraps the EndlessThemeTransitionData given at construction and exposes its theme context,
/// effects name and XZ curve bend minimum and maximum as read-only properties that read the stored
/// data on every access.
/// </summary>
public class EndlessThemeTransition
{
    private EndlessThemeTransitionData data;

    public EndlessThemeTransition(EndlessThemeTransitionData pData)
    {
        data = pData;
    }

    public ResourceMan.Context themeContext => data.themeContext;

    public string effectsName => data.effectsName;

    public float curveBendXZMin => data.curveBendXZMin;

    public float curveBendXZMax => data.curveBendXZMax;
}
