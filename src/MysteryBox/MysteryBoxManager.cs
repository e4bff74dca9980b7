/*
 * Picks and grants mystery box prizes. BoxData holds weighted PrizeData lists and picks one by a
 * weighted roll, while the UI data classes map names to sprites and models. MysteryBoxManager
 * reloads box data from the global config when flagged, on start or after a config update. Prizes
 * removed from the pool have their weight set to zero and are remembered so each reload can zero
 * them again. Token outfit prizes are removed once the player owns enough tokens. PrizeInstance
 * bundles a box, a prize, its UI data and a quantity, and RewardPrize credits it to the user.
 * Counters of daily video views decide between a gem reward and a random box.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using EvneDor;
using UnityEngine.Serialization;

#pragma warning disable 0219

namespace MysteryBox
{
	[Serializable]
	public class BoxUIData
	{
		public string     spriteName;

		[UILocalisationAttribute]
		public string localisedNameSingular;

		[UILocalisationAttribute]
		public string localisedNamePlural;

		[Tooltip("Exists in scene, turned on/off. Usually stored as a child of CutsceneManager")]
		public GameObject box3dModel;
	}   

	[Serializable]
	public class PrizeUIData
	{
		[UILocalisationAttribute("MysteryBox_")]
		public string	localisedName;

		public string 	atlasSprite;

		[Tooltip("Prefab instantiated into scene")]
		public GameObject 	rewardModelPrefab;
	}

	/// <summary>
	/// One rolled or forced prize, ready for display and for RewardPrize. prizeUIData can be null
	/// when no UI entry matches the name.
	/// </summary>
	public class PrizeInstance
	{
		public EMysteryBoxStyle style;
		
		public BoxData boxData;
		public PrizeData prizeData;

		public PrizeUIData prizeUIData;
		public BoxUIData   boxUIData;

		public int quantity;
	}

	// Set via global config or server
	[Serializable]
	public class PrizeData
	{
		[UILocalisationAttribute("MysteryBox_")]
		public string	localisedName;

		public float 	probabilityWeight = 1.0f;
		public int 		quantityMin = 1;
		public int 		quantityMax = 1;

		public int RandomQuantity()
		{
			// Unity's integer Range excludes the upper bound, so 1..3 yields 1 or 2. Equal bounds
			// yield that value.
			return UnityEngine.Random.Range(quantityMin, quantityMax);
		}
	}

	// Set via global config or server
	[Serializable]
	public class BoxData
	{
		// not stored, just grouping prizes.
		public EMysteryBoxType type;
		public List<PrizeData> prizes;

		public float GetTotalWeighting()
		{
			float totalWeight = 0.0f;

			for(int i=0; i<prizes.Count; i++)
			{
				totalWeight += prizes[i].probabilityWeight;
			}

			return totalWeight;
		}

		/// <summary>
		/// Scales weights to sum to 1. For example, [2,1,1] becomes [0.5,0.25,0.25]. A zero total
		/// is left untouched.
		/// </summary>
		public void NormaliseProbabilityWeightings()
		{
			float totalWeight = GetTotalWeighting();

			if(totalWeight > 0.0f && totalWeight != 1.0f) 
			{
				for(int i=0; i<prizes.Count; i++)
				{
					prizes[i].probabilityWeight = prizes[i].probabilityWeight / totalWeight;
				}
			}
		}

		/// <summary>
		/// Walks the cumulative weights. For example, with weights [2,1,1] and a roll of 2.5, the
		/// first check fails (0+2 is not above 2.5) and the second passes (2+1), so prize 1 wins. A
		/// zero-weight prize never passes, so removed prizes are skipped. Returns null for an empty
		/// list or all-zero weights.
		/// </summary>
		public PrizeData RandomPrize()
		{
			float totalWeight = GetTotalWeighting();
			
			// The float Range can return the total itself, which the second loop handles.
			float randWeight = UnityEngine.Random.Range(0.0f, totalWeight);
			float currWeight = 0.0f;

			for(int i=0; i<prizes.Count; i++)
			{
				if(currWeight + prizes[i].probabilityWeight > randWeight)
				{
					return prizes[i];
				}
				else
				{
					currWeight += prizes[i].probabilityWeight;
				}
			}

			// A roll equal to the total matches nothing above, so the last prize with weight is used.
			for(int i=prizes.Count-1; i>=0; i--)
			{
				if(prizes[i].probabilityWeight > 0.0f)
				{
					return prizes[i];
				}
			}

			return null;
		}
	}
	
	public class MysteryBoxManager : SingletonMonoBehaviour<MysteryBoxManager>
	{
		#region UI Data Setup
		[SerializeField]
		[Header("-= UI Prize Data =-")]
		private PrizeUIData[]	m_UIPrizeData;	


		[Header("-= UI Box Data =-")]
		[SerializeField]	private BoxUIData	m_UIBoxDataBoss;
		[FormerlySerializedAs("m_UIBoxDataTiers")]
		[SerializeField]	private	BoxUIData[]	m_UIBoxDataDefaultTiers;


		[Header("-= Token Outfit Names =-")]
		[SerializeField]	private string[] m_TokenOutfits;
		#endregion
		
		[Header("-= Debug Prize Override =-")]
		[SerializeField]	private bool m_ForceDebugPrizeData;
		[SerializeField]	private PrizeData m_DebugPrizeData;

		#region Debug Downloaded Data

		[Header("-= Debug - Downloaded from server =-")]
		[SerializeField]	private List<BoxData> m_boxData;
		/// <summary>
		/// Names of prizes taken out of the pool. They are kept across reloads so new box data can
		/// be zeroed again.
		/// </summary>
		private List<string> m_RemovedRewards = new List<string>();
		#endregion

		#region Reward Box Video AD
		private bool RewardBoxEnabled
		{
			// Zero or less free videos turns the feature off.
			get { return (RewardBoxMax > 0); }
		}
		public int RewardBoxMax
		{
			get
			{
				MoonBug.Log("RewardBoxMax = " + HTR2GlobalConfig.Instance.MaxFreeVideos());
				return HTR2GlobalConfig.Instance.MaxFreeVideos();
			}
		}
		#endregion

		void Start()
		{
			// Forces the first main-menu Update to load the box data.
			m_DataUpdatePending = true;

			HTR2GlobalConfig.Instance.OnValuesUpdated += () => {
				m_DataUpdatePending = true;
			};

			// GetBoxUIData indexes the default tiers by the enum value, so the two counts are
			// expected to match.
			if(Enum.GetNames(typeof(EMysteryBoxType)).Length != m_UIBoxDataDefaultTiers.Length)
			{
				Debug.LogError("[MysteryBoxMgr] Mismatch between number of tiers and UI data.", gameObject);
			}
		}

		private bool m_DataUpdatePending;
		void Update()
		{
			// Reloading is deferred to the main menu so box data is not replaced in the middle of
			// a run.
			if (GameController.Instance.state == GameController.State.MainMenu && m_DataUpdatePending)
			{
				UpdateFromGlobalConfig();
			}
		}

		#region Data retrieval and Data updating
		[ContextMenu("Update From Global Config")]
		public void UpdateFromGlobalConfig()
		{
			// Resolves problem where rewards were put back after removal on next access to prize data (eg. watching a video)
			if (m_boxData == null || m_DataUpdatePending)
			    m_boxData = HTR2GlobalConfig.Instance.GetMysteryBoxRewards();

			m_DataUpdatePending = false;

			
			// Reapplied after every call because a reload replaces the list that held the zeroed
			// weights.
			for(int i=0; i < m_RemovedRewards.Count; i++)
			{
				RemovePrize(m_RemovedRewards[i]);
			}

			CheckAllToken();
		}
		#endregion

		#region Get Items
		public BoxUIData GetBoxUIData(EMysteryBoxType lType, EMysteryBoxStyle lStyle)
		{
			switch(lStyle)
			{
				case EMysteryBoxStyle.Boss:
				{
					return m_UIBoxDataBoss;
				}

				case EMysteryBoxStyle.Default:
				{
					// A type past the end of the tier array uses the last tier.
					if((int)lType < m_UIBoxDataDefaultTiers.Length)
					{
						return m_UIBoxDataDefaultTiers[(int)lType];
					}
					else
					{
						return m_UIBoxDataDefaultTiers[m_UIBoxDataDefaultTiers.Length-1];
					}
				}
			}

			// Reached only for a style other than Boss or Default.
			return null;
		}

		private PrizeUIData GetPrizeUIData(string lLocalisedPrizeName)
		{
			for(int i=0; i<m_UIPrizeData.Length; i++)
			{
				if(m_UIPrizeData[i].localisedName == lLocalisedPrizeName)
				{
					return m_UIPrizeData[i];
				}
			}

			return null;
		}
		#endregion

		#region Remove Items
		/// <summary>
		/// Zeroes the weight of every matching prize in all boxes rather than deleting it, so list
		/// indices and other prizes are unaffected.
		/// </summary>
		private void RemovePrize(string lPrize)
		{
			for(int i=0; i<m_boxData.Count; i++)
			{
				foreach(PrizeData data in m_boxData[i].prizes)
				{
					if(data.localisedName == lPrize)
					{
						data.probabilityWeight = 0.0f;
					}
				}
			}

			if(!m_RemovedRewards.Contains(lPrize))
			{
				m_RemovedRewards.Add(lPrize);
			}
		}
		#endregion

		#region Generate Prizes
		private BoxData GetBoxData(EMysteryBoxType lType)
		{
			for(int i=0; i<m_boxData.Count; i++)
			{
				if(m_boxData[i].type == lType)
				{
					return m_boxData[i];
				}
			}

			Debug.LogError("Expected data for MysteryBoxType:"+lType, gameObject);
			// Falls back to the first box. An empty list makes this index throw.
			return m_boxData[0];
		}

		/// <summary>
		/// Converts a prize type to the name RewardPrize switches on. Unknown types log an error
		/// and become coins.
		/// </summary>
		public PrizeInstance SpecificPrize(ePrizeType lPrize, int lQuantity, EMysteryBoxType lType, EMysteryBoxStyle lStyle)
		{
			string prizeMessage;
			switch(lPrize)
			{
				case ePrizeType.Coin:
				{
					prizeMessage = LocalisationEnum.MysteryBox_Coin.ToString();
					break;
				}
				
				case ePrizeType.Gem:
				{
					prizeMessage = LocalisationEnum.MysteryBox_Gem.ToString();
					break;
				}
				
				case ePrizeType.StartBoost:
				{
					prizeMessage = LocalisationEnum.MysteryBox_StartBoost.ToString();
					break;
				}
				
				case ePrizeType.ScoreBoost:
				{
					prizeMessage = LocalisationEnum.MysteryBox_BoostScore.ToString();
					break;
				}
				case ePrizeType.RandomToken:
				{
					Debug.LogWarning("This is for testing only! Its not how token logic is supposed to work!");
					// Picks a token outfit at random and adds the same prefix that RewardPrize
					// strips later.
					prizeMessage ="MysteryBox_" + m_TokenOutfits[UnityEngine.Random.Range(0, m_TokenOutfits.Length)];
					break;
				}
				
				default:
				{
					Debug.LogError("[MysteryBoxManager] Unimplemented Prize type:"+lPrize);
					prizeMessage = LocalisationEnum.MysteryBox_Coin.ToString();
					break;
				}
			}
			return SpecificPrize(prizeMessage, lQuantity, lType, lStyle);
		}
		public PrizeInstance SpecificPrize(string lPrizeLocalisedName, int lQuantity, EMysteryBoxType lType, EMysteryBoxStyle lStyle)
		{

			UpdateFromGlobalConfig();

			PrizeInstance inst = new PrizeInstance();

			inst.style = lStyle;

			inst.boxData    = GetBoxData(lType);
			// A standalone PrizeData with a fixed quantity. It is not added to any box, so the
			// box's weights are untouched.
			inst.prizeData  = new PrizeData
			{
				localisedName = lPrizeLocalisedName,
				probabilityWeight = 1.0f,
				quantityMin = lQuantity,
				quantityMax = lQuantity
			};
			inst.quantity   = lQuantity;

			inst.prizeUIData = GetPrizeUIData(inst.prizeData.localisedName);
			inst.boxUIData   = GetBoxUIData(lType, lStyle);

			if(inst.prizeUIData == null)
			{
				Debug.LogError("[MysteryBoxMgr] Unknown Prize name:"+lPrizeLocalisedName);
			}

			return inst;
		}


		public PrizeInstance RandomPrize(EMysteryBoxType lType, EMysteryBoxStyle lStyle)
		{
			UpdateFromGlobalConfig();

			PrizeInstance inst = new PrizeInstance();

			inst.style = lStyle;

			inst.boxData    = GetBoxData(lType);
			inst.prizeData  = inst.boxData.RandomPrize();
			inst.quantity   = inst.prizeData.RandomQuantity();

			inst.prizeUIData = GetPrizeUIData(inst.prizeData.localisedName);
			inst.boxUIData   = GetBoxUIData(lType, lStyle);

			return inst;
		}


		/// <summary>
		/// Returns true only when a token reward completes an outfit's cost. That path returns
		/// before UI.Instance.UpdateValues, which only the false paths reach.
		/// </summary>
		public bool RewardPrize(PrizeInstance lPrize)
		{
			switch(lPrize.prizeData.localisedName)
			{
				case "MysteryBox_Coin":
				{
					User.Instance.IncrementSettingCloud( "Currency_Coins", lPrize.quantity );
					break;					
				}

				case "MysteryBox_Gem":
				{
					User.Instance.IncrementSettingCloud( "Currency_Gems",  lPrize.quantity );
					break;					
				}

				case "MysteryBox_BoostScore":
				{
					User.Instance.IncrementSettingCloud( "Boost_BoostScore",  lPrize.quantity );
					break;					
				}

				case "MysteryBox_StartBoost":
				{
					User.Instance.IncrementSettingCloud( "Boost_BoostStart",  lPrize.quantity );
					break;					
				}
				
				default:
				{
					// As long as the following check is always the default case it's fine
					// even if you remove "token_" from some of the names we check against.
					
					// First remove the Mystery Box prefix and be left with either "token_PIG..." or "Currency_..." or something else.
					string tokenName = lPrize.prizeData.localisedName.Replace("MysteryBox_",string.Empty);
					
					Tokens.TokenType tokenType = Tokens.TokenMgr.Instance.GetTokenType(tokenName);
					if(tokenType != null)
					{
						if(IncrementToken(tokenType, lPrize.quantity))
						{
							return true;
						}
					}
					else
						Debug.LogError("Unknown token. Unhandled mystery box prize: " + lPrize.prizeData.localisedName);
					break;					
				}
			}
			
			UI.Instance.UpdateValues();
			return false;
		}

		private bool IncrementToken(Tokens.TokenType lToken, int lQuantity)
		{
			Tokens.TokenMgr.Instance.IncrementTokens( lToken, lQuantity );

			return CheckToken(lToken);
		}

		private bool CheckToken(Tokens.TokenType lToken)
		{
			EvneDor.Store.Core.StoreItem item = StoreManager.Instance.GetStoreItem(lToken.RewardStoreItemName);
			if(item != null)
			{
				int currentTokensOwned = Tokens.TokenMgr.Instance.GetOwnedTokens(lToken);
				int tokensForOutfit;
				// Once owned tokens reach the outfit's cost, the outfit prize leaves every box.
				// For example, a cost of 10 with 10 owned removes it.
				if(Tokens.TokenMgr.Instance.TryGetTokenCost(item, out tokensForOutfit) && currentTokensOwned >= tokensForOutfit)
				{
					RemovePrize("MysteryBox_"+ lToken.RewardStoreItemName);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Run after every config update so outfits already earned stay out of the freshly loaded
		/// boxes.
		/// </summary>
		public void CheckAllToken()
		{
			for(int i=0; i<m_TokenOutfits.Length;i++)
			{
				Tokens.TokenType lToken = Tokens.TokenMgr.Instance.GetTokenType(m_TokenOutfits[i]);
				
				if(lToken == null)
				{
					Debug.LogError("MysteryBoxManager Expected token type for:"+m_TokenOutfits[i],gameObject);
					continue;
				}
				
				CheckToken(lToken);
			}

		}
		#endregion
		

		public void RewardDailyVideoAd()
		{
			int rewardGems = GameController.Instance.dailyVideoGemRewards;
			// Gems are given on the last allowed view and a random box otherwise. For example,
			// with a maximum of 3, views 0 and 1 give boxes and view 2 gives gems.
			if (FreeRewardType()) 
			{
				User.Instance.IncrementSettingCloud("Currency_Gems", rewardGems);
				UISingletonScreen<Message>.Instance.DisplaySimpleMessage( 
					LocalisationManager.Instance.GetLocalisation( LocalisationEnum.Congratulations), 
					string.Format(LocalisationManager.Instance.GetLocalisation( LocalisationEnum.ItemAwardedGeneric),
					              rewardGems, 
					              LocalisationManager.Instance.GetLocalisation((rewardGems==1)?LocalisationEnum.Currency_Gem:LocalisationEnum.Currency_Gems))
				);
			} 
			else 
			{
				UISingletonScreen<MysteryBoxRewardsPage>.Instance.AddPendingMysteryBoxPrize(UISingletonScreen<MysteryBoxRewardsPage>.Instance.m_MysteryBoxRequest_VideoAd.AddRandomPrize());
				UISingletonScreen<MysteryBoxRewardsPage>.Instance.ShowMenu();
			}

			// Counted after the reward, so FreeRewardType sees the number of views before this
			// one.
			User.Instance.IncrementSetting("RewardBoxViews",1);
			
		}

		public bool FreeRewardType()
		{
			int views = 0;
			User.Instance.GetSetting("RewardBoxViews",out views);
			if (RewardBoxEnabled && views >= RewardBoxMax - 1) 
			{
				return true;
			}
			return false;
		}

		public bool WatchedGemVideoToday()
		{
			int lLastVideoDailyKey = 0;
			User.Instance.GetSetting("LastGemVideo",out lLastVideoDailyKey);

			// Packs day, month and year into one integer, so two values match only on the same UTC
			// calendar day.
			int thisVideoDailyKey = DateTime.UtcNow.Year + DateTime.UtcNow.Month * 10000 + DateTime.UtcNow.Day * 1000000;

			return lLastVideoDailyKey == thisVideoDailyKey;
		}

		/// <summary>
		/// Resets the view counter on the first call of a new UTC day and stores that day's key. A
		/// reset leaves views at 0, so the check passes whenever the feature is on.
		/// </summary>
		public bool CanDisplayMysteryBoxReward()
		{
			int views = 0;
			int lastVideo = 0;
			User.Instance.GetSetting("LastGemVideo",out lastVideo);
			int thisVideo = DateTime.UtcNow.Year + DateTime.UtcNow.Month * 10000 + DateTime.UtcNow.Day * 1000000;
			if (thisVideo != lastVideo) 
			{
				User.Instance.SetSetting("RewardBoxViews",0);
				User.Instance.SetSetting("LastGemVideo",thisVideo);
			}
			else
			{
				User.Instance.GetSetting("RewardBoxViews",out views);
			}

			if(RewardBoxEnabled && views < RewardBoxMax)
			{
				return true;
			}

			return false;
		}
	}
}
