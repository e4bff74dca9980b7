using System;
using System.Collections.Generic;
using BrivaRo.Crafting;
using BrivaRo.Crafting.Rewards;
using EvneDor.MiderelTrollRace2.StoreItems;
using EvneDor.Store.Core;
using UnityEngine;

/// <summary>
/// The game's crafting manager: minerals, crafted power-ups and tokens, their recipes, the
/// pending craft's timing and collection, and the craftables that crafting packs grant. The
/// profile holds its state through CraftingPlayerPrefsAdaptor.
/// </summary>
public class MiderelCraftingManager : CraftingManager
{
    public delegate CraftableInstance[] GenerateRewardsDelegate(StoreItem pItem);

    public static MiderelCraftingManager Instance { get; private set; }

    [SerializeField]
    private int m_GoldOnCraftingFail = 0;
    [SerializeField]
    private MiderelCraftable[] m_Minerals = new MiderelCraftable[0];
    [SerializeField]
    private MiderelCraftablePickup[] m_Pickups = new MiderelCraftablePickup[0];
    [SerializeField]
    private MiderelCraftableToken[] m_Tokens = new MiderelCraftableToken[0];
    [SerializeField]
    private MiderelCraftingRecipe[] m_RecipeList = new MiderelCraftingRecipe[0];

    private Craftable[] m_Rewards;
    private Stack<GenerateRewardsDelegate> m_GenerateRewardDelegates = new Stack<GenerateRewardsDelegate>();
    private PendingCraftable m_StartedPending;

    public event Action<PendingCraftable> OnCraftingStart;

    public int GoldOnCraftingFail
    {
        get { return m_GoldOnCraftingFail; }
    }

    /// <summary>
    /// The craftables granted by the last crafting pack bought.
    /// </summary>
    public CraftableInstance[] LastPurchasedIAPRewards { get; set; }

    /// <summary>
    /// The crafted power-ups and tokens.
    /// </summary>
    public Craftable[] AllRewards
    {
        get { return m_Rewards; }
    }

    /// <summary>
    /// The first pending craft, or null.
    /// </summary>
    public PendingCraftable NextPending
    {
        get { return PendingCraftables.Count > 0 ? PendingCraftables[0] : null; }
    }

    private void Awake()
    {
        Instance = this;
        List<Craftable> lRewards = new List<Craftable>(m_Pickups);
        lRewards.AddRange(m_Tokens);
        m_Rewards = lRewards.ToArray();
        List<Craftable> lAll = new List<Craftable>(m_Minerals);
        lAll.AddRange(m_Rewards);
        Init(lAll.ToArray(), m_RecipeList, new CraftingPlayerPrefsAdaptor());
    }

    #region Pending Crafts

    public override bool AttemptCraft(CraftableInstance[] pIngredients)
    {
        if (!base.AttemptCraft(pIngredients))
        {
            return false;
        }
        // Announced on the next frame, once the display that asked has taken the ingredients off
        // its slots, so that the table then shows them used.
        m_StartedPending = PendingCraftables[PendingCraftables.Count - 1];
        return true;
    }

    private void Update()
    {
        if (m_StartedPending != null)
        {
            PendingCraftable lStarted = m_StartedPending;
            m_StartedPending = null;
            if (OnCraftingStart != null && PendingCraftables.Contains(lStarted))
            {
                OnCraftingStart(lStarted);
            }
        }
    }

    /// <summary>
    /// Time left of pPending, or of the next pending craft when none is given.
    /// </summary>
    public TimeSpan GetRemainingTime(PendingCraftable pPending = null)
    {
        if (pPending == null)
        {
            pPending = NextPending;
        }
        return pPending == null ? TimeSpan.Zero : GetPendingTimeRemaining(pPending);
    }

    public string GetRemainingString(bool pSingleUnit)
    {
        return GetDurationString(GetRemainingTime(), pSingleUnit);
    }

    /// <summary>
    /// pSingleUnit gives the largest unit rounded up as "value unit" (e.g. "2 h"); otherwise the
    /// span reads like "1h 30m", with seconds under an hour.
    /// </summary>
    public string GetDurationString(TimeSpan pTime, bool pSingleUnit)
    {
        if (!pSingleUnit)
        {
            return pTime.ToReadableString(pTime.TotalHours < 1, true);
        }
        if (pTime.TotalHours >= 1)
        {
            return Mathf.CeilToInt((float)pTime.TotalHours) + " h";
        }
        if (pTime.TotalMinutes >= 1)
        {
            return Mathf.CeilToInt((float)pTime.TotalMinutes) + " m";
        }
        return Mathf.CeilToInt((float)pTime.TotalSeconds) + " s";
    }

    public CraftingRecipe GetRecipeFromPending()
    {
        return NextPending == null ? null : Recipes.FindRecipeByName(NextPending.RecipeName).Recipe;
    }

