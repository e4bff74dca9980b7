/*
 * Shows a price or reward as an IAP label, a currency or custom sprite with a count label, or a
 * dice icon with a count label. Set hides every element and then turns on only those the type
 * needs, skipping any field that is unassigned. SetFromItem reads a store item's first cost and
 * maps it to a type and value for Set. HasReceivedCosts records whether Set has run since
 * SetFromItem last began.
 */
using UnityEngine;

public class PriceRewardLabel : MonoBehaviour
{
    public enum PriceRewardType
    {
        Coins,
        Gems,
        IAP,
        GreenDice,
        Other,
        MysteryBox,
        TreasureChest
    }

    [Header("-= Images =-")]
    [SerializeField]
    private UISprite m_Sprite;
    [SerializeField]
    private GameObject m_Dice;

    [Header("-= Labels =-")]
    [SerializeField]
    private UILabel m_SoftCurrencyCostLabel;
    [SerializeField]
    private UILabel m_IAPLabel;
    public bool HasReceivedCosts;

    /// <summary>
    /// Every element is hidden first so that a label reused with a new type does not keep the
    /// previous type's elements on screen.
    /// </summary>
    public void Set(string lValue, PriceRewardType lType, string lSpriteValue = null)
    {
        if (m_IAPLabel != null)
            m_IAPLabel.gameObject.SetActive(false);
        if (m_Sprite != null)
            m_Sprite.gameObject.SetActive(false);
        if (m_Dice != null)
            m_Dice.gameObject.SetActive(false);

        if (m_SoftCurrencyCostLabel != null)
            m_SoftCurrencyCostLabel.gameObject.SetActive(false);

        switch (lType)
        {
            // IAP prices go to the IAP label when one is assigned, and otherwise to the
            // soft-currency label.
            case PriceRewardType.IAP:
                if (m_IAPLabel != null)
                {
                    m_IAPLabel.gameObject.SetActive(true);
                    m_IAPLabel.text = lValue;
                }
                else if (m_SoftCurrencyCostLabel != null)
                {
                    m_SoftCurrencyCostLabel.gameObject.SetActive(true);
                    m_SoftCurrencyCostLabel.text = lValue;
                }
                break;
            case PriceRewardType.Coins:
            case PriceRewardType.Gems:
            case PriceRewardType.Other:
            case PriceRewardType.MysteryBox:
            case PriceRewardType.TreasureChest:
                if (m_Sprite != null)
                {
                    m_Sprite.gameObject.SetActive(true);
                    // Other always uses the given sprite name, and any type uses it when one is
                    // supplied; if that sprite cannot be set, the icon is hidden and only the
                    // count label remains. Without a name, Gems gets the gem icon and the other
                    // types get the coin icon.
                    if (lType == PriceRewardType.Other || !string.IsNullOrEmpty(lSpriteValue))
                    {
                        if (!SingletonMonoBehaviour<UI>.Instance.SetSprite(m_Sprite, lSpriteValue))
                            m_Sprite.gameObject.SetActive(false);
                    }
                    else
                    {
                        SingletonMonoBehaviour<UI>.Instance.SetSprite(m_Sprite, (lType == PriceRewardType.Gems) ? "Icon_Graphic_Gem" : "Icon_Graphic_Coin");
                    }

                }

                if (m_SoftCurrencyCostLabel != null)
                {
                    m_SoftCurrencyCostLabel.gameObject.SetActive(true);
                    m_SoftCurrencyCostLabel.text = lValue;
                }
                break;
            case PriceRewardType.GreenDice:
                if (m_Dice != null)
                {
                    m_Dice.SetActive(true);
                }

                if (m_SoftCurrencyCostLabel != null)
                {
                    m_SoftCurrencyCostLabel.gameObject.SetActive(true);
                    m_SoftCurrencyCostLabel.text = lValue;
                }
                break;

            default:
                break;
        }

        HasReceivedCosts = true;
    }

    public void SetFromItem(EvneDor.Store.Core.StoreItem lStoreItem)
    {
        // Cleared first so it stays false when the first cost matches none of the types below and
        // Set is never called.
        HasReceivedCosts = false;

        // A null item is shown as the localised free text, with type Other and no sprite name.
        if (lStoreItem == null)
        {
            Set(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Free), PriceRewardType.Other, null);
            return;
        }

        // Only Costs[0] is read, so the item must have at least one cost; any later costs are
        // ignored.
        if (lStoreItem.Costs[0] is EvneDor.Store.Core.InAppPurchaseCost)
        {
            string lCost;
            bool lResult = StoreManager.GetLabelCostOfItem(lStoreItem.Costs[0] as EvneDor.Store.Core.InAppPurchaseCost, out lCost);

            Set(lCost, PriceRewardType.IAP, null);

            return;
        }

        if (lStoreItem.Costs[0] is EvneDor.MiderelTrollRace2.StoreItems.GemPackage)
        {
            Set((lStoreItem.Costs[0] as EvneDor.MiderelTrollRace2.StoreItems.GemPackage).decryptedGems.ToString(), PriceRewardType.Gems);
            return;
        }
        if (lStoreItem.Costs[0] is EvneDor.MiderelTrollRace2.StoreItems.CoinPackage)
        {
            Set((lStoreItem.Costs[0] as EvneDor.MiderelTrollRace2.StoreItems.CoinPackage).decryptedCoins.ToString(), PriceRewardType.Coins);
            return;
        }
        if (lStoreItem.Costs[0] is EvneDor.MiderelTrollRace2.StoreItems.TokenPackage)
        {
            // The token sprite comes from the token type looked up by the item's name, and that
            // lookup needs the item to be a ClientStoreItem.
            Tokens.TokenType lTokenType = SingletonMonoBehaviour<Tokens.TokenMgr>.Instance.GetTokenType(((EvneDor.Store.Core.ClientStoreItem)lStoreItem).Name);
            Set((lStoreItem.Costs[0] as EvneDor.MiderelTrollRace2.StoreItems.TokenPackage).decryptedTokens.ToString(), PriceRewardType.Other, lTokenType.GetTokenSpriteName());
            return;
        }

    }
}
