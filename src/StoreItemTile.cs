/*
 * Builds and drives one tile in the in-game store, choosing its layout from the store front name
 * and the item's rewards and costs. Init (or InitAsFacebook / InitAsSponsoredVideo for tiles with
 * no store item) picks one of the setup methods, and each one enables exactly one display group,
 * fills it with localised text and records the tile type. That type later routes BuyButtonPressed
 * to a store purchase, a Facebook login or a video advert, and routes RefreshDisplay after a
 * purchase. A static field shared by every tile makes sure at most one expandable tile is open at
 * once.
 */
using System;
using UnityEngine;
using EvneDor;
using BrivaRo.Adverts;
using System.Linq;
using System.Collections.Generic;
using EvneDor.Store.Core;
using EvneDor.MiderelTrollRace2;
using EvneDor.MiderelTrollRace2.StoreItems;
using UnityEngine.Serialization;
using MysteryBox;

public class StoreItemTile : MonoBehaviour 
{
	private enum TileType
	{
		IAP,
		Boost,
		Upgrade,
		BoostIAP,
		Facebook,
		SponsoredVideo,
	}
	
	/// <summary>
	/// Shared by all tiles, so opening one tile can close whichever other tile is currently open;
	/// null means none is open.
	/// </summary>
	private static	StoreItemTile					m_OpenTile;
	
	
	
	[Header("-= Modes / Triggers =-")]
	[SerializeField] ExpandableLayout 				m_ExpandableGroup;
	[SerializeField]
	[FormerlySerializedAs( "m_NonExpandableGroup" )]
	NonExpandableLayout 			m_NonExpandableGroupNormal;
	[SerializeField] NonExpandableLayout			m_NonExpandableGroupSale;
	[SerializeField] NonExpandableLayout 			m_NonExpandableBoostIAP;
	[SerializeField] StretchingLayout 				m_StretchingLayout;
	[SerializeField] GameObject						m_Popular;
	
	[Header("-= Expansion =-")]
	[SerializeField] UIButton[] 					m_DisableIfClosed;
	[SerializeField] List< EventDelegate >			m_OnOpen;
	[SerializeField] List< EventDelegate >			m_OnClose;
	
	[Header("-= Earning Colours =-")]
	[SerializeField]
	Color											m_SkateboardColour;
	[SerializeField]
	Color											m_GemColour;
	[SerializeField]
	Color											m_CoinColour;
	[SerializeField]
	Color											m_ScoreBoostColour;
	[SerializeField]
	Color											m_MiderelColour;
	
	private UIDragScrollView						m_DragScrollView;
	private StoreItemTile.TileType					m_Type;
	private int                                     m_UpgradeLevel;
	
	private StoreItem								m_StoreItem;
	private string                                  m_StoreFront;
	
	/// <summary>
	/// Maps a long-description key built from the item name to the key actually used, for items
	/// whose built key is not the one wanted.
	/// </summary>
	private Dictionary<string, string>              m_LongDescriptionMapping = new Dictionary<string, string>()
	{
		{"LongStoreDescription_BoostStart_1", "LongStoreDescription_StartBoost"}
	};
	
	/// <summary>
	/// Maps the built "Store_" + name key for the four mystery box tiers to their chest name keys;
	/// other names pass through unchanged.
	/// </summary>
	private Dictionary<string, string>              m_NameMapping = new Dictionary<string, string>()
	{
		{"Store_MysteryBox0", "Store_t0_Chest"},
		{"Store_MysteryBox1", "Store_t1_Chest"},
		{"Store_MysteryBox2", "Store_t2_Chest"},
		{"Store_MysteryBox3", "Store_t3_Chest"},
	};
	/// <summary>
	/// The one non-expandable group currently shown, or null when the expandable or stretching
	/// layout is used instead.
	/// </summary>
	private NonExpandableLayout                     m_ActiveNonExpandableLayout;
	
	public StoreItem StoreItem{
		get { return m_StoreItem; }
	}
	public bool IsOpen{
		get{
			if(m_OpenTile == this)
				return true;
			return false;
		}
	}
	
	static int 											m_HackyClickStopper;
	private PurchaseCallback							m_PurchaseCallback;
	
	public delegate void PurchaseCallback(StoreItem item);
	
