/*
 * Shows a daily login reward as a row of tiles, one per child of the grid: earlier days are marked
 * collected, the current streak day is active and later days are locked. ReadyToDisplayMessage
 * decides whether to show, and it also sets the streak index m_Day. The tiles are built from
 * m_Day, so that check must run first. ShowMenu_InvokeNextFrame looks up each configured reward in
 * the "DailyRewards" store front and remembers the active one. CollectRewardCallback saves
 * progress to the cloud settings and grants that reward.
 */
using System;
using Discounts;
using EvneDor;
using EvneDor.Store.Core;
using UnityEngine;
using Stopwatch = System.Diagnostics.Stopwatch;

public partial class DailyRewardPopup : UIScreen, MessageScreens.IMessage
{
	/// <summary>
	/// Each value's name is also the name of a child object in a tile, and SetupTile turns that
	/// child on only for the tile's own state.
	/// </summary>
	private enum eRewardState {
		Collected		= 0,
		Active			= 1,
		Inactive		= 2,
	};
	#region IMessage

	bool MessageScreens.IMessage.IsScreenActive {
		get { return IsScreenActive; }
	}
	#endregion


	protected override string m_ScreenName { get { return "DailyRewardPopup"; } }

	[SerializeField] private		GameObject			m_Grid;
	[SerializeField] private		UILabel				m_DayLabel;
	[SerializeField] private		UILabel				m_RewardLabel;


	StoreItem				m_CurrentReward;
	int						m_Day;
	
	/// <summary>
	/// A popup opened after today's reward was already recorded closes again at once.
	/// </summary>
	public override void ShowMenu() {
		base.ShowMenu();
		if (!ReadyToDisplayMessage()) {
			HideMenu();
		}
	}
	
	public override void ShowMenu_InvokeNextFrame() {
		string []rewards = SingletonMonoBehaviour<HTR2GlobalConfig>.Instance.DailyRewardList();
		if (rewards != null && rewards.Length > 0) {
			StoreItem	item	 = null;

			// Tile i gets reward entry i: tiles below m_Day are collected, the tile at m_Day is
			// active and the rest are locked. For example, m_Day 2 gives tiles 0 and 1 collected
			// and tile 2 active.
			for(int i=0;i<m_Grid.transform.childCount;i++) {
				item = StoreManager.Instance.GetStoreItem(rewards[i],StoreManager.Instance.GetStoreFront("DailyRewards"));
				
				if (i<m_Day) {
					SetupTile(i,item,eRewardState.Collected);
				} else if (i==m_Day) {
					SetupTile(i,item,eRewardState.Active);
					m_CurrentReward	=	item;
				} else if (i>m_Day) {
					SetupTile(i,item,eRewardState.Inactive);
				}
			}
		}
	}
	
	public override void HideMenu() {
		base.HideMenu();
	}
	
	private void SetupTile(int pIndex, StoreItem pItem, eRewardState pState) {
		Transform tile	=	m_Grid.transform.GetChild(pIndex);
		string day		=	LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Day_X, pIndex+1);
		
		Transform child	=	tile.FindInChildren("Label Day");
		if (child != null) {
			child.GetComponent<UILabel>().text = day;
		}
		
		// Each state has its own child ("Collected" tick, "Active" highlight, "Inactive" lock).
		foreach (eRewardState state in Enum.GetValues(typeof(eRewardState))) {
			child = tile.FindInChildren(state.ToString());
			if (child != null) {
				child.gameObject.SetActive(state == pState);
			}
		}
		
		if (pItem == null) {
			return;
		}
		
