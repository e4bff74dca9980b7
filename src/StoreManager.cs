/*
 * Runs the game's store purchases on top of StoreManagerBase, reached through one shared
 * singleton. Purchase routes each item by its first cost: coin and gem prices are paid from the
 * user's cloud settings and completed at once, while in-app costs go to the base purchase flow
 * behind a wait panel. Both routes wrap the caller's completion callback so that metrics, screens
 * and the OnStoreItemPurchased event follow the result. ProcessItemRewards then grants the item's
 * rewards, following item references recursively, and MarkAsPurchased records ownership. A counter
 * shared by DisplayCancelButtonAfterTimeout and HidePurchaseWaitScreen guards the wait panel's
 * cancel button.
 */
using System;
using System.Collections.Generic;
using EvneDor;
using EvneDor.Store;
using EvneDor.Store.Core;
using EvneDor.MiderelTrollRace2;
using EvneDor.MiderelTrollRace2.StoreItems;
using BrivaRo.Store;
using System.Collections;
using UnityEngine;

    public class StoreManager : StoreManagerBase
    {
        #region Fields

        /// <summary>
        /// Its name as text goes into every purchase-location metric; as an enum field it reads
        /// Unknown until something sets it.
        /// </summary>
        public StoreLocation ActiveStoreLocation;
        /// <summary>
        /// Ties a cancel-button coroutine to the wait panel it was started for. Each new coroutine
        /// and each hide increments it, so a coroutine whose number no longer matches stays silent.
        /// </summary>
        private int m_delayedCancelButtonSafetyId = 0;
        #endregion
        #region Delegates

        /// <summary>
        /// Per-item callbacks for the three-argument Purchase overload, which picks one of them by
        /// the result's Success flag.
        /// </summary>
        public delegate void PurchaseSuccessHandler(StoreItem item);
        public delegate void PurchaseFailureHandler(StoreItem item);

        #endregion

        #region Public Events

        /// <summary>
        /// Raised only after Init has passed the store fronts to the base class and switched on
        /// receipt checks.
        /// </summary>
        public event Action OnStoreFrontsUpdated;
        /// <summary>
        /// Raised only on a successful result, and only after the caller's own callback has run.
        /// </summary>
        public event Action<StoreItem> OnStoreItemPurchased;

        #endregion

        #region Singleton

        public static StoreManager Instance { get; private set; }

        /// <summary>
        /// Creates the instance that Instance returns the first time the type is used; other
        /// instances made through the public constructor are not reachable through Instance.
        /// </summary>
        static StoreManager()
        {
            Instance = new StoreManager();
        }
        #endregion

        #region Constructors

        public StoreManager() : base()
        {

        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the base class's array itself rather than a copy, so changes made through it are
        /// seen by the base class.
        /// </summary>
        public StoreFront[] StoreFrontList { get { return m_StoreFronts; } }
        #endregion

        #region Public Methods

        public override void Init(StoreFront[] lStoreFronts)
        {
            base.Init(lStoreFronts);

            UnityIAPProvider.VerifyAppleReceipts = true;

            UnityIAPProvider.VerifyGoogleReceipts = true;

            if (OnStoreFrontsUpdated != null)
                OnStoreFrontsUpdated();

        }

        /// <summary>
        /// Builds a wrapped completion handler before any payment starts, so every route below
        /// reports through the same callback chain.
        /// </summary>
        public override void Purchase(StoreItem lStoreItem, IAPManager.IAPProvider.PurchaseCompleteHandler lOnComplete = null)
        {

            IAPManager.IAPProvider.PurchaseCompleteHandler lWrappedCompleteHandler;


            // Only the first cost chooses the wrapper and the route; later entries in Costs are
            // not examined in this method.
            if (!(lStoreItem.Costs[0] is InAppPurchaseCost))
            {
                // For coin, gem and other non-store costs the caller hears first, then the event
                // fires, and the event fires only on success.
                lWrappedCompleteHandler = delegate (IAPManager.IAPProvider.PurchaseResult result)
                {
                    if (lOnComplete != null)
                        lOnComplete(result);

                    if (result.Success)
                    {
                        if (OnStoreItemPurchased != null)
                            OnStoreItemPurchased(lStoreItem);
                    }
                };

            }
            else
            {
                // For store payments the wrapper logs revenue and location, hides the wait panel
                // and re-enables the back button before the caller is told.
                lWrappedCompleteHandler =
                    delegate (IAPManager.IAPProvider.PurchaseResult result)
                    {

                        if (result.Success)
                        {
                            InAppPurchaseCost iapCost = (InAppPurchaseCost)lStoreItem.Costs[0];

                            MetricsManager.LogStorePurchase(result.PlatformSpecificId, result.CurrencyCode, Convert.ToDouble(result.LocalPrice));

                            MetricsManager.LogLocationOfPurchase(true, result.PlatformSpecificId, ActiveStoreLocation.ToString());

                            HidePurchaseWaitScreen();

                            // Keeps the caller callback and the event together so both branches
                            // below can share them; the message branch hands this action to
                            // DisplaySimpleMessage instead of running it at once.
                            Action showPurchaseCompleteScreen = () =>
                            {
                                UI.Instance.UpdateValues();

                                if (lOnComplete != null)
                                    lOnComplete(result);

                                if (OnStoreItemPurchased != null)
                                    OnStoreItemPurchased(lStoreItem);
                            };

                            GameController.Instance.BackButtonEnabled = true;
                            // During an endless run or on the death screen, with no pause menu
                            // open, a toast is queued and the callbacks run immediately instead of
                            // a blocking message.
                            if (!UISingletonScreen<PauseMenu>.Instance.IsScreenActive && (GameController.Instance.state == GameController.State.Endless || GameController.Instance.state == GameController.State.Death))
                            {
                                ToastManager.Instance.QueueToast(ToastMessageData.CreateStoreItem(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.PurchaseComplete.ToString()), lStoreItem, null));
                                showPurchaseCompleteScreen();
                            }
                            else
                            {
                                //pop up that says thank you for your purchase.
                                UISingletonScreen<Message>.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Success.ToString())
                                    , LocalisationManager.Instance.GetLocalisation(LocalisationEnum.PurchaseComplete.ToString()), showPurchaseCompleteScreen, null);
                            }
                        }
                        else
                        {
                            //pop up that says that there is a connectivity issue.
                            HidePurchaseWaitScreen();
                            GameController.Instance.BackButtonEnabled = true;
                            // Every failed store payment is shown as a connectivity error. The
                            // caller gets the failed result through the message's callback, and
                            // OnStoreItemPurchased is not raised.
                            UISingletonScreen<Message>.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Title.ToString())
                                , LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity.ToString())
                                , () => { if (lOnComplete != null) lOnComplete(result); }
                                , null);
                        }
                    };
            }

            if (lStoreItem != null)
            {
                int coinPacakgeLeftOver = 0;
                // A negative result from DecrementSettingCloud is taken as too few coins. For
                // example, a return of 200 grants the item, while a return of -100 opens the
                // top-up popup instead.
                if (lStoreItem.Costs[0] is CoinPackage)
                {
                    coinPacakgeLeftOver = User.Instance.DecrementSettingCloud("Currency_Coins", ((CoinPackage)lStoreItem.Costs[0]).decryptedCoins);
                    if (coinPacakgeLeftOver >= 0)
                    {
                        if (!lStoreItem.Consumable)
                            MarkAsPurchased(lStoreItem);
                        // No store is involved, so the wrapper is called with a hand-made
                        // successful result, and the method returns before reaching base.Purchase.
                        ProcessItemRewards(lStoreItem);

                        MetricsManager.LogLocationOfPurchase(false, lStoreItem.Name, ActiveStoreLocation.ToString());
                        // Mission progress for spending is counted only on the coin route; the gem
                        // route below has no matching call.
                        MissionManager.Instance.IncrementMissionScore(Mission.EObjectiveType.k_spendCoins, ((CoinPackage)lStoreItem.Costs[0]).decryptedCoins);
                        lWrappedCompleteHandler(new IAPManager.IAPProvider.PurchaseResult() { Success = true });
                    }
                    else
                    {
                        // The popup's callback retries the whole purchase and passes the wrapper
                        // already built as the new completion callback.
                        UISingletonScreen<NeedMoreCurrencyPopup>.Instance.DisplayPanel(NeedMoreCurrencyPopup.ECurrencyType.Coins, ((CoinPackage)lStoreItem.Costs[0]).decryptedCoins, delegate 
                        {
                            Purchase(lStoreItem, lWrappedCompleteHandler);
                        });
                    }
                    return;
                }               
                else if(lStoreItem.Costs[0] is GemPackage)
                {
                    // Same flow as coins but drawn from the gem balance, with no mission progress
                    // recorded.
                    coinPacakgeLeftOver = User.Instance.DecrementSettingCloud("Currency_Gems", ((GemPackage)lStoreItem.Costs[0]).decryptedGems);
                    if(coinPacakgeLeftOver >= 0)
                    {
                        if (!lStoreItem.Consumable)
                            MarkAsPurchased(lStoreItem);
                        ProcessItemRewards(lStoreItem);

                        MetricsManager.LogLocationOfPurchase(false, lStoreItem.Name, ActiveStoreLocation.ToString());
                        lWrappedCompleteHandler(new IAPManager.IAPProvider.PurchaseResult() { Success = true });
                    }
                    else
                    {
                        UISingletonScreen<NeedMoreCurrencyPopup>.Instance.DisplayPanel(NeedMoreCurrencyPopup.ECurrencyType.Gems, ((GemPackage)lStoreItem.Costs[0]).decryptedGems, delegate
                        {
                            Purchase(lStoreItem, lWrappedCompleteHandler);
                        });
                    }
                    return;
                }
                else if(lStoreItem.Costs[0] is InAppPurchaseCost)
                {
                    // The back button is turned off and the wait panel is shown while the store
                    // runs; HidePurchaseWaitScreen in the wrapper undoes both.
                    GameController.Instance.BackButtonEnabled = false;
                    GameController.Instance.StartCoroutine(DisplayCancelButtonAfterTimeout());
                }
            }
            else
            {
                Debug.LogError("StoreManager.Purchase - StoreItem = null");
            }

            
            // Reached by in-app costs and by any other cost type; coin and gem prices have already
            // returned above.
            base.Purchase(lStoreItem, lWrappedCompleteHandler);
        }

        /// <summary>
        /// Turns the single result callback into separate success and failure callbacks, each given
        /// the item.
        /// </summary>
        public void Purchase(StoreItem lStoreItem, PurchaseSuccessHandler lOnPurchaseSuccess, PurchaseFailureHandler lOnPurchaseFailure)
        {
            Purchase(lStoreItem, delegate (IAPManager.IAPProvider.PurchaseResult result)
            {
                if (result.Success)
                {
                    if (lOnPurchaseSuccess != null)
                        lOnPurchaseSuccess(lStoreItem);
                }
                else
                {
                    if (lOnPurchaseFailure != null)
                        lOnPurchaseFailure(lStoreItem);
                }
            });
        }

        public void Purchase(StoreItem lStoreItem, Action<StoreItem> lOnPurchaseSuccess)
        {
            // Passes no failure callback, so a failed purchase reaches nothing the caller
            // supplied.
            Purchase(lStoreItem, new PurchaseSuccessHandler(lOnPurchaseSuccess), null);
        }

        /// <summary>
        /// Records a non-consumable item as owned by its ItemId, then walks its ItemReferenceReward
        /// entries recursively, so a bundle marks each item it points to. References that resolve
        /// to nothing are skipped.
        /// </summary>
        public void MarkAsPurchased(StoreItem lItem)
        {
            if (!lItem.Consumable)
                User.Instance.Purchase(lItem.ItemId);
            if (lItem.Rewards == null)
                return;
            for (int i = 0; i < lItem.Rewards.Length; i++)
            {
                if (lItem.Rewards[i] is ItemReferenceReward)
                {
                    StoreItem reference = FindItemFromReference(lItem.Rewards[i] as ItemReferenceReward);
                    if (reference != null)
                    {
                        MarkAsPurchased(reference);
                    }

                }
            }


        }

        /// <summary>
        /// Looks up the store front first and then the item inside it; a null reference returns
        /// null without any lookup.
        /// </summary>
        public StoreItem FindItemFromReference(ItemReferenceReward lReference)
        {
            if (lReference == null)
                return null;
            else
                return GetStoreItem(lReference.decryptedItemRef, GetStoreFront(lReference.decryptedStoreRef));
        }

        /// <summary>
        /// Linear search of one store front for the first item with this name whose first reward
        /// has the given upgrade level; returns null when nothing matches.
        /// </summary>
        public StoreItem FindItemUpgrade(StoreFront lStoreFront, string lName, int lLevel)
        {
            for (int i = 0; i < lStoreFront.Items.Length; i++)
            {
                if (lStoreFront.Items[i].Rewards[0] != null &&
                    lStoreFront.Items[i].Name == lName &&
                    ((GenericUpgrade)lStoreFront.Items[i].Rewards[0]).decryptedLevel == lLevel)
                    return lStoreFront.Items[i];
            }
            return null;
        }

        /// <summary>
        /// Grants currencies, boosts, upgrade levels, referenced items and craftables, opens the box
        /// of a mystery box item ("MysteryBox1" is Tier1) and marks non-consumables owned.
        /// </summary>
        public override void ProcessItemRewards(StoreItem lItem)
        {
            if (!lItem.Consumable)
                MarkAsPurchased(lItem);

            string lResourceName = lItem.GetResourceName();
            MysteryBox.EMysteryBoxType lTier;
            // The tier enum name is formed by swapping the MysteryBox prefix for Tier; a suffix
            // that matches no tier shows no box.
            if (lResourceName.StartsWith("MysteryBox") && EnumExtensions.TryParse("Tier" + lResourceName.Substring("MysteryBox".Length), out lTier))
                ShowMysteryBox(lTier);

            // A null Rewards array is treated as empty, so an item with no rewards still reaches
            // the UI refresh at the end.
            StoreRewardPackage[] lRewards = lItem.Rewards ?? new StoreRewardPackage[0];
            // Computed before the loop because the generic boost branch depends on any coin or gem
            // reward in the whole list, not only on those before it.
            bool lGivesCurrency = Array.Exists(lRewards, lReward => lReward is CoinRewardPackage || lReward is GemRewardPackage);
            bool lGivesCraftables = false;
            // Each reward takes the first branch its type matches. Coins, gems and boosts add to
            // cloud settings, while an upgrade overwrites the stored level instead of adding to
            // it.
            for (int i = 0; i < lRewards.Length; i++)
            {
                if (lRewards[i] is CoinRewardPackage)
                    User.Instance.IncrementSettingCloud("Currency_Coins", ((CoinRewardPackage)lRewards[i]).decryptedCoins);
                else if (lRewards[i] is GemRewardPackage)
                    User.Instance.IncrementSettingCloud("Currency_Gems", ((GemRewardPackage)lRewards[i]).decryptedGems);
                else if (lRewards[i] is BoostStartRewardPackage)
                    User.Instance.IncrementSettingCloud("Boost_BoostStart", ((BoostStartRewardPackage)lRewards[i]).decryptedCount);
                // Beside coins or gems the generic count is only the bonus already included in them.
                else if (lRewards[i] is GenericRewardPackage && !lGivesCurrency)
                    User.Instance.IncrementSettingCloud("Boost_" + lResourceName, ((GenericRewardPackage)lRewards[i]).decryptedCount);
                else if (lRewards[i] is GenericUpgrade)
                    User.Instance.SetSettingCloud("Upgrade_" + lItem.Name, ((GenericUpgrade)lRewards[i]).decryptedLevel);
                else if (lRewards[i] is ItemReferenceReward)
                {
                    // Referenced items go through this same method, so their own references,
                    // mystery boxes and craftables are handled too, and the UI refresh runs once
                    // per nested call.
                    StoreItem lReferenced = FindItemFromReference((ItemReferenceReward)lRewards[i]);
                    if (lReferenced != null)
                        ProcessItemRewards(lReferenced);
                }
                else if (lRewards[i] is CraftableRewardPackage || lRewards[i] is CraftableSpecificRewardPackage)
                    lGivesCraftables = true;
            }

            // Craftables are generated once per item, however many craftable rewards it lists.
            if (lGivesCraftables)
            {
                // The generator last pushed (e.g. by NeedMoreMineralsPopup) decides the pack's contents.
                MiderelCraftingManager.GenerateRewardsDelegate lGenerate = MiderelCraftingManager.Instance.PopGenerateRewardDelegate();
                // Reading the top of the stack is done by popping and pushing the same delegate
                // back, which leaves the stack unchanged. With nothing pushed, the IAP generator
                // is used.
                if (lGenerate != null)
                    MiderelCraftingManager.Instance.PushGenerateRewardDelegate(lGenerate);
                else
                    lGenerate = MiderelCraftingManager.Instance.GenerateRewardsFromIAP;
                var lCraftables = lGenerate(lItem);
                // Kept on the crafting manager so the contents of this purchase can be read after
                // it completes.
                MiderelCraftingManager.Instance.LastPurchasedIAPRewards = lCraftables;
                for (int i = 0; i < lCraftables.Length; i++)
                    MiderelCraftingManager.Instance.AddCraftableInventory(lCraftables[i].Type, lCraftables[i].Quantity);
            }

            UI.Instance.UpdateValues();
        }

        private void ShowMysteryBox(MysteryBox.EMysteryBoxType lTeir)
        {
            // When the character screen or the main shop is on top, the rewards page is flagged as
            // a popup before the prize is queued and the page is shown.
            if (UIScreen.TopScreen == UISingletonScreen<Character>.Instance || UIScreen.TopScreen == ShopMain.Instance)
            {
                UISingletonScreen<MysteryBoxRewardsPage>.Instance.m_Popup = true;
            }

            UISingletonScreen<MysteryBoxRewardsPage>.Instance.AddPendingMysteryBoxPrize(MysteryBox.MysteryBoxManager.Instance.RandomPrize(lTeir, MysteryBox.EMysteryBoxStyle.Default), null, false, null);
            UISingletonScreen<MysteryBoxRewardsPage>.Instance.ShowMenu();
        }

        /// <summary>
        /// Fills the label with the provider's price text and returns true. If that text is empty
        /// or ERROR, the label falls back to the localized Buy word and false is returned.
        /// </summary>
        public static bool GetLabelCostOfItem(InAppPurchaseCost lCost, out string lLabelText)
        {
            lLabelText = IAPManager.Provider.GetCostOfItem(lCost);
            if (string.IsNullOrEmpty(lLabelText) || lLabelText.Equals("ERROR"))
            {
                lLabelText = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Buy);
                return false;
            }

            return true;
        }

        public IEnumerator DisplayCancelButtonAfterTimeout( float timeout = 15f )
        {
            Debug.Log("DisplayCancelButtonAfterTimeout called");
            UI.Instance.DisplayPanel("Wait", true);

            // For example, the first call sets the id to 1. If the purchase finishes within the
            // timeout, HidePurchaseWaitScreen raises it to 2, the check below fails, and no cancel
            // button appears.
            int safetyIdAtTimeOfIssue = ++m_delayedCancelButtonSafetyId;
            while (timeout > 0.0f)
            {
                // Unscaled time keeps the countdown running even when the game's time scale is
                // zero.
                timeout -= Time.unscaledDeltaTime;
                yield return null;
            }
            Debug.Log("Timeout complete. id at issue: " + safetyIdAtTimeOfIssue + "   safety id: " + m_delayedCancelButtonSafetyId);
            if ( safetyIdAtTimeOfIssue == m_delayedCancelButtonSafetyId )
            {
                UI.Instance.DisplayWaitPanelWithCancelButton(true);
                // Subscribed only when the timer is still current, so the cancel button and its
                // handler appear together.
                UI.Instance.OnWaitBackButtonPressed += PurchaseWaitCancelButtonPressed;
            }
            else
            {
                Debug.Log("Faield safety check.");
            }
        }

        public void HidePurchaseWaitScreen()
        {
            // Incrementing the id here voids any cancel-button timer still counting down.
            ++m_delayedCancelButtonSafetyId;
            UI.Instance.DisplayWaitPanelWithCancelButton(false);
            GameController.Instance.BackButtonEnabled = true;
        }
        
        public void PurchaseWaitCancelButtonPressed()
        {
            // Unsubscribes before hiding, so a handler added for one wait panel is not left
            // attached when a later panel subscribes again.
            UI.Instance.OnWaitBackButtonPressed -= PurchaseWaitCancelButtonPressed;
            HidePurchaseWaitScreen();
        }
        #endregion
    /// <summary>
    /// Sent as text in purchase-location metrics through ActiveStoreLocation.
    /// </summary>
    public enum StoreLocation
    {
            Unknown = 0,
            Menu_Store = 1,
            Results_Store = 2,
            Popup = 3
    }
}
