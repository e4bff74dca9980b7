using System;
using BrivaRo.Adverts;

/// <summary>
/// The game's adverts, one placement per sector, shown through the advert service.
/// </summary>
public class MiderelAdverts : SingletonMonoBehaviour<MiderelAdverts>
{
    public enum AdSector
    {
        SAVE_ME,
        MENU_OFFERS
    }

    private bool m_IsTakeoverAdActive;

    /// <summary>
    /// True while a full-screen advert covers the game.
    /// </summary>
    public bool isTakeoverAdActive
    {
        get { return m_IsTakeoverAdActive; }
    }

    public bool IsAdSectorAvailable(AdSector pSector)
    {
        return AdvertService.IsAdvertAvailable(pSector.ToString());
    }

    /// <summary>
    /// pOnResult may be called more than once: SHOWING when the advert covers the game, then its outcome.
    /// </summary>
    public void DisplayAdvert(AdSector pSector, Action<AdvertDisplayResult> pOnResult)
    {
        AdvertService.DisplayAdvert(pSector.ToString(), (AdvertDisplayResult lResult) =>
        {
            m_IsTakeoverAdActive = lResult == AdvertDisplayResult.SHOWING;
            if (pOnResult != null)
            {
                pOnResult(lResult);
            }
        });
    }
}