		PriceRewardLabel rewardLabel = tile.GetComponentInChildren<PriceRewardLabel>(true);
		StoreRewardPackage reward = (pItem.Rewards != null && pItem.Rewards.Length > 0) ? pItem.Rewards[0] : null;
		if (rewardLabel != null && reward != null) {
			// Coin and gem amounts use the "n0" format, so 1500 shows with a group separator and
			// no decimals. A reference reward shows only the referenced item's sprite.
			if (reward is EvneDor.MiderelTrollRace2.StoreItems.CoinRewardPackage) {
				rewardLabel.Set(string.Format("{0:n0}", ((EvneDor.MiderelTrollRace2.StoreItems.CoinRewardPackage)reward).decryptedCoins), PriceRewardLabel.PriceRewardType.Coins);
			} else if (reward is EvneDor.MiderelTrollRace2.StoreItems.GemRewardPackage) {
				rewardLabel.Set(string.Format("{0:n0}", ((EvneDor.MiderelTrollRace2.StoreItems.GemRewardPackage)reward).decryptedGems), PriceRewardLabel.PriceRewardType.Gems);
			} else if (reward is EvneDor.MiderelTrollRace2.StoreItems.BoostStartRewardPackage) {
				rewardLabel.Set(((EvneDor.MiderelTrollRace2.StoreItems.BoostStartRewardPackage)reward).decryptedCount.ToString(), PriceRewardLabel.PriceRewardType.Other, "Icon_Graphic_BoostStart");
			} else if (reward is EvneDor.MiderelTrollRace2.StoreItems.ItemReferenceReward) {
				StoreItem referenced = StoreManager.Instance.FindItemFromReference((EvneDor.MiderelTrollRace2.StoreItems.ItemReferenceReward)reward);
				rewardLabel.Set(string.Empty, PriceRewardLabel.PriceRewardType.Other, referenced != null ? referenced.GetSpriteName() : null);
			}
		}
		
		// The active tile also fills the header labels, taking the description from the key
		// "Store_<item name>_Description".
		if (pState == eRewardState.Active) {
			m_DayLabel.text		=	day;
			m_RewardLabel.text	=	LocalisationManager.Instance.GetLocalisation(string.Format("Store_{0}_Description", pItem.Name));
		}
	}
	
	#region IMessage methods
	public void MessageSetup(MessageScreens.MessageManager.MessageData pMsg) {}
	
	/// <summary>
	/// The stored day of year changes only on collect, so on a new day this keeps returning true
	/// until the reward is taken.
	/// </summary>
	public bool ReadyToDisplayMessage() {
		int lastCheckedDayOfYear	=	0;
		int lastDay					=	0;		
		int currentDayOfYear		=	FuzzNetTime.UtcNow.DayOfYear;
		
		SingletonMonoBehaviour<User>.Instance.GetSetting("DailyReward.DayOfYear", out lastCheckedDayOfYear);
		
		if (currentDayOfYear!=lastCheckedDayOfYear) {
			// Matching yesterday's day of year continues the streak, even across a year end. With
			// stored day 40 and last day 2, today 41 gives m_Day 3, while today 43 resets it to 0.
			// The clamp holds m_Day at 4 once reached.
			if (FuzzNetTime.UtcNow.AddDays(-1).DayOfYear==lastCheckedDayOfYear) {
				SingletonMonoBehaviour<User>.Instance.GetSetting("DailyReward.Day", out lastDay);
				m_Day		=	Mathf.Clamp(lastDay+1,0,4);
			} else {
				m_Day		=	0;
			}
			return true;
		}
		
		return false;
	}
	
	public void OnMessageManagerWillShow() {}
	#endregion

	public void OnTestMessage(out System.Object pMessageData) {
		pMessageData = null;
	}
	
	public void CreateMessage() {
		if(SingletonMonoBehaviour<MessageScreens.MessageManager>.Instance != null)
			SingletonMonoBehaviour<MessageScreens.MessageManager>.Instance.CreateMessage("DailyRewardPopup");
	}
		
	public void CollectRewardCallback() {
		HideMenu();
		
		
		// With no active reward nothing is saved, so the popup stays due for the same day.
		if (m_CurrentReward!=null) {
			SingletonMonoBehaviour<User>.Instance.SetSettingCloud("DailyReward.DayOfYear",FuzzNetTime.UtcNow.DayOfYear);
			SingletonMonoBehaviour<User>.Instance.SetSettingCloud("DailyReward.Day",m_Day);
			
			StoreManager.Instance.ProcessItemRewards(m_CurrentReward);
		}
	}
	
}