    /// <summary>
    /// Hands out the rewards of every finished craft; a crafted power-up or token then goes where
    /// it belongs through OnInventoryAdded.
    /// </summary>
    public void CollectPendingCraftables()
    {
        List<PendingCraftable> lFinished = PendingCraftables.FindAll(p => GetPendingTimeRemaining(p) <= TimeSpan.Zero);
        for (int i = 0; i < lFinished.Count; i++)
        {
            CraftingRecipe lRecipe = Recipes.FindRecipeByName(lFinished[i].RecipeName).Recipe;
            for (int j = 0; lRecipe != null && j < lRecipe.Rewards.Length; j++)
            {
                CraftableInstance lReward = lRecipe.Rewards[j];
                AddCraftableInventory(lReward.Type, lReward.Quantity);
                if (lReward.Type is MiderelCraftableReward)
                {
                    ((MiderelCraftableReward)lReward.Type).OnInventoryAdded(lReward.Quantity);
                }
            }
            PendingCraftables.Remove(lFinished[i]);
        }
        SavePendingCraftables();
        RaiseInventoryModified();
    }

    #endregion

    #region Names and Assets

    public string GetCraftableNameLocalised(Craftable pCraftable, bool pPlural = false)
    {
        return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisationPlural("Crafting_" + pCraftable.Identifier + "_Title", pPlural ? 2 : 1);
    }

    public string GetRecipeNameLocalised(CraftingRecipe pRecipe)
    {
        return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("Crafting_" + pRecipe.Identifier + "_Title");
    }

    public string GetRecipeDescriptionLocalised(CraftingRecipe pRecipe)
    {
        return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("Crafting_" + pRecipe.Identifier + "_Description");
    }

    public string CalculateIngredientPackDescription(CraftableRewardPackage pPackage)
    {
        return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(pPackage.decryptedCount == 1 ? LocalisationEnum.Crafting_Desc_Ingredient : LocalisationEnum.Crafting_Desc_Ingredients, pPackage.decryptedCount);
    }

    public string CalculateIngredientPackDescription(CraftableSpecificRewardPackage pPackage)
    {
        Craftable lCraftable = FindCraftable(pPackage.decryptedCraftable);
        string lName = lCraftable != null ? GetCraftableNameLocalised(lCraftable, pPackage.decryptedCount != 1) : pPackage.decryptedCraftable;
        return string.Format("{0} {1}", pPackage.decryptedCount, lName);
    }

    public Texture2D LoadIngredientTexture(Craftable pCraftable)
    {
        return Resources.Load<Texture2D>("Crafting/Textures/" + pCraftable.Identifier);
    }

    public GameObject LoadIngredientModel(Craftable pCraftable)
    {
        return Resources.Load<GameObject>("Crafting/Models/" + pCraftable.Identifier);
    }

    #endregion

    #region Metrics

    public void LogCraftingEvent(string pEvent, bool pSession)
    {
        MetricsManager.LogEvent(pEvent, pSession);
    }

    public static void LogCraftingEventWithParameters(string pEvent, Dictionary<string, string> pParameters, bool pSession)
    {
        MetricsManager.LogEventWithParameters(pEvent, pParameters, pSession);
    }

    #endregion

    #region Crafting Packs

    public void PushGenerateRewardDelegate(GenerateRewardsDelegate pGenerate)
    {
        m_GenerateRewardDelegates.Push(pGenerate);
    }

    /// <summary>
    /// Null when none is pushed.
    /// </summary>
    public GenerateRewardsDelegate PopGenerateRewardDelegate()
    {
        return m_GenerateRewardDelegates.Count > 0 ? m_GenerateRewardDelegates.Pop() : null;
    }

    /// <summary>
    /// A random pack's count is drawn from the ingredients; a specific pack gives its named
    /// craftable.
    /// </summary>
    public CraftableInstance[] GenerateRewardsFromIAP(StoreItem pItem)
    {
        List<CraftableInstance> lRewards = new List<CraftableInstance>();
        StoreRewardPackage[] lPackages = pItem.Rewards ?? new StoreRewardPackage[0];
        for (int i = 0; i < lPackages.Length; i++)
        {
            if (lPackages[i] is CraftableRewardPackage)
            {
                CraftableRewardList.AddRandom(lRewards, AllIngredients, ((CraftableRewardPackage)lPackages[i]).decryptedCount);
            }
            else if (lPackages[i] is CraftableSpecificRewardPackage)
            {
                CraftableSpecificRewardPackage lSpecific = (CraftableSpecificRewardPackage)lPackages[i];
                Craftable lCraftable = FindCraftable(lSpecific.decryptedCraftable);
                if (lCraftable != null)
                {
                    CraftableRewardList.Add(lRewards, lCraftable, lSpecific.decryptedCount);
                }
            }
        }
        return lRewards.ToArray();
    }

    #endregion
}
