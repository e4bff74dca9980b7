/*
 * Shows one discounted store item from the first active sale of the configured type, item sale or
 * revive sale, with a countdown refreshed each second and a reward icon. The chosen sale and
 * discount view are held in m_SaleData, which CreateSaleData fills on show and HideMenu clears.
 * HideMenu stores the promotion's name under "<object name>.LastShown", and ReadyToDisplayMessage
 * compares the active promotion's name with it, so the message manager shows the popup once per
 * promotion. While the popup is visible the store location is Popup, and on hide it goes back to
 * Unknown.
 */
using System;
using System.Linq;
using Discounts;
using EvneDor;
using EvneDor.Store.Core;
using EvneDor.MiderelTrollRace2.StoreItems;
using UnityEngine;

public class DiscountPopup : UIScreen, MessageScreens.IMessage
{
	#region IMessage methods

	bool MessageScreens.IMessage.IsScreenActive {
		get { return IsScreenActive; }
	}
	#endregion
	
	enum eType {
		HardDiscount	=	0,
		ReviveSale		=	1,
	};

	/// <summary>
	/// Name passed to the message manager by CreateMessage.
	/// </summary>
	[SerializeField] private string m_MessageMgrName = "DiscountPopup";
	
	[SerializeField] private eType m_Type=eType.HardDiscount;
	[SerializeField] private UILabel m_TimeLeft;
	[SerializeField] private UILabel m_ItemName;
	[SerializeField] private UIGrid m_Grid;
	[SerializeField] private UISprite m_RewardSprite;
	[SerializeField] private StoreItemTile	m_StoreItemTilePrefab;

	/// <summary>
	/// Pairs the active sale with the one discount view whose item is displayed and bought.
	/// </summary>
	private class SaleData {
		public SaleBase Sale;
		public DiscountView SelectedDiscountView;
	}

	protected override string m_ScreenName { get { return this.name; } }

	private SaleData m_SaleData;
	
	public override void ShowMenu()
    {
        base.ShowMenu();
		Generic.DestroyChildren(m_Grid.gameObject);
		
		// Existing data is kept only while its parent promotion is still active. Otherwise a new
		// sale and view are picked, and with no sale the popup hides.
		if(m_SaleData == null ||
		   SingletonMonoBehaviour<DiscountManager>.Instance.ActivePromotions.Contains(m_SaleData.Sale.ParentPromotion) == false) {
			m_SaleData = CreateSaleData();
			if(m_SaleData == null)
            {
                HideMenu();
				return;
            }
		}
		// Starts at once and repeats every second until HideMenu cancels it.
		InvokeRepeating("UpdateTimer", 0f, 1f);
		
		m_ItemName.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(
			m_SaleData.SelectedDiscountView.DiscountItem.GetStoreNameId());
		
		StoreItemTile tile = ((GameObject)GameObject.Instantiate(m_StoreItemTilePrefab.gameObject)).GetComponent<StoreItemTile>()	;
		// The tile's callback closes the popup.
		tile.Init(m_SaleData.SelectedDiscountView.DiscountItem, 
		          StoreManager.Instance.GetStoreFrontByItemId(((ClientStoreItem)m_SaleData.SelectedDiscountView.DiscountItem).ItemId).Name, 
		          (lStoreItem) => HideMenu());
		UIUtil.SetLayerRecursive(tile.gameObject, m_Grid.gameObject.layer);	
		Generic.ObjectAttach(tile.transform, m_Grid.transform);
		m_Grid.Reposition();		
		
		var rewards = m_SaleData.SelectedDiscountView.DiscountItem.Rewards;
		string spriteName = null;
		
		// Coin rewards take precedence over gems; with neither, the sprite name is cleared.
		if (rewards.FirstOrDefault(lRewardPackage => lRewardPackage is CoinRewardPackage ) != null) {
			spriteName = "Coin";
		}else if (rewards.FirstOrDefault(lRewardPackage => lRewardPackage is GemRewardPackage ) != null) {
			spriteName = "Gem";
		}
		
		if(spriteName != null) {
			SingletonMonoBehaviour<UI>.Instance.SetSprite(m_RewardSprite, "Icon_Graphic_" + spriteName);
		}else {
			m_RewardSprite.spriteName = null;
		}
		
		StoreManager.Instance.ActiveStoreLocation = StoreManager.StoreLocation.Popup;
    }
    public override void HideMenu()
    {
		this.CancelInvoke("UpdateTimer");
		if(m_SaleData != null) {
			// The name is recorded only when a sale was actually shown.
			SingletonMonoBehaviour<User>.Instance.SetSetting(this.name + ".LastShown", m_SaleData.Sale.ParentPromotion.Name);
			m_SaleData = null;
		}
        StoreManager.Instance.ActiveStoreLocation = StoreManager.StoreLocation.Unknown;
		base.HideMenu();
    }
	
