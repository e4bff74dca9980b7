/*
 * Popup that offers the GemDoubler in-app purchase from the BoostIAP store front. The item and its
 * price label are looked up on the first show only, then cached. While open, the store location is
 * Popup; on hide it goes back to Unknown and OnHidden subscribers are called. A completed purchase
 * applies the gem doubling and closes the popup if it is still open.
 */
using System;
using EvneDor.Store.Core;
using UnityEngine;

public class DoubleGemsPopup : UISingletonScreen<DoubleGemsPopup>
{
    public UILabel priceTag;
    private StoreItem _storeItem;

    public Action<DoubleGemsPopup> OnHidden;

    protected override string m_ScreenName
    {
        get { return "DoubleGemsPopup"; }
    }

    public override void ShowMenu()
    {
        base.ShowMenu();
        if (_storeItem == null)
        {
            _storeItem = FindStoreItem();
            GetPriceFromStore(_storeItem, priceTag);
        }
        StoreManager.Instance.ActiveStoreLocation = StoreManager.StoreLocation.Popup;
    }

    public override void HideMenu()
    {
        base.HideMenu();
        StoreManager.Instance.ActiveStoreLocation = StoreManager.StoreLocation.Unknown;
        if (OnHidden != null)
        {
            OnHidden(this);
        }
    }

    public static StoreItem FindStoreItem()
    {
        return StoreManager.Instance.GetStoreItem("GemDoubler", StoreManager.Instance.GetStoreFront("BoostIAP"));
    }

    public static void GetPriceFromStore(StoreItem item, UILabel label)
    {
        string s;
        // Only the item's first cost is read, and it is cast to InAppPurchaseCost; any other cost
        // type makes the cast throw.
        bool result = StoreManager.GetLabelCostOfItem((InAppPurchaseCost)item.Costs[0], out s);
        label.text = s;
    }

    public void PurchaseProduct()
    {
        Debug.Log("PurchaseProduct");
        StoreManager.Instance.Purchase(_storeItem, Instance_PurchaseComplete, null);
    }

    private void Instance_PurchaseComplete(EvneDor.Store.Core.StoreItem item)
    {
        Debug.Log("Instance_PurchaseComplete");
        UI.Instance.DoDoubleGemIAP();
        if (IsScreenActive)
            HideMenu();
    }
}
