/*
 * When crafted units of this reward reach the inventory, they become tokens of the chosen type and
 * are removed from the crafting inventory.
 */
using BrivaRo.Crafting;
using UnityEngine;
using Tokens;

[CreateAssetMenu(menuName = "Crafting/Miderel Craftable Reward/Token")]
public class MiderelCraftableToken : MiderelCraftableReward
{
    [Tooltip("The token that this creates")]
    public TokenType TokenType;

    public override void OnInventoryAdded(int lQuantity)
    {
        SingletonMonoBehaviour<TokenMgr>.Instance.IncrementTokens(TokenType, lQuantity);

        MiderelCraftingManager.Instance.RemoveCraftableInventory(this, lQuantity);
    }
}