	#region Public methods
	
	public bool ShouldShowNotification() {
		SaleBase activeSale = this.GetActiveSale();
		// Besides an active sale, this requires the promotion's end time to lie after the current
		// UTC clock.
		return activeSale != null && activeSale.ParentPromotion.EndDateUTC > System.DateTime.UtcNow;
	}

	#endregion
	
	private SaleBase GetActiveSale()
	{
		// With no active promotions there is no sale of either type.
		if(SingletonMonoBehaviour<DiscountManager>.Instance.ActivePromotions.Count == 0) {
			return null;
		}
		if(m_Type == eType.HardDiscount) {
			return SingletonMonoBehaviour<DiscountManager>.Instance.GetFirstActiveSale<ItemSale>();
		}else if(m_Type == eType.ReviveSale) {
			return SingletonMonoBehaviour<DiscountManager>.Instance.GetFirstActiveSale<ReviveSale>();
		}
		return null;
	}
	
	private SaleData CreateSaleData()
	{
		var activeSale = GetActiveSale();

		if (activeSale == null) {
			return null;
		}
		
		DiscountView view = null;
		
		if(m_Type == eType.HardDiscount) {
			// Random.Range with ints excludes the upper bound, so index lies in 0..Count-1. The
			// loop calls MoveNext index+1 times and lands on that entry: index 2 moves three
			// times, to the third entry.
			int index = UnityEngine.Random.Range(0, activeSale.AllDiscountViews.Count);
			var enumerator = activeSale.AllDiscountViews.GetEnumerator();
			while(index-- >= 0)
				enumerator.MoveNext();
			var entry = enumerator.Current;
			view = entry.Value;
		}else if(m_Type == eType.ReviveSale) {
			// only one view should exist
			var enumerator = activeSale.AllDiscountViews.GetEnumerator();
			enumerator.MoveNext();
			var entry = enumerator.Current;
			view = entry.Value;
		}else {
			Debug.LogError("Unimplemented type:" + m_Type + " for DiscountPopup");
		}
		
		return new SaleData {
			Sale = activeSale,
			SelectedDiscountView = view
		};
	}

	public void CreateMessage() {
		if(SingletonMonoBehaviour<MessageScreens.MessageManager>.Instance != null)
			SingletonMonoBehaviour<MessageScreens.MessageManager>.Instance.CreateMessage(m_MessageMgrName);
	}	

	private void UpdateTimer()
	{
		if(this.IsScreenActive) {
			m_TimeLeft.text = GetTimeRemaining().ToReadableString(true, true);
		}
	}
	
	public TimeSpan GetTimeRemaining()
    {
		SaleBase activeSale = this.GetActiveSale();
        if (activeSale == null)
        {
            // Zero when no sale is active.
            return new TimeSpan(0);
        }
		return activeSale.ParentPromotion.GetTimeRemaining();
    }

    public void OnPurchase()
    {
		if(m_SaleData != null) {
			// Finishing the purchase closes the popup.
			StoreManager.Instance.Purchase(m_SaleData.SelectedDiscountView.DiscountItem, (lItem)=>HideMenu(), null);
		}
    }
	
	#region IMessage implementation	
	
	public void MessageSetup(MessageScreens.MessageManager.MessageData pMsg) {}
	public void OnTestMessage(out System.Object pMessageData) {
		pMessageData = null;
		// Clearing the stored name lets ReadyToDisplayMessage pass again for the current
		// promotion.
		SingletonMonoBehaviour<User>.Instance.SetSetting(this.name + ".LastShown", string.Empty);
	}
    
	public bool ReadyToDisplayMessage() {
		string lastShown;
		var activeSale = GetActiveSale();
		SingletonMonoBehaviour<User>.Instance.GetSetting(this.name + ".LastShown", out lastShown);

		return activeSale != null && activeSale.ParentPromotion.Name != lastShown;
	}
	
	public void OnMessageManagerWillShow() {}
	#endregion
}