	/// <summary>
	/// Stores the item, store front and callback, then picks a layout. The checks run in a fixed
	/// order: any craftable reward wins first, then the "BoostIAP" front, then a "Tutorial" tag or
	/// a first cost that is an in-app purchase, then the "Boosts" and "Upgrades" fronts. If nothing
	/// matches, no layout is set up and m_Type is left unchanged.
	/// </summary>
	public void Init(StoreItem lStoreItem, string lStoreFront, PurchaseCallback lPurchaseCallback)
	{
		m_StoreItem = lStoreItem;
		m_StoreFront = lStoreFront;
		m_PurchaseCallback = lPurchaseCallback;
		
		bool hasCraftable = false;
		
		for (int i = 0; i < lStoreItem.Rewards.Length; i++)
		{
			if (lStoreItem.Rewards[i] is CraftableRewardPackage || lStoreItem.Rewards[i] is CraftableSpecificRewardPackage)
			{
				hasCraftable = true;
				break;
			}
		}
		
		if (hasCraftable)
		{
			// The stretching setup does not set the type itself, so it is assigned here.
			m_Type = TileType.BoostIAP;
			_SetupAsStretchingTile();
		}
		else
		{
			ObjectTagRewardPackage tagRewardPackage = null;
			
			// Matches the exact type only, so subclasses of ObjectTagRewardPackage are not treated
			// as tags.
			if (lStoreItem.Rewards.Any(i => i.GetType() == typeof(ObjectTagRewardPackage)))
			{
				tagRewardPackage = lStoreItem.Rewards.First(i => i.GetType() == typeof(ObjectTagRewardPackage)) as ObjectTagRewardPackage;
			}
			
			if(tagRewardPackage != null && tagRewardPackage.decryptedTag == "popular" && m_Popular != null)
			{
				m_Popular.SetActive(true);
			}
			
			if(m_StoreFront.Equals("BoostIAP"))
			{
				_SetupAsBoostIAP();
			}
			else if((tagRewardPackage != null && tagRewardPackage.decryptedTag == "Tutorial") || (_HasCost(lStoreItem) && lStoreItem.Costs[0] is InAppPurchaseCost))
			{
				_SetupAsIAP();
			}
			else if(m_StoreFront.Equals("Boosts"))
			{
				_SetupAsBoost();
			}
			else if(m_StoreFront.Equals("Upgrades"))
			{
				// Starting value before the saved setting is read; the maxed check in
				// _SetupAsUpgrade asks for the level after this one.
				m_UpgradeLevel = -1;
				User.Instance.GetSetting( string.Format( "Upgrade_{0}", m_StoreItem.Name ), out m_UpgradeLevel );
				_SetupAsUpgrade( m_UpgradeLevel );
			}
		}
	}
	
	/// <summary>
	/// Shows only the given group and hides the other two; passing null hides all three and clears
	/// the active layout.
	/// </summary>
	private void SetActiveNonExpandableLayout(NonExpandableLayout lActive)
	{
		m_NonExpandableGroupSale.gameObject.SetActive(lActive == m_NonExpandableGroupSale);
		m_NonExpandableGroupNormal.gameObject.SetActive(lActive == m_NonExpandableGroupNormal);
		m_NonExpandableBoostIAP.gameObject.SetActive(lActive == m_NonExpandableBoostIAP);
		m_ActiveNonExpandableLayout = lActive;
	}
	
