/*
 * Fills a store item panel with its name, descriptions, icon, price and an optional upgrade bar,
 * and toggles its buttons. Both Setup overloads pick gem or coin pricing from the item's first
 * cost entry. They then call SetItem, SetCost and SetUpgradeLevel in that order. Finally they hand
 * the primary button's UIButton to ShopMain for its buy sounds. The upgrade overload blanks the
 * short description and shows the bar, while the plain overload hides the bar and shows the short
 * description. Several setters skip references left unassigned in the inspector.
 */
using UnityEngine;
using EvneDor.MiderelTrollRace2.StoreItems;
using EvneDor.Store.Core;

public class ExpandableLayout : MonoBehaviour
{
    [Header("-= Item Labels =-")]
    [SerializeField] private UILabel m_NameLabel;
    [SerializeField] private UILabel m_ShortDescription;
    [SerializeField] private UILabel m_LongDescription;

    [Header("-= Item Icon + Cost =-")]
    [SerializeField] private UISprite m_IconSprite;
    [SerializeField] private UILabel m_IconCountLabel;
    [SerializeField] private PriceRewardLabel m_Cost;

    [Header("-= Upgrade Bar =-")]
    [SerializeField] private GameObject m_UpgradeBar;
    [SerializeField] private GameObject[] m_UpgradeSegments;

    [Header("-= Expanded Buttons =-")]
    [SerializeField] private GameObject m_PrimaryButton;
    [SerializeField] private UILabel m_PrimaryButtonLabel;
    [SerializeField] private UISprite m_PrimaryButtonColour;
    [SerializeField] private GameObject m_SecondaryButton;
    [SerializeField] private UILabel m_SecondaryButtonLabel;

    /// <summary>
    /// Setup for an ordinary purchasable item. A GemPackage as the first cost gives gem pricing,
    /// and any other first cost is read as a CoinPackage for a coin price.
    /// </summary>
    public void Setup(string lName, string lShortDesc, string lLongDesc, string lSpriteName, StoreItem lStoreItem)
    {
        PriceRewardLabel.PriceRewardType lPrice = PriceRewardLabel.PriceRewardType.Gems;
        int lPriceValue = 0;

        if(lStoreItem.Costs[0] is GemPackage)
        {
            lPrice = PriceRewardLabel.PriceRewardType.Gems;
            lPriceValue = ((lStoreItem.Costs[0] as GemPackage).decryptedGems);
        }
        else
        {
            lPrice = PriceRewardLabel.PriceRewardType.Coins;
            lPriceValue = ((lStoreItem.Costs[0]) as CoinPackage).decryptedCoins;
        }

        SetItem(lName, lShortDesc, lLongDesc, lSpriteName);
        SetCost(lPrice, lPriceValue);
        // Passing false hides the upgrade bar and re-shows the short description, which an earlier
        // upgrade setup of this layout may have hidden.
        SetUpgradeLevel(false, 0);

        // Only the first UIButton found on or under the primary button receives the buy sounds.
        ShopBaseSingleton<ShopMain>.Instance.SetupBuyButtonSounds(m_PrimaryButton.GetComponentInChildren<UIButton>(), lStoreItem);
    }

    /// <summary>
    /// Setup for an upgrade row. lUpgradeLevel is how many bar segments light up, and lMaxedOut
    /// replaces the price with -1.
    /// </summary>
    public void Setup(string lName, int lUpgradeLevel, string lDescription, string lSpriteName, StoreItem lStoreItem, bool lMaxedOut)
    {
        PriceRewardLabel.PriceRewardType lPrice = PriceRewardLabel.PriceRewardType.Gems;
        int lPriceValue = 0;

        if (lStoreItem.Costs[0] is GemPackage)
        {
            lPrice = PriceRewardLabel.PriceRewardType.Gems;
            lPriceValue = ((lStoreItem.Costs[0] as GemPackage).decryptedGems);
        }
        else
        {
            lPrice = PriceRewardLabel.PriceRewardType.Coins;
            lPriceValue = ((lStoreItem.Costs[0]) as CoinPackage).decryptedCoins;
        }

        if (lMaxedOut)
        {
            // A negative price makes SetCost hide the cost label instead of showing a number.
            lPriceValue = -1;
        }

        // The short description is blanked because SetUpgradeLevel(true) hides it in favour of the
        // bar.
        SetItem(lName, string.Empty, lDescription, lSpriteName);
        SetCost(lPrice, lPriceValue);
        SetUpgradeLevel(true, lUpgradeLevel);

        ShopBaseSingleton<ShopMain>.Instance.SetupBuyButtonSounds(m_PrimaryButton.GetComponentInChildren<UIButton>(),lStoreItem);
    }

