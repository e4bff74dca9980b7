/*
 * Shows a popup when the player lacks enough coins or gems, and offers one pack from the
 * "Currency" store front to make up the difference. DisplayPanel fills in the title, message and
 * icon, picks the pack, builds a tile for it under the anchor, then shows the screen. Purchase
 * forwards to that tile. The tile's success callback logs a metric, hides the popup and runs the
 * stored retry action. ShowStore_Callback closes the popup and opens the full shop on the tab for
 * the same currency. DisplayPanel must run before Purchase, because it creates the tile instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvneDor.MiderelTrollRace2;
using EvneDor.Store.Core;
using EvneDor.MiderelTrollRace2.StoreItems;

public class NeedMoreCurrencyPopup : UISingletonScreen<NeedMoreCurrencyPopup>
{
	public enum ECurrencyType
	{
		Coins,
		Gems
	};
	
	public UISprite m_dialogIcon;
	public UILabel m_title;
	public UILabel m_msg;
	
	public StoreItemTile m_ProductTilePrefab;
	public Transform m_ProductTileAnchor;
	public GameObject m_BuyNowButton;
	
	/// <summary>
	/// Action that repeats the purchase that ran short; DisplayPanel sets it to null when no pack
	/// covers the shortfall.
	/// </summary>
	System.Action _retryPurchaseCallback;
	string _currentButtonName;
	ECurrencyType m_CurrencyType;
	StoreItemTile m_ProductTileInstance;

	protected override string m_ScreenName
	{
		get { return name; }
	}

	public override void ShowMenu()
	{
		base.ShowMenu();
		// Sets the store location to Popup while the popup is open; HideMenu sets it back to
		// Unknown.
		StoreManager.Instance.ActiveStoreLocation = StoreManager.StoreLocation.Popup;
	}
	
	public override void HideMenu()
	{
		base.HideMenu();
		StoreManager.Instance.ActiveStoreLocation = StoreManager.StoreLocation.Unknown;
	}

	public void DisplayPanel(ECurrencyType pType, int required, System.Action retryPurchaseCallback)
	{
		string title = string.Empty;
		string dialogIcon = string.Empty;
		string currencyName = string.Empty;
		
		m_CurrencyType = pType;
		switch (pType)
		{
			case ECurrencyType.Coins:
			{
				title = "Coins";
				dialogIcon = "Icon_Graphic_Coin";
				currencyName = "Currency_Coins";
				break;
			}
			case ECurrencyType.Gems:
			{
				title = "Gems";
				dialogIcon = "Icon_Graphic_Gem";
				currencyName = "Currency_Gems";
				break;
			}
		}
		_retryPurchaseCallback = retryPurchaseCallback;
		
		// Current balance, read from the user setting named for the currency; the shortfall shown
		// and matched against packs is required minus this, e.g. required 500 with 120 held gives
		// 380.
		int currentCurrency = 0;
		SingletonMonoBehaviour<User>.Instance.GetSetting(currencyName, out currentCurrency);
		
		m_title.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("Need_More_Title"), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(title));
		m_msg.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("Need_More_Msg"), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(title), required - currentCurrency);
		
		SingletonMonoBehaviour<UI>.Instance.SetSprite(m_dialogIcon, dialogIcon);
		
		StoreItem bestValueItem = null;
		// Holds the smallest pack amount that is strictly above the shortfall, not a difference.
		// With a shortfall of 380 and packs of 100, 500 and 1200, it ends at 500.
		int bestValueDiff = int.MaxValue;
		
		StoreItem fallbackItem = null;
		// Largest pack amount seen so far; in the example above, the 1200 pack becomes the
		// fallback.
		int fallbackMaxAmount = 0;

		StoreFront front = StoreManager.Instance.GetStoreFront ("Currency");
		for (var storeItemIndex = 0; storeItemIndex < front.Items.Length; ++storeItemIndex)
		{
			var storeItem = front.Items[storeItemIndex];
			if (!storeItem.ItemEnabled || storeItem.IsHidden())
			{
				continue;
			}
			
			if (pType == ECurrencyType.Gems)
			{
				// Only the first reward of each item is checked, and items whose first reward is a
				// different package type are skipped.
				if (storeItem.Rewards[0] is GemRewardPackage)
				{
					GemRewardPackage gemItem = storeItem.Rewards[0] as GemRewardPackage;
					if (gemItem.decryptedGems > required - currentCurrency && gemItem.decryptedGems < bestValueDiff)
					{
						bestValueDiff = gemItem.decryptedGems;
						bestValueItem = storeItem;
					}
					
					if (gemItem.decryptedGems > fallbackMaxAmount)
					{
						fallbackMaxAmount = gemItem.decryptedGems;
						fallbackItem = storeItem;
					}
				}
			}
			else if (pType == ECurrencyType.Coins)
			{
				if (storeItem.Rewards[0] is CoinRewardPackage)
				{
					CoinRewardPackage coinItem = storeItem.Rewards[0] as CoinRewardPackage;
					if (coinItem.decryptedCoins > required - currentCurrency && coinItem.decryptedCoins < bestValueDiff)
					{
						bestValueDiff = coinItem.decryptedCoins;
						bestValueItem = storeItem;
					}
					
					if (coinItem.decryptedCoins > fallbackMaxAmount)
					{
						fallbackMaxAmount = coinItem.decryptedCoins;
						fallbackItem = storeItem;
					}
				}
			}
		}
		
		// If no pack exceeds the shortfall, the largest pack is offered instead and the retry is
		// dropped, so a successful buy only closes the popup.
		if (bestValueItem == null)
		{
			bestValueItem = fallbackItem;
			_retryPurchaseCallback = null;
		}
		
		// Removes any tile left from an earlier call, so the anchor holds a single product tile.
		Generic.DestroyChildren(m_ProductTileAnchor);
		
		GameObject tileObject = Instantiate(m_ProductTilePrefab.gameObject) as GameObject;
		m_ProductTileInstance = tileObject.GetComponent<StoreItemTile>();
		
		m_ProductTileInstance.Init(bestValueItem, "Currency", new StoreItemTile.PurchaseCallback(OnPurchaseSuccess));

		Generic.ObjectAttach(m_ProductTileInstance.transform, m_ProductTileAnchor);
		// The separate Buy Now button is hidden when the chosen pack is discounted.
		m_BuyNowButton.SetActive(!bestValueItem.IsDiscounted);
		
		ShowMenu();
	}
	
	public void Purchase()
	{
		m_ProductTileInstance.BuyButtonPressed (m_ProductTileInstance.StoreItem);
	}
	
	void OnPurchaseSuccess(StoreItem item)
	{ 
		MetricsManager.LogEventWithParameters("NeedMorePurchase", new Dictionary<string, string>{{"Item", ((ClientStoreItem)item).Name}}, false);
		// If the popup has already closed, success is only logged and the retry does not run.
		if (IsScreenActive)
		{
			HideMenu();
			if (_retryPurchaseCallback != null)
			{
				_retryPurchaseCallback();
			}
		}
	}
	
	public void ShowStore_Callback()
	{		
		CloseMenu();
		// Uses the currency type stored by the last DisplayPanel call to choose the coins or gems
		// tab.
		switch (m_CurrencyType)
		{
			case ECurrencyType.Coins:
			{
				ShopBaseSingleton<ShopMain>.Instance.ShowMenuWithOptions(new ShopMain.OpenOptions { openTab = ShopBase.ETabs.CurrencyCoins, isPopup = true }, null);
				break;
			}
			case ECurrencyType.Gems:
			{
				ShopBaseSingleton<ShopMain>.Instance.ShowMenuWithOptions(new ShopMain.OpenOptions { openTab = ShopBase.ETabs.CurrencyGems, isPopup = true }, null);
				break;
			}
		}
	}
}
