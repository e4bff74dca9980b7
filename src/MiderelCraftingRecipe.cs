/*
 * A recipe asset that adds a promo-tile flag and special handling when the first reward is a
 * crafting token. Such a recipe counts as disabled once its token is unlocked. Its description
 * then shows how many tokens are still needed.
 */
using Tokens;
using UnityEngine;

[CreateAssetMenu(menuName = "Crafting/Miderel Crafting Recipe")]
public class MiderelCraftingRecipe : BrivaRo.Crafting.CraftingRecipe
{
    [Tooltip("If enabled, the special tile will be used, to highlight the recipe.")]
    public bool UsePromoTile;

    public bool IsDisabled()
    {
        var lToken = GetFirstCraftableTokenReward();

        if (lToken)
        {
            return TokenMgr.Instance.IsUnlocked(lToken.TokenType);
        }


        // Recipes without a token reward are never disabled.
        return false;
    }

    private MiderelCraftableToken GetFirstCraftableTokenReward()
    {
        if (this.Rewards.Length > 0 && this.Rewards[0].Type is MiderelCraftableToken)
        {
            return (MiderelCraftableToken)this.Rewards[0].Type;
        }

        return null;
    }

    public virtual string GetDescriptionLocalised()
    {
        var lToken = GetFirstCraftableTokenReward();
        if (lToken)
        {
            int lCost;

            TokenMgr.Instance.TryGetTokenCost(lToken.TokenType, out lCost);
            int lOwned = TokenMgr.Instance.GetOwnedTokens(lToken.TokenType);

            // For a cost of 5 with 2 owned, the description shows "3". If more are owned than the
            // cost, the number is negative.
            return LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Crafting_GenericToken_Description, (lCost - lOwned).ToString(), LocalisationManager.Instance.GetLocalisation(lToken.TokenType.RewardStoreItemName + "_promo"));
        }


        return MiderelCraftingManager.Instance.GetRecipeDescriptionLocalised(this);
    }
}