    public void SetItem(string lName, string lShortDesc, string lLongDesc, string lSpriteName)
    {
        if (m_NameLabel != null)
            m_NameLabel.text = lName;

        SetShortDescription(lShortDesc);

        SetLongDescription(lLongDesc);

        if (m_IconSprite != null)
            SingletonMonoBehaviour<UI>.Instance.SetSprite(m_IconSprite, lSpriteName);
    }

    public void SetLongDescription(string lDescription)
    {
        if (m_LongDescription != null)
            m_LongDescription.text = lDescription;
    }

    public void SetShortDescription(string lDescription)
    {
        if (m_ShortDescription != null)
            m_ShortDescription.text = lDescription;
    }

    public void SetSecondButton(bool lEnabled, string lLabel)
    {
        if (m_SecondaryButton != null)
        {
            // The long description below is shown only while the secondary button is off, and
            // hidden while it is on.
            m_SecondaryButton.SetActive(lEnabled);
            m_SecondaryButtonLabel.text = lLabel;
        }

        if (m_LongDescription != null)
            m_LongDescription.gameObject.SetActive(!lEnabled);
    }

    /// <summary>
    /// A cost below zero hides the label. Zero or more is shown as its decimal text, so 250 becomes
    /// "250", and lSpriteValue is passed on unchanged to PriceRewardLabel.Set.
    /// </summary>
    public void SetCost(PriceRewardLabel.PriceRewardType lCurrency, int lCost, string lSpriteValue = null)
    {
        if (lCost < 0)
        {
            m_Cost.gameObject.SetActive(false);
            return;
        }

        if (m_Cost != null)
        {
            // Turns the label back on after an earlier negative cost hid it.
            if (!m_Cost.gameObject.activeInHierarchy)
                m_Cost.gameObject.SetActive(true);

            m_Cost.Set(lCost.ToString(), lCurrency, lSpriteValue);
        }
    }

    public void SetUpgradeLevel(bool lVisible, int lLevel)
    {
        if(m_UpgradeBar != null)
        {
            m_UpgradeBar.SetActive(lVisible);

            // hide the description if it is an upgrade
            // otherwise visualise the upgrade level.
            if(lVisible)
            {
                m_ShortDescription.gameObject.SetActive(false);

                // Segment i is lit when i < lLevel. Level 3 on a five-segment bar lights segments
                // 0, 1 and 2, a level above the segment count lights all of them, and zero or
                // below lights none.
                for (int i = 0; i < m_UpgradeSegments.Length; ++i)
                {
                    m_UpgradeSegments[i].SetActive(i < lLevel);
                }
            }
            // show the description as this is not an upgrade.
            else
            {
                m_ShortDescription.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Reads the level back from the segments, counting every active one, so it returns what
    /// SetUpgradeLevel last drew, capped at the segment count.
    /// </summary>
    public int GetUpgradeLevel()
    {
        int lCount = 0;

        for (int i = 0; i < m_UpgradeSegments.Length; ++i)
        {
            if (m_UpgradeSegments[i].activeSelf)
            {
                ++lCount;
            }
        }

        return lCount;
    }

    public void SetPrimaryButton(bool lEnabled, string lLabel)
    {
        m_PrimaryButton.SetActive(lEnabled);
        m_PrimaryButtonLabel.text = lLabel;
    }

    public void SetIconCount(string lCountString)
    {
        m_IconCountLabel.text = lCountString;
    }

    public void SetBuyButtonVisible(bool lVisible)
    {
        // Compares against activeInHierarchy and calls SetActive only when the requested state
        // differs from it.
        if(lVisible != m_PrimaryButton.gameObject.activeInHierarchy)
        {
            m_PrimaryButton.gameObject.SetActive(lVisible);
        }
    }
}