	/// <summary>
	/// Sets up a tile with no store item that offers a Facebook login; BuyButtonPressed starts the
	/// login and destroys the tile once it succeeds.
	/// </summary>
	public void InitAsFacebook()
	{
		// disable expandable
		m_ExpandableGroup.gameObject.SetActive( false );
		// enable non-expandable + skin
		SetActiveNonExpandableLayout(m_NonExpandableGroupNormal);
		m_ActiveNonExpandableLayout.SetupDoubleButton(
			LocalisationManager.Instance.GetLocalisation(LocalisationEnum.EarnCoins_Facebook),
			LocalisationManager.Instance.GetLocalisation(LocalisationEnum.EarnCoins_FacebookDesc),
			"Icon_Facebook",
			LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Prizes),
			LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Collect)
			);
		m_ActiveNonExpandableLayout.SetIconCount( string.Empty );
		
		m_Type = StoreItemTile.TileType.Facebook;
	}
	
	
	/// <summary>
	/// Sets up the rewarded-video tile. Before today's gem video has been watched, it shows the gem
	/// icon with the daily gem reward count; after that, it shows one green mystery box.
	/// AdDisplayCallback calls this again so the icon follows that state.
	/// </summary>
	public void InitAsSponsoredVideo()
	{
		// disable expandable
		m_ExpandableGroup.gameObject.SetActive( false );
		// enable non-expandable + skin
		SetActiveNonExpandableLayout(m_NonExpandableGroupNormal);
		
		string iconName = string.Empty;
		int iconNumber = 0;
		
		if(!MysteryBoxManager.Instance.WatchedGemVideoToday())
		{
			iconName = "Icon_Graphic_Gem";
			iconNumber = GameController.Instance.dailyVideoGemRewards;
		}
		else
		{
			iconName = "Icon_Graphic_MysteryBox_green";
			iconNumber = 1;
		}
		
		m_ActiveNonExpandableLayout.SetupSingleButton(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.EarnCoins_Video),
		                                              LocalisationManager.Instance.GetLocalisation(LocalisationEnum.EarnCoins_VideoDesc),
		                                              "ButtonIcon_Watch", null, iconName, iconNumber); 
		m_ActiveNonExpandableLayout.SetIconCount( string.Empty );
		
		m_Type = StoreItemTile.TileType.SponsoredVideo;
	}
	
	/// <summary>
	/// Points every drag-scroll component under this tile at the given scroll view, so a drag that
	/// starts on the tile scrolls the list.
	/// </summary>
	public void SetDragControl( UIScrollView lScrollView )
	{
		UIDragScrollView[] lAllDragControls = GetComponentsInChildren<UIDragScrollView>();
		for (int i = 0; i < lAllDragControls.Length; i++)
		{
			lAllDragControls[i].scrollView = lScrollView;
		}
	}
	
	private void _SetupAsIAP()
	{
		m_ExpandableGroup.gameObject.SetActive( false );
		// Discounted items use the sale group; all others use the normal group.
		SetActiveNonExpandableLayout(m_StoreItem.IsDiscounted ? m_NonExpandableGroupSale : m_NonExpandableGroupNormal);
		m_ActiveNonExpandableLayout.SetupIAP( LocalisationManager.Instance.GetLocalisation( m_StoreItem.GetStoreNameId() ),
		                                     _GetRegularDescritpion( m_StoreItem, m_StoreItem.Name ), GetBonusString(), m_StoreItem.GetSpriteName(),
		                                     m_StoreItem, m_StoreFront );
		m_ActiveNonExpandableLayout.SetIconCount(_GetAmount());
		m_Type = TileType.IAP;
	}
	
	private void _SetupAsBoostIAP()
	{
		m_ExpandableGroup.gameObject.SetActive( false );
		SetActiveNonExpandableLayout(m_NonExpandableBoostIAP);
		m_ActiveNonExpandableLayout.SetupIAP( LocalisationManager.Instance.GetLocalisation( m_StoreItem.GetStoreNameId() ), 
		                                     _GetRegularDescritpion( m_StoreItem, m_StoreItem.Name ), 
		                                     GetBonusString(), 
		                                     m_StoreItem.GetSpriteName(),
		                                     m_StoreItem, m_StoreFront );
		m_Type = TileType.BoostIAP;
	}
	
	/// <summary>
	/// Builds the bonus line from the item's rewards. Coin and gem amounts share one variable, and
	/// a later reward of the same kind replaces an earlier one. Example: 1200 coins with a generic
	/// bonus of 200 gives "1,000" and "200" in the StoreBonus text. If either value is zero, the
	/// result is empty.
	/// </summary>
	private string GetBonusString()
	{
		string bonusString = string.Empty;
		StoreRewardPackage reward = null;
		int coins = 0;
		int bonus = 0;
		
		for (int i = 0; i < m_StoreItem.Rewards.Length; i++)
		{
			reward = m_StoreItem.Rewards[i];
			if(reward is CoinRewardPackage)
			{
				CoinRewardPackage rewardCoins = reward as CoinRewardPackage;
				coins = rewardCoins.decryptedCoins;
			}
			else if(reward is GemRewardPackage)
			{
				GemRewardPackage rewardGems = reward as GemRewardPackage;
				coins = rewardGems.decryptedGems;
			}
			else if(reward is GenericRewardPackage)
			{
				GenericRewardPackage rewardBonus = reward as GenericRewardPackage;
				bonus = rewardBonus.decryptedCount;
			}
		}
		
		if(coins > 0 && bonus > 0)
		{
			coins -= bonus;
			bonusString = string.Format(LocalisationManager.Instance.GetLocalisation( LocalisationEnum.StoreBonus ), 
			                            string.Format("{0:n0}", coins), string.Format("{0:n0}", bonus));
		}
		return bonusString;
	}
	
	/// <summary>
	/// Boost tiles use the expandable layout. The name and long-description keys are built from the
	/// item name and then passed through the mapping tables. Mystery boxes (sprite names starting
	/// "Icon_Mystery") show their reward description. Other boosts show "you have X" using
	/// _GetAmount.
	/// </summary>
	private void _SetupAsBoost()
	{
		m_ExpandableGroup.gameObject.SetActive( true );
		SetActiveNonExpandableLayout(null);
		
		bool isMysteryBox = m_StoreItem.GetSpriteName().StartsWith("Icon_Mystery");
		
		string descriptId = string.Format("LongStoreDescription_{0}", m_StoreItem.Name);
		string nameId = string.Format("Store_{0}", m_StoreItem.Name);
		
		string description = string.Empty;
		
		if(m_NameMapping.ContainsKey(nameId))
		{
			nameId = m_NameMapping[nameId];
		}
		
		if(m_LongDescriptionMapping.ContainsKey(descriptId))
		{
			descriptId = m_LongDescriptionMapping[descriptId];
		}
		
		if(isMysteryBox)
		{
			description = _GetRegularDescritpion( m_StoreItem, m_StoreItem.Name );
		}
		else
		{
			description = string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.YouHave_X), _GetAmount());
		}
		
		m_ExpandableGroup.Setup(
			LocalisationManager.Instance.GetLocalisation(nameId),
			description, 
			LocalisationManager.Instance.GetLocalisation(descriptId),
			m_StoreItem.GetSpriteName(), m_StoreItem );
		
		
		
		m_ExpandableGroup.SetIconCount( string.Empty );
		m_Type = StoreItemTile.TileType.Boost;
	}
	
	/// <summary>
	/// Uses the expandable layout with the current level. The item counts as maxed when the store
	/// front has no upgrade at the next level. When maxed, the description becomes "fully upgraded"
	/// and the upgrade button is turned off.
	/// </summary>
	private void _SetupAsUpgrade( int lCurrentLevel )
	{
		m_ExpandableGroup.gameObject.SetActive( true );
		SetActiveNonExpandableLayout(null);
		bool maxed = (StoreManager.Instance.FindItemUpgrade( StoreManager.Instance.GetStoreFront(m_StoreFront), m_StoreItem.Name, lCurrentLevel + 1 ) == null );
		string desc = string.Empty;
		
		if(maxed)
		{
			desc = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.FullyUpgraded );
		}
		else
		{
			desc = _GetRegularDescritpion(m_StoreItem, m_StoreItem.Name);
		}
		
		m_ExpandableGroup.Setup( LocalisationManager.Instance.GetLocalisation( "Store_" + m_StoreItem.Name ), 
		                        lCurrentLevel, 
		                        desc, m_StoreItem.GetSpriteName(), m_StoreItem, maxed);
		m_ExpandableGroup.SetPrimaryButton( !maxed ,LocalisationManager.Instance.GetLocalisation( LocalisationEnum.Upgrade ) );
		m_ExpandableGroup.SetIconCount( string.Empty );
		
		m_Type = StoreItemTile.TileType.Upgrade;
	}
	
	/// <summary>
	/// Used for items with craftable rewards; sizes the stretching layout by the number of rewards.
	/// </summary>
	public void _SetupAsStretchingTile()
	{
		m_ExpandableGroup.gameObject.SetActive( false );
		SetActiveNonExpandableLayout(null);
		m_StretchingLayout.Setup( m_StoreItem, LocalisationManager.Instance.GetLocalisation( m_StoreItem.GetStoreNameId() ), 
		                         _GetRegularDescritpion( m_StoreItem, m_StoreItem.Name ), m_StoreItem.Rewards.Length, -1 );
		m_StretchingLayout.gameObject.SetActive( true );
	}
	
	/// <summary>
	/// Picks the action from the type set during setup. All four store-item types go through a
	/// store purchase, and only a successful purchase reaches _OnPurchaseSuccess.
	/// </summary>
	public void BuyButtonPressed( StoreItem lStoreItem )
	{
		switch(m_Type)
		{
		case StoreItemTile.TileType.IAP:
		case StoreItemTile.TileType.Boost:
		case StoreItemTile.TileType.Upgrade:
		case StoreItemTile.TileType.BoostIAP:
			StoreManager.Instance.Purchase( m_StoreItem, this._OnPurchaseSuccess, null );
			
			break;
		case StoreItemTile.TileType.Facebook:
			MiderelFacebookMgr.Instance.BeginFacebookLogin( (lSuccess) =>
            {
				if (lSuccess && this.gameObject != null)
                {
					UnityEngine.Object.Destroy(this.gameObject);
				}
			}, null);
			break;
		case StoreItemTile.TileType.SponsoredVideo:
			ShowVideoAd();
			break;
		}
	}
	
	/// <summary>
	/// Opens the Facebook upsell popup when the tile has a store item or is the Facebook tile.
	/// </summary>
	public void ExtraButtonPressed()
	{
		Debug.Log("ExtraButtonPressed");
		if(m_StoreItem != null)
		{
			UISingletonScreen<FacebookUpsellPopup>.Instance.ShowMenu();
		}
		else if(m_Type == StoreItemTile.TileType.Facebook)
		{
			UISingletonScreen<FacebookUpsellPopup>.Instance.ShowMenu();
		}
	}
	
	/// <summary>
	/// Refreshes every sibling tile under the same parent, not just this one, because a purchase
	/// can change counts or ownership shown on other tiles. It then passes the item to the callback
	/// given to Init.
	/// </summary>
	private void _OnPurchaseSuccess( StoreItem lStoreItem )
	{
		if(transform != null && transform.parent != null)
		{
			StoreItemTile[] tiles = transform.parent.GetComponentsInChildren<StoreItemTile>();
			
			if(tiles != null)
			{
				for(int i = 0; i < tiles.Length; i++)
				{
					tiles[i].RefreshDisplay();
				}
			}
		}
		
		if(m_PurchaseCallback != null)
		{
			m_PurchaseCallback(m_StoreItem);
		}
	}
	
	/// <summary>
	/// Updates the display after any purchase. Owned non-consumable IAP items hide their buy
	/// button. Non-mystery boosts update their "you have X" line. Upgrades re-read the saved level
	/// and move to the next upgrade item if one exists.
	/// </summary>
	private void RefreshDisplay()
	{
		switch(m_Type)
		{
		case StoreItemTile.TileType.IAP:
			if( m_StoreItem != null )
			{
				if( !m_StoreItem.Consumable )
				{
					if( User.Instance.CheckPurchase( m_StoreItem.ItemId ) )
						m_ActiveNonExpandableLayout.SetBuyButtonVisible( false );
				}
			}
			break;
		case StoreItemTile.TileType.Boost:
			if( m_StoreItem != null )
			{
				if(!m_StoreItem.GetSpriteName().StartsWith("Icon_Mystery"))
				{
					m_ExpandableGroup.SetShortDescription(string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.YouHave_X), _GetAmount()) );
					
				}
			}
			break;
		case StoreItemTile.TileType.Upgrade:
			User.Instance.GetSetting( string.Format( "Upgrade_{0}", m_StoreItem.Name ), out m_UpgradeLevel );
			
			m_ExpandableGroup.SetUpgradeLevel( true, m_UpgradeLevel );
			
			StoreItem nextUpgrade = StoreManager.Instance.FindItemUpgrade( StoreManager.Instance.GetStoreFront( m_StoreFront ), m_StoreItem.Name, m_UpgradeLevel + 1 );
			if(nextUpgrade != null)
			{
				m_StoreItem = nextUpgrade;
			}
			// Re-runs the whole Init selection so the tile is rebuilt for the level that was just
			// reached.
			Init(m_StoreItem, m_StoreFront, null);
			
			break;
			
		}
	}
	
	/// <summary>
	/// Shows a "no advert" message when the menu-offers ad sector is unavailable; otherwise the
	/// result comes back through AdDisplayCallback.
	/// </summary>
	public void ShowVideoAd()
	{
		if(MiderelAdverts.Instance.IsAdSectorAvailable(MiderelAdverts.AdSector.MENU_OFFERS))
		{
			MiderelAdverts.Instance.DisplayAdvert(MiderelAdverts.AdSector.MENU_OFFERS, AdDisplayCallback);
		}
		else
		{
			UISingletonScreen<Message>.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation("Error_Title"), 
			                                                         LocalisationManager.Instance.GetLocalisation("NoAd"));
		}
	}
	
	/// <summary>
	/// Only a SHOWING result grants the daily video reward; any other result shows the error
	/// message. In both cases the tile is rebuilt afterwards.
	/// </summary>
	private void AdDisplayCallback(AdvertDisplayResult obj)
	{
		if(obj != AdvertDisplayResult.SHOWING)
		{
			UISingletonScreen<Message>.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation("Error_Title"), 
			                                                         LocalisationManager.Instance.GetLocalisation("NoAd"));
		}
		else
		{
			MysteryBoxManager.Instance.RewardDailyVideoAd();
		}
		
		InitAsSponsoredVideo();
	}
	
	/// <summary>
	/// Returns the count from the first generic reward package, or 0 when there is no item or no
	/// such reward.
	/// </summary>
	private int _GetRewardCount()
	{
		if( m_StoreItem != null )
		{
			for(int i = 0; i < m_StoreItem.Rewards.Length; i++)
			{
				if( m_StoreItem.Rewards[i] is GenericRewardPackage )
					return ( m_StoreItem.Rewards[i] as GenericRewardPackage).decryptedCount;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Uses a dedicated "Store_&lt;name&gt;_Description" string when one exists. Otherwise it joins
	/// the descriptions of the supported reward types, matched by exact type. Example with three
	/// rewards: the first uses "{0}{1}" (no separator), the middle one "{0}, {1}", and the last
	/// uses the localised Store_JoinWord as its format.
	/// </summary>
	private string _GetRegularDescritpion( StoreItem lItem, string lItemName )
	{
		if(LocalisationManager.Instance.HasLocalisation( string.Format("Store_{0}_Description", lItemName) ) )
		{
			return LocalisationManager.Instance.GetLocalisation( string.Format("Store_{0}_Description", lItemName) );
		}
		
		string lNewString = string.Empty;
		
		StoreRewardPackage[] Rewards = lItem.Rewards.Where( r => r.GetType() == typeof(CoinRewardPackage) ||
		                                                   r.GetType() == typeof(GemRewardPackage) ||
		                                                   r.GetType() == typeof(SkateboardRewardPackage) ||
		                                                   r.GetType() == typeof(BoostStartRewardPackage) ||
		                                                   r.GetType() == typeof(ItemReferenceReward) ||
		                                                   r.GetType() == typeof(CraftableRewardPackage) ||
		                                                   r.GetType() == typeof(CraftableSpecificRewardPackage) 
		                                                   ).ToArray();
		
		for(int index = 0; index < Rewards.Length; index++)
		{
			string lFormatString = "{0}, {1}";
			
			// A single reward never uses the join word, because Length must be over 1.
			if(Rewards.Length > 1 && index == Rewards.Length - 1)
				lFormatString = LocalisationManager.Instance.GetLocalisation("Store_JoinWord");
			else if(index == 0)
				lFormatString = "{0}{1}";
			
			
			string s = string.Empty;
			
			if(Rewards[index] is CoinRewardPackage)
			{
				CoinRewardPackage rewardCoins = Rewards[index] as CoinRewardPackage;
				s = string.Format(LocalisationManager.Instance.GetLocalisation( LocalisationEnum.IAP_Reward_Coins ), 
				                  string.Format("{0:n0}", rewardCoins.decryptedCoins) );
			}
			else if(Rewards[index] is GemRewardPackage)
			{
				GemRewardPackage rewardGems = Rewards[index] as GemRewardPackage;
				s = string.Format(LocalisationManager.Instance.GetLocalisation( LocalisationEnum.IAP_Reward_Gems ), 
				                  string.Format("{0:n0}", rewardGems.decryptedGems) );
			}
			else if(Rewards[index] is BoostStartRewardPackage)
			{
				BoostStartRewardPackage boostStart = Rewards[index] as BoostStartRewardPackage;
				
				s = string.Format(LocalisationManager.Instance.GetLocalisation("MysteryBox_Prize"),
				                  string.Format("{0:n0}", boostStart.decryptedCount),
				                  LocalisationManager.Instance.GetLocalisationPlural("MysteryBox_StartBoost", boostStart.decryptedCount));
			}
			else if(Rewards[index] is ItemReferenceReward)
			{
				ItemReferenceReward itemReference = Rewards[index] as ItemReferenceReward;
				var storeItem = StoreManager.Instance.FindItemFromReference(itemReference);
				
				// Unlike the other reward types, an item reference adds its name only if that name
				// has a localisation; otherwise an empty piece is joined in.
				if(LocalisationManager.Instance.HasLocalisation(storeItem.Name))
				s = LocalisationManager.Instance.GetLocalisation(storeItem.Name);
			}
			else if(Rewards[index] is CraftableRewardPackage)
			{
				s = MiderelCraftingManager.Instance.CalculateIngredientPackDescription(Rewards[index] as CraftableRewardPackage);
				
			}else if(Rewards[index] is CraftableSpecificRewardPackage)
			{
				s = MiderelCraftingManager.Instance.CalculateIngredientPackDescription(Rewards[index] as CraftableSpecificRewardPackage);
				
			}
			
			
			// Each step folds the text so far ({0}) and this reward's piece ({1}) into the chosen
			// format.
			lNewString = string.Format( lFormatString, lNewString, s );
		}
		return lNewString;
	}
	
	/// <summary>
	/// Reads the long description for the tile's own item and treats any result containing
	/// "MISSING" as absent, returning an empty string instead.
	/// </summary>
	private string _GetLongDescription( StoreItem lItem, string lItemName )
	{
		string lNewString = LocalisationManager.Instance.GetLocalisation( string.Format( "LongStoreDescription_{0}", m_StoreItem.Name ) );
		if(lNewString.Contains( "MISSING" ) )
			lNewString = string.Empty;
		
		
		return lNewString != null ? lNewString : string.Empty;
	}
	
	/// <summary>
	/// Returns true only when the item exists and has at least one cost entry.
	/// </summary>
	private bool _HasCost( StoreItem lStoreItem )
	{
		return ( lStoreItem != null && lStoreItem.Costs != null && lStoreItem.Costs.Length > 0 );
	}
	
	
	/// <summary>
	/// Uses the part of the item name before the first underscore. For example, "BoostStart_1"
	/// gives "BoostStart" and returns the owned count from UI. Names other than BoostStart and
	/// BoostScore return an empty string.
	/// </summary>
	protected string _GetAmount()
	{
		if( m_StoreItem == null )
			return string.Empty;
		string lName = m_StoreItem.Name.Split('_')[0];
		
		switch(lName)
		{
		case "BoostStart":
			return UI.Instance.m_BoostStarts.ToString();
		case "BoostScore":
			return UI.Instance.m_BoostsScore.ToString();
		}
		return string.Empty;
	}
	
	/// <summary>
	/// If another tile is open, toggling it first sets the shared field back to null, so this tile
	/// then opens. Toggling the open tile closes it. The button state and the open or close events
	/// are then applied from the new IsOpen value.
	/// </summary>
	public void Toggle()
	{
		if(m_OpenTile != null && m_OpenTile != this)
			m_OpenTile.Toggle();
		if(m_OpenTile == null)
			m_OpenTile = this;
		else if(m_OpenTile == this)
			m_OpenTile = null;
		
		for(int t = 0; t < m_DisableIfClosed.Length; t++)
		{
			m_DisableIfClosed[t].enabled = IsOpen;
			// Resets the button's visual state so it does not stay stuck in a hover or pressed
			// look after being enabled or disabled.
			m_DisableIfClosed[t].SetState(UIButtonColor.State.Normal, true);
			m_DisableIfClosed[t].GetComponent<BoxCollider2D>().enabled = IsOpen;
		}
		
		if(!IsOpen)
			EventDelegate.Execute(m_OnClose);
		else
			EventDelegate.Execute(m_OnOpen);
	}
	
	/// <summary>
	/// Applies to the expandable group and, if one is shown, the active non-expandable group.
	/// </summary>
	public void SetBuyButtonVisible( bool lVisible )
	{
		m_ExpandableGroup.SetBuyButtonVisible( lVisible );
		if( m_ActiveNonExpandableLayout != null )
			m_ActiveNonExpandableLayout.SetBuyButtonVisible( lVisible );
	}
}
