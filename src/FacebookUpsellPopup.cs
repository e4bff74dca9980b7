/// <summary>
/// Explains what connecting to Facebook gives; behaviour comes from the base.
/// </summary>
public class FacebookUpsellPopup : UISingletonScreen<FacebookUpsellPopup>
{
    protected override string m_ScreenName
    {
        get { return "FacebookUpsellPopup"; }
    }
}
