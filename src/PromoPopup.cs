/// <summary>
/// The shop's starter pack promotion popup; its behaviour comes from the base.
/// </summary>
public class PromoPopup : UIScreen
{
}
