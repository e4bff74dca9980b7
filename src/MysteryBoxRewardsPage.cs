using System;
using System.Collections.Generic;
using MysteryBox;
using UnityEngine;

/// <summary>
/// Shows pending mystery box prizes one at a time: the closed box first (unless the prize is given
/// directly), then the prize, which is paid when collected.
/// </summary>
public class MysteryBoxRewardsPage : UISingletonScreen<MysteryBoxRewardsPage>
{
    private class PendingPrize
    {
        public PrizeInstance Prize;
        public Action OnCollected;
        public bool SkipOpening;
        public AudioClip RevealSound;
    }

    public MysteryBoxRequest m_MysteryBoxRequest_VideoAd;

    [SerializeField]
    private GameObject m_BoxRoot;
    [SerializeField]
    private UISprite m_BoxSprite;
    [SerializeField]
    private UILabel m_BoxLabel;
    [SerializeField]
    private GameObject m_PrizeRoot;
    [SerializeField]
    private UISprite m_PrizeSprite;
    [SerializeField]
    private UILabel m_PrizeLabel;

    /// <summary>
    /// The front entry is the prize on screen; it stays queued until collected.
    /// </summary>
    private Queue<PendingPrize> m_Pending = new Queue<PendingPrize>();

    protected override string m_ScreenName
    {
        get { return "MysteryBoxRewardsPage"; }
    }

    /// <summary>
    /// lSkipOpening shows the prize at once, for prizes that are not drawn from a box.
    /// </summary>
    public void AddPendingMysteryBoxPrize(PrizeInstance lPrize, Action lOnCollected = null, bool lSkipOpening = false, AudioClip lRevealSound = null)
    {
        m_Pending.Enqueue(new PendingPrize { Prize = lPrize, OnCollected = lOnCollected, SkipOpening = lSkipOpening, RevealSound = lRevealSound });
    }

    public override void ShowMenu()
    {
        base.ShowMenu();
        // Prizes queued while the page is open wait until the ones ahead of them are collected.
        ShowCurrent();
    }

    public void OpenBoxCallback()
    {
        if (m_Pending.Count > 0)
        {
            // Peek, not Dequeue: the prize leaves the queue only when collected, so
            // CollectCallback pays the one shown.
            RevealPrize(m_Pending.Peek());
        }
    }

    /// <summary>
    /// Pays the shown prize and moves on to the next one, closing the page after the last.
    /// </summary>
    public void CollectCallback()
    {
        // Collecting with nothing pending only closes the page.
        if (m_Pending.Count == 0)
        {
            HideMenu();
            return;
        }
        PendingPrize lCollected = m_Pending.Dequeue();
        // Paid before OnCollected runs, so the callback sees the reward already given.
        MysteryBoxManager.Instance.RewardPrize(lCollected.Prize);
        if (lCollected.OnCollected != null)
        {
            lCollected.OnCollected();
        }
        if (m_Pending.Count > 0)
        {
            ShowCurrent();
        }
        else
        {
            HideMenu();
        }
    }

    private void ShowCurrent()
    {
        if (m_Pending.Count == 0)
        {
            return;
        }
        PendingPrize lCurrent = m_Pending.Peek();
        if (lCurrent.SkipOpening)
        {
            RevealPrize(lCurrent);
            return;
        }
        m_PrizeRoot.SetActive(false);
        m_BoxRoot.SetActive(true);
        // Without box UI data the previous box's sprite and label stay on screen.
        if (lCurrent.Prize.boxUIData != null)
        {
            SingletonMonoBehaviour<UI>.Instance.SetSprite(m_BoxSprite, lCurrent.Prize.boxUIData.spriteName);
            m_BoxLabel.text = LocalisationManager.Instance.GetLocalisation(lCurrent.Prize.boxUIData.localisedNameSingular);
        }
    }

    private void RevealPrize(PendingPrize lCurrent)
    {
        m_BoxRoot.SetActive(false);
        m_PrizeRoot.SetActive(true);
        PrizeInstance lPrize = lCurrent.Prize;
        if (lPrize.prizeUIData != null)
        {
            SingletonMonoBehaviour<UI>.Instance.SetSprite(m_PrizeSprite, lPrize.prizeUIData.atlasSprite);
        }
        // Quantity 1500 shows with group separators, such as "1,500", and the plural form of the
        // name is picked from the quantity.
        m_PrizeLabel.text = string.Format(LocalisationManager.Instance.GetLocalisation("MysteryBox_Prize"),
                                          string.Format("{0:n0}", lPrize.quantity),
                                          LocalisationManager.Instance.GetLocalisationPlural(lPrize.prizeData.localisedName, lPrize.quantity));
        if (lCurrent.RevealSound != null)
        {
            NGUITools.PlaySound(lCurrent.RevealSound, 1f, 1f);
        }
    }
}
