/*
 * Maps token types, keyed by their reward store item name, to counts kept in user cloud settings
 * under Token_ plus that name. Collecting tokens raises the count. Once it reaches the token cost,
 * read from the first cost of the matching store item, the item is bought and logged. IsUnlocked
 * checks either a prior purchase or the owned count against that cost.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using EvneDor.Store.Core;
using FFCloudUser;
using EvneDor.MiderelTrollRace2.StoreItems;

namespace Tokens
{
	public class TokenMgr : SingletonMonoBehaviour<TokenMgr>
	{
		#region Member Variables

		[SerializeField]
		private TokenType[] m_TokenTypeArray = new TokenType[0];

		private Dictionary<string, TokenType> m_TokenTypeDict;

		#endregion
		
		#region MonoBehaviour

		public override void Awake()
		{
			base.Awake();
			BuildDictionary();
		}

		public void Start()
		{
			// Registers each token key as an int cloud setting, using the same key format as
			// GetPrefsKey.
			for (int iTokenIndex = 0; iTokenIndex < m_TokenTypeArray.Length; iTokenIndex++)
			{
               SingletonMonoBehaviour<User>.Instance.AddCloudKeyValidation(new CloudPref
				{
					m_DataType = typeof(int),
					m_Key = "Token_" + m_TokenTypeArray[iTokenIndex].RewardStoreItemName
				});
			}
		}

		#endregion

		#region API

		public void BuildDictionary()
		{
			// Built once, lazily, from whichever caller comes first; names must be unique because
			// Dictionary.Add throws on a duplicate key.
			if (m_TokenTypeDict == null)
			{
				m_TokenTypeDict = new Dictionary<string, TokenType>();
				for( int iTokenIndex = 0; iTokenIndex < m_TokenTypeArray.Length; iTokenIndex++ )
				{
					m_TokenTypeDict.Add( m_TokenTypeArray[iTokenIndex].RewardStoreItemName, m_TokenTypeArray[iTokenIndex] );
				}
			}
		}

		public TokenType GetTokenType(string lItemName)
		{
			BuildDictionary();
			TokenType lTokenType;
			if (m_TokenTypeDict.TryGetValue(lItemName, out lTokenType))
			{
				return lTokenType;
			}
			return null;
		}

		public TokenType GetRandomTokenType()
		{
			// Random.Range with int bounds excludes the maximum, so any index in the array can
			// come up; an empty array leaves no valid index.
			return m_TokenTypeArray[UnityEngine.Random.Range(0, m_TokenTypeArray.Length)]; 
		}

		public bool IsUnlocked(StoreItem lStoreItem)
        {
            if (lStoreItem != null && lStoreItem.Costs[0] is TokenPackage)
            {
                int lTokens = 0;
                // The key is built from the store item's Name, and only the first cost entry is
                // considered.
                SingletonMonoBehaviour<User>.Instance.GetSetting(string.Format ("Token_{0}",lStoreItem.Name), out lTokens);
                if (lTokens >= ((TokenPackage)lStoreItem.Costs[0]).decryptedTokens)
                {
                    return true;
                }
            }
			return false;
        }

		public bool IsUnlocked(TokenType lTokenType)
		{
			StoreItem lStoreItem = StoreManager.Instance.GetStoreItem(lTokenType.RewardStoreItemName);
		
		 	if( SingletonMonoBehaviour<User>.Instance.CheckPurchase( lStoreItem.ItemId ) )
			{
				return true;
			}

			int lTokens;
			if( TryGetTokenCost(lStoreItem, out lTokens))
			{
				return GetOwnedTokens(lTokenType) >= lTokens;
			}

			// An item with no token cost counts as unlocked.
			return true;
		}


		public bool TryGetTokenCost(StoreItem lStoreItem, out int lTokens)
		{
			// Only the first cost entry is checked; a missing item, missing costs or a non-token
			// first cost give false with a cost of 0.
			if (lStoreItem != null && lStoreItem.Costs != null && lStoreItem.Costs[0] is TokenPackage)
			{
				lTokens = ((TokenPackage)lStoreItem.Costs[0]).decryptedTokens;
				return true;
			}

			lTokens = 0;
            return false;
		}

		public bool TryGetTokenCost(TokenType lTokenType, out int lTokens)
		{
			StoreItem lStoreItem = StoreManager.Instance.GetStoreItem(lTokenType.RewardStoreItemName);
		 	return TryGetTokenCost(lStoreItem, out lTokens);
		}

		public int GetOwnedTokens(TokenType lTokenType)
		{
			int lTokens;
            SingletonMonoBehaviour<User>.Instance.GetSetting( GetPrefsKey(lTokenType), out lTokens);
			return lTokens;
		}

		public bool IncrementTokens(TokenType lTokenType, int lDelta)
		{
            int lTokenCount = SingletonMonoBehaviour<User>.Instance.IncrementSettingCloud(GetPrefsKey(lTokenType), lDelta);

			StoreItem mStoreItem = StoreManager.Instance.GetStoreItem( lTokenType.RewardStoreItemName );

			int lCost;
			// The return value is not checked: with no token cost lCost stays 0, so any count of
			// at least 0 unlocks.
			TryGetTokenCost(lTokenType, out lCost);

			// E.g. cost 10, owned 8, delta 3: the new count 11 meets the cost, so the item is
			// purchased and true is returned. A missing store item still returns true without a
			// purchase.
			if (lTokenCount >= lCost)
			{
				if (mStoreItem != null)
				{
					MetricsManager.LogEvent("Unlocked " + mStoreItem.Name);
                    SingletonMonoBehaviour<User>.Instance.Purchase(mStoreItem.ItemId);
				}
				return true;
			}
			return false;
		}

		private string GetPrefsKey(TokenType lTokenType)
        {
			return "Token_" + lTokenType.RewardStoreItemName;
        }

		#endregion
	}

	
	[CreateAssetMenu(menuName = "Troll Race 2/Token Type", fileName="MyTokenType.asset")]
	public class TokenType : ScriptableObject
	{
		#region Member Variables 

		[FormerlySerializedAs("ItemName"), Tooltip("The StoreItem name this token applies to")]
		public string RewardStoreItemName;

		[Header("~ Presentation ~")]
		[UILocalisation]public string LocalisedNameSingular;
		[UILocalisation]public string LocalisedNamePlural;
		[Tooltip("Used by UI, a sprite to show how can this be collected (eg. mysterybox or crafting)")]
		public string SourceSprite;

		public eTokenSource TokenSource;
		#endregion

		#region API

		public string GetTokenSpriteName()
		{
			return "Chip_" + RewardStoreItemName;
		}

		#endregion
	}
}
