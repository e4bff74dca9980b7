/// <summary>
/// A screen inside which sub-menu adverts may be held back.
/// </summary>
public interface ISubMenuInterstitialSpace
{
    bool BlockSubMenuAdverts { get; }
}
