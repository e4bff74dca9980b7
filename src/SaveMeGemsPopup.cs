using System.Collections.Generic;
using System.Linq;
using Discounts;
using EvneDor.MiderelTrollRace2.StoreItems;
using EvneDor.Store.Core;
using UnityEngine;

/// <summary>
/// Offers a gem pack when the player cannot afford the save me price. During a revive sale it offers
/// the sale's pack, and it remembers which sales it has been shown for.
/// </summary>
public class SaveMeGemsPopup : UIScreen
{
    public interface IPurchaseDelegate
    {
        void OnPurchased();
        void OnCancelled();
    }

    private const string kShownForSaleKey = "SaveMeGemsPopup.ShownForSale.";

    [SerializeField]
    private UILabel m_CostLabel;
    [SerializeField]
    private UILabel m_ItemLabel;
    [SerializeField]
    private PriceRewardLabel m_PriceLabel;

    private IPurchaseDelegate m_Delegate;
    private ShopMain.VoidCallback m_StoreReturnCallback;
    private StoreItem m_Item;

    public static bool HasShownForSale(string lSaleName)
    {
        bool lShown;
        return User.Instance.GetSetting(kShownForSaleKey + lSaleName, out lShown) && lShown;
    }

    public void ShowMenu(int lCost, IPurchaseDelegate lDelegate, ShopMain.VoidCallback lStoreReturnCallback, ReviveSale lSale)
    {
        m_Delegate = lDelegate;
        m_StoreReturnCallback = lStoreReturnCallback;

        List<StoreItem> lOffers;
        if (lSale != null)
        {
            lOffers = lSale.GetReviveGemItems();
            User.Instance.SetSettingCloud(kShownForSaleKey + lSale.ParentPromotion.Name, true);
        }
        else
        {
            lOffers = ShopMain.Instance.GetStoreItemsCurrency(ShopBase.kTag_ShopTag_Gems).ToList();
        }
        m_Item = lOffers.FirstOrDefault();

        m_CostLabel.text = lCost.ToString();
        m_ItemLabel.text = m_Item != null ? LocalisationManager.Instance.GetLocalisation(m_Item.GetStoreNameId()) : string.Empty;
        m_PriceLabel.SetFromItem(m_Item);
        ShowMenu();
    }

    public void BuyCallback()
    {
        if (m_Item != null)
        {
            StoreManager.Instance.Purchase(m_Item, OnPurchaseSuccess, null);
        }
    }

    /// <summary>
    /// Opens the shop on the gems tab; the save me screen hears back when the shop closes.
    /// </summary>
    public void OpenStoreCallback()
    {
        HideMenu();
        ShopMain.Instance.ShowMenuWithOptions(new ShopMain.OpenOptions { openTab = ShopBase.ETabs.CurrencyGems }, m_StoreReturnCallback);
    }

    public void CancelCallback()
    {
        HideMenu();
        m_Delegate.OnCancelled();
    }

    protected override void BackButton()
    {
        CancelCallback();
    }

    private void OnPurchaseSuccess(StoreItem lItem)
    {
        HideMenu();
        m_Delegate.OnPurchased();
    }
}
