using EvneDor.Store.Core;
using UnityEngine;

/// <summary>
/// A shop tile that grows with its item's rewards: one row is shown per reward.
/// </summary>
public class StretchingLayout : MonoBehaviour
{
    [SerializeField]
    private UILabel m_NameLabel;
    [SerializeField]
    private UILabel m_DescriptionLabel;
    [SerializeField]
    private GameObject[] m_RewardRows;
    [SerializeField]
    private UIButton m_BuyButton;
    [SerializeField]
    private PriceRewardLabel m_PriceLabel;

    /// <summary>
    /// lMaxRows limits the rows shown; -1 shows one per reward.
    /// </summary>
    public void Setup(StoreItem lItem, string lName, string lDescription, int lRewardCount, int lMaxRows)
    {
        m_NameLabel.text = lName;
        m_DescriptionLabel.text = lDescription;
        int lRows = (lMaxRows < 0) ? lRewardCount : Mathf.Min(lRewardCount, lMaxRows);
        for (int i = 0; i < m_RewardRows.Length; i++)
        {
            m_RewardRows[i].SetActive(i < lRows);
        }
        ShopBaseSingleton<ShopMain>.Instance.SetupBuyButtonFull(m_BuyButton, lItem, null, m_PriceLabel);
    }
}
