// Stands in for the advert service: what became of a request to show an advert.
namespace BrivaRo.Adverts
{
    public enum AdvertDisplayResult
    {
        SHOWING,
        COMPLETED,
        NOT_AVAILABLE
    }
}
