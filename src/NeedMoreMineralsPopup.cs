/*
 * Popup that offers a crafting pack when the player lacks a craftable, and biases that pack's
 * rewards toward it. Initialise must run first; it stores the craftable and callback and looks up
 * the pack. ShowMenu builds the store tile and pushes GenerateRewards onto the crafting manager's
 * reward delegate stack, which HideMenu pops. A purchase through the tile reaches
 * OnPurchaseSuccess, which closes this popup, opens the mineral reveal popup and runs the caller's
 * callback.
 */
using System;
using BrivaRo.Crafting;
using EvneDor.Store.Core;
using UnityEngine;

public class NeedMoreMineralsPopup : UISingletonScreen<NeedMoreMineralsPopup>
{
    public UITexture m_DialogIcon;
    public UILabel m_Msg;
    public MiderelCraftingStoreTile m_ProductTilePrefab;
    public Transform m_ProductTileAnchor;
    public GameObject m_BuyNowButton;

    private MiderelCraftingStoreTile m_ProductTileInstance;
    private MiderelCraftable m_Craftable;
    private StoreItem m_CraftingPackItem;
    private Action m_OnPurchaseCallback;

    /// <summary>
    /// Store item id looked up in Initialise; being a public serialized field, it can be set per
    /// instance in the inspector.
    /// </summary>
    public int m_CraftingPackStoreItemId = 1000269;

    protected override string m_ScreenName
    {
        get
        {
            return name;
        }
    }

    public void Initialise(MiderelCraftable lCraftable, Action lOnPurchaseSuccess)
    {
        m_Craftable = lCraftable;
        m_CraftingPackItem = StoreManager.Instance.GetStoreItem(m_CraftingPackStoreItemId);
        m_OnPurchaseCallback = lOnPurchaseSuccess;
        if (m_CraftingPackItem == null)
        {
            Debug.LogError("Expected to find Crafting pack with store item id: " + m_CraftingPackStoreItemId);
        }
    }

    public override void ShowMenu()
    {
        base.ShowMenu();
        MiderelCraftingManager.Instance.PushGenerateRewardDelegate(GenerateRewards);
        StoreManager.Instance.ActiveStoreLocation = StoreManager.StoreLocation.Popup;
        m_Msg.text = string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.DoYouWantMoreX),
            MiderelCraftingManager.Instance.GetCraftableNameLocalised(m_Craftable, true));
        m_DialogIcon.mainTexture = MiderelCraftingManager.Instance.LoadIngredientTexture(m_Craftable);
        // Clearing the anchor first leaves only the tile created by this showing.
        Generic.DestroyChildren(m_ProductTileAnchor);
        m_ProductTileInstance = Instantiate(m_ProductTilePrefab);
        m_ProductTileInstance.Init(m_CraftingPackItem, OnPurchaseSuccess);
        Generic.ForceLayer(m_ProductTileInstance.gameObject, m_ProductTileAnchor.gameObject.layer);
        Generic.ObjectAttach(m_ProductTileInstance.transform, m_ProductTileAnchor);
        m_BuyNowButton.SetActive(!m_CraftingPackItem.IsDiscounted); //if the tile shows the discount, the Buy Now button becomes superfluous
    }

    public override void HideMenu()
    {
        // Delegate equality compares target and method, so this passes only when this popup's own
        // delegate was on top; one pushed later and not yet popped triggers the error.
        if (MiderelCraftingManager.Instance.PopGenerateRewardDelegate() != new MiderelCraftingManager.GenerateRewardsDelegate(GenerateRewards))
        {
            Debug.LogError("Expected NeedMoreMineralsPopup delegate. Future purchases may be broken");
        }
        StoreManager.Instance.ActiveStoreLocation = StoreManager.StoreLocation.Unknown;
        base.HideMenu();
    }

    /// <summary>
    /// Needs at least one reward when the craftable is absent. Example: with desired C, rewards A×3
    /// and B×1, and index 1 drawn, B is removed, giving C×1 and A×3. With index 0 drawn, A drops to
    /// 2, giving C×1, A×2 and B×1. Either way the total quantity stays 4.
    /// </summary>
    private CraftableInstance[] GenerateRewards(StoreItem lItem)
    {
        var rewards = new System.Collections.Generic.List<CraftableInstance>(MiderelCraftingManager.Instance.GenerateRewardsFromIAP(lItem));
        //if it contains the recipe we wanted it to, move that to the front so the user sees it. If not, just guarantee we get at least one
        int desiredItem = -1;
        for (int i = 0; i < rewards.Count; i++)
        {
            // Only the first matching entry is moved, and its quantity is left as is.
            if (rewards[i].Type == m_Craftable)
            {
                desiredItem = i;
                break;
            }
        }

        if (desiredItem != -1)
        {
            //move to front of list
            var tmp = rewards[desiredItem];
            rewards.RemoveAt(desiredItem);
            rewards.Insert(0, tmp);
        }
        else
        {
            //randomly sub out 1 for the one that we want
            int removedIndex = UnityEngine.Random.Range(0, rewards.Count);
            if (rewards[removedIndex].Quantity == 1)
            {
                rewards.RemoveAt(removedIndex);
            }
            else
            {
                rewards[removedIndex].Quantity--;
            }

            rewards.Insert(0, new CraftableInstance(m_Craftable, 1, false));
        }

        return rewards.ToArray();
    }

    private void OnPurchaseSuccess(StoreItem item)
    {
        MetricsManager.LogEventWithParameters("NeedMorePurchase",
            new System.Collections.Generic.Dictionary<string, string>
                { { "Item", item.Name } }, false);

        // Skipping HideMenu when already closed avoids popping the reward delegate a second time.
        if (IsScreenActive)
        {
            HideMenu();
        }

        UISingletonScreen<MineralRevealPopup>.Instance.Initialise(m_CraftingPackItem,
            MiderelCraftingManager.Instance.LastPurchasedIAPRewards);
        UISingletonScreen<MineralRevealPopup>.Instance.ShowMenu();
        // The caller's callback runs only after the reveal popup is shown.
        if (m_OnPurchaseCallback != null)
        {
            m_OnPurchaseCallback();
        }
    }

    /// <summary>
    /// Forwards to the tile built in ShowMenu, so it needs a prior showing.
    /// </summary>
    public void Purchase()
    {
        m_ProductTileInstance.BuyButtonPressed();
    }
}
