/*
 * Popup reporting a crafted token and how many more are needed to unlock its reward.
 * ShowTokenCrafted shows it only when the token's reward store item exists, and it stores that
 * item name in m_ItemName. ShowMenu looks the token type up by that name to fill the title, the
 * progress text and the tile.
 */
using UnityEngine;
using EvneDor.Store.Core;
using Tokens;

public class CraftedTokenPopup : UISingletonItemScreen<CraftedTokenPopup>
{
	[SerializeField, Header("-= Crafted Token Popup =-")]
	private UILabel m_Title;
	[SerializeField]
	private UILabel m_ProgressText;
	[SerializeField]
	private TokenProgressTile m_TokenProgressTile;
	
	private TokenType m_TokenType;
	
	protected override string m_ScreenName
	{
		get
		{
			return name;
		}
	}

	public void ShowTokenCrafted(TokenType lTokenType)
	{
		if (lTokenType != null)
		{
			EvneDor.Store.Core.StoreItem lStoreItem = StoreManager.Instance.GetStoreItem(lTokenType.RewardStoreItemName);
			if (lStoreItem != null)
			{
				m_TokenType = lTokenType;
				m_ItemName = m_TokenType.RewardStoreItemName;
				ShowMenu();
			}
		}
	}

	public override void ShowMenu()
	{
		// With no item name set, a fixed store item name and a random token type are used.
		if (string.IsNullOrEmpty(m_ItemName))
		{
			m_ItemName = "hugocharacter_knight_outfit";
			m_TokenType = TokenMgr.Instance.GetRandomTokenType();
		}
		TokenType lTokenType = TokenMgr.Instance.GetTokenType(m_ItemName);
		EvneDor.Store.Core.StoreItem lStoreItem = StoreManager.Instance.GetStoreItem(lTokenType.RewardStoreItemName);

		m_Title.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Crafted_X, LocalisationManager.Instance.GetLocalisation(lTokenType.LocalisedNameSingular));
		int lCost;
		TokenMgr.Instance.TryGetTokenCost(lStoreItem, out lCost);
		int lOwned = TokenMgr.Instance.GetOwnedTokens(lTokenType);
		// The first argument is how many more are needed, for example a cost of 10 with 7 owned
		// gives 3.
		m_ProgressText.text = string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.CraftXMoreToUnlockCharacter), lCost - lOwned, LocalisationManager.Instance.GetLocalisation(lTokenType.RewardStoreItemName + "_promo"));
		m_TokenProgressTile.Initialise(lTokenType);
		
		base.ShowMenu();
	}

	public override void HideMenu()
	{
		// Only the token type is cleared; m_ItemName keeps its value for the next ShowMenu.
		m_TokenType = null;
		base.HideMenu();
	}
}
