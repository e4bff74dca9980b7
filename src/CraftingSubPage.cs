/*
 * Drives the crafting tab: the craft button, a countdown with a gem-priced skip, and collecting a
 * finished craft. Show subscribes to store, crafting manager and crafting table events and sets
 * the display from any pending craft. Over the following frames it advances the tutorial, sets up
 * the cutscene camera and enables the crafting table. A pending craft with time left starts _Tick,
 * which updates the timer and skip price until time runs out and then switches to the collect
 * state. Hide removes the manager and table handlers and stops the tick.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BrivaRo.Crafting;
using Tokens;
using EvneDor.MiderelTrollRace2.StoreItems;
using EvneDor.Store.Core;

public class CraftingSubPage : CraftingPage.CraftingSubPageBase
{
    #region Public Variables

    #region Main Display
    [SerializeField]
    private GameObject         m_CraftButton;
    [SerializeField]
    private GameObject         m_TimerGroup;
    [SerializeField]
    private GameObject         m_SkipGroup;
    [SerializeField]
    private UILabel            m_TimerValueLabel;
    [SerializeField]
    private UILabel            m_TimerUnitLabel;
    [SerializeField]
    private GameObject         m_CollectButton;
    [SerializeField]
    private PriceRewardLabel   m_SkipCostLabel;
    [SerializeField]
    private GameObject         m_ScrollBlocker;

    [SerializeField]
    private float m_CollectPromptDuration;
    [SerializeField]
    private TweenPosition m_AnchorTween;
    [SerializeField]
    private FancyLabel m_PromptDisplay;
    [SerializeField]
    private FancyLabel m_AlternateLinePromptDisplay;

    #endregion
    #endregion

    #region Private Variables

    /// <summary>
    /// Source of the per-hour skip price. It is fetched again on each Show and on each store front
    /// update, and a fallback item is built if the store lacks it.
    /// </summary>
    private StoreItem     m_BaseSkipStoreItem;
    private Coroutine     m_TickCoroutine;

    #endregion

    #region Public Methods

    public override void Show()
    {
        base.Show();
        // Removing each handler before adding it keeps a single subscription when the page is
        // shown repeatedly.
        StoreManager.Instance.OnStoreFrontsUpdated -= _RefreshSkipItem;
        StoreManager.Instance.OnStoreFrontsUpdated += _RefreshSkipItem;
        _RefreshSkipItem();

        MiderelCraftingManager.Instance.OnCraftingStart -= _OnCraftingStart;
        MiderelCraftingManager.Instance.OnCraftingStart += _OnCraftingStart;
        UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.OnCraftingWindowUpdated -= _CraftingDisplayUpdated;
        UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.OnCraftingWindowUpdated += _CraftingDisplayUpdated;
            
        _SetDisplay();

        //Movement tween to center when craft window open
        m_AnchorTween.transform.localPosition = m_AnchorTween.from;
        // The camera focal point starts at the tween's from position, and Update keeps it in step
        // while the tween plays.
        SingletonMonoBehaviour<CutsceneManager>.Instance.CameraCenterFlocalPosition = new Vector2(m_AnchorTween.transform.localPosition.x, m_AnchorTween.transform.localPosition.y);
        m_AnchorTween.ResetToBeginning();
        m_AnchorTween.PlayForward();

        StartCoroutine(_PostShowFrame());
    }

    /// <summary>
    /// The yields space out the tutorial step, the camera setup and the crafting table enable, so
    /// the table is switched on last.
    /// </summary>
    private IEnumerator _PostShowFrame()
    {
        yield return null;
        yield return null;
        if(!SingletonMonoBehaviour<CraftingTutorial>.Instance.TutorialComplete)
        {
            SingletonMonoBehaviour<CraftingTutorial>.Instance.StartNextStage();
        }
        yield return null;

        SingletonMonoBehaviour<CutsceneManager>.Instance.StopCutscene();
        SingletonMonoBehaviour<CutsceneManager>.Instance.CutsceneCameraGameObject = true;
        SingletonMonoBehaviour<CutsceneManager>.Instance.CutsceneCamera.depth = 15;
        UISingletonScreen<CraftingPage>.Instance.InventoryDisplay.Refresh();

        //Wait a single frame before showing crafting assets so we don't do so before the camera has finished setting up
        yield return null;
        UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.gameObject.SetActive(true);
    }

    private void _CraftingDisplayUpdated()
    {
        // The craft button appears only with three or more ingredients; with two it stays hidden.
        bool lCanCraft = UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.IngredientCount >= 3;
        m_CraftButton.SetActive(lCanCraft);
        // Once crafting is possible, any prompt still on screen is dismissed at once.
        if(lCanCraft)
        {
            if(m_PromptDisplay.gameObject.activeInHierarchy)
            {
                m_PromptDisplay.HideImmediate();
            }

            if(m_AlternateLinePromptDisplay.gameObject.activeInHierarchy)
            {
                m_AlternateLinePromptDisplay.HideImmediate();
            }
        }
    }

    /// <summary>
    /// A pending craft goes through the same path as a newly started one, so reopening mid-craft
    /// restores the timer or collect state. With nothing pending, the timer and collect button are
    /// both hidden.
    /// </summary>
    private void _SetDisplay()
    {
        if(MiderelCraftingManager.Instance.NextPending != null)
        {
            _OnCraftingStart(MiderelCraftingManager.Instance.NextPending);
        }
        else
        {
            m_TimerGroup.SetActive(false);
            m_CollectButton.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the craft button whatever the remaining time. With time left it shows the timer,
    /// starts the tick and sets NeedToSee. With none left it plays the collection animation and
    /// clears NeedToSee.
    /// </summary>
    private void _OnCraftingStart(PendingCraftable lPending)
    {
        UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.SetCraftInProgress(lPending);
        m_CraftButton.SetActive(false);
        TimeSpan lTime = MiderelCraftingManager.Instance.GetRemainingTime(lPending);
        if(lTime.TotalSeconds > 0)
        {
            m_CollectButton.SetActive(false);
            m_TimerGroup.SetActive(true);
            // Skipping is offered only once the crafting tutorial is complete.
            m_SkipGroup.SetActive(SingletonMonoBehaviour<CraftingTutorial>.Instance.TutorialComplete);
            // Any earlier tick is stopped before m_TickCoroutine is replaced.
            _StopTick();
            m_TickCoroutine = StartCoroutine(_Tick());
            CraftingCompletePopup.NeedToSee = true;
        }
        else
        {
            CraftingRecipe lRecipe = MiderelCraftingManager.Instance.GetRecipeFromPending();
            // The collected prompt and the collect button wait until the collection animation
            // calls back.
            UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.PlayCollection(lRecipe, () =>
            {
                m_AlternateLinePromptDisplay.Show(
                    string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Crafting_Collected), MiderelCraftingManager.Instance.GetRecipeNameLocalised(lRecipe)),
                    0f
                );
                m_CollectButton.SetActive(true);
            });
            m_TimerGroup.SetActive(false);
            CraftingCompletePopup.NeedToSee = false;
        }
    }

    public override void Hide()
    {
        base.Hide();
        MiderelCraftingManager.Instance.OnCraftingStart -= _OnCraftingStart;
        // Stops the cutscene and turns off the crafting table that _PostShowFrame enabled.
        SingletonMonoBehaviour<CutsceneManager>.Instance.StopCutscene();
        UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.gameObject.SetActive(false);
        UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.OnCraftingWindowUpdated -= _CraftingDisplayUpdated;
        _StopTick();
    }

    public override void CraftingClosed()
    {
        base.CraftingClosed();
        // The inventory is cleared only when the whole screen closes, not on a tab switch.
        UISingletonScreen<CraftingPage>.Instance.InventoryDisplay.ClearAll();
    }

    public void CraftButtonCallback()
    {
        // One craft at a time: the press is ignored while an attempt is running or a craft is
        // still pending.
        if(!UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.IsAttempting && MiderelCraftingManager.Instance.NextPending == null)
        {
            UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.AttemptCraft(true);
            if(!SingletonMonoBehaviour<CraftingTutorial>.Instance.TutorialComplete)
            {
                SingletonMonoBehaviour<CraftingTutorial>.Instance.CraftButtonPressed();
            }
        }
    }

    public void CollectButtonCallback()
    {
        // The recipe is read before collecting, so the closure below uses the recipe of the craft
        // just collected.
        CraftingRecipe lRecipe = MiderelCraftingManager.Instance.GetRecipeFromPending();
        m_CollectButton.SetActive(false);
        UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.ClearDisplay();
        MiderelCraftingManager.Instance.CollectPendingCraftables();
        // Runs after the collection so the display is redrawn from whatever is still pending.
        _SetDisplay();

        //Show prompt when display clears
        m_AlternateLinePromptDisplay.Hide(() => 
        {
            // Only the first reward decides which popup appears. A recipe with no rewards takes
            // the inventory prompt branch.
            CraftableInstance lInstance = lRecipe.Rewards.Length > 0 ? lRecipe.Rewards[0] : null;
            if(lInstance != null && lInstance.Type is MiderelCraftableToken)
            {
                MiderelCraftableToken lCraftableToken = (MiderelCraftableToken)lInstance.Type;
                // An already unlocked token opens the token unlock screen for its reward store
                // item; otherwise the crafted token popup shows.
                if(TokenMgr.Instance.IsUnlocked(lCraftableToken.TokenType))
                {
                    UISingletonItemScreen<TokenUnlock>.Instance.ShowTokenUnlock(lCraftableToken.TokenType.RewardStoreItemName);
                    UISingletonItemScreen<TokenUnlock>.Instance.ShowMenu();
                }
                else
                {
                    UISingletonItemScreen<CraftedTokenPopup>.Instance.ShowTokenCrafted(lCraftableToken.TokenType);
                }
            }
            else
            {
                string lText = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Crafting_Collected_Inventory);
                m_PromptDisplay.Show(lText, m_CollectPromptDuration, null,                    
                () =>
                {
                    if(!SingletonMonoBehaviour<CraftingTutorial>.Instance.TutorialComplete)
                    {
                        // Spaces are stripped from the identifier, so "Iron Bar" sends
                        // "CraftComplete_IronBar".
                        SingletonMonoBehaviour<CraftingTutorial>.Instance.ProcessMessage("CraftComplete_" + lRecipe.Identifier.Replace(" ", string.Empty));
                    }
                });
            }
        }); 
    }

    private void _RefreshSkipItem()
    {
        m_BaseSkipStoreItem = StoreManager.Instance.GetStoreItem("CraftingSkipHour");
        // Without the store item the skip price would have no base, so a consumable fallback
        // costing 2 gems per hour is built.
        if(m_BaseSkipStoreItem == null)
        {
            Debug.LogError("Failed to locate base item for crafting skip in store fronts, generating basic fallback.");
            m_BaseSkipStoreItem = new StoreItem()
            {
                Name = "CraftingSkipHour",
                ItemId = 0,
                ItemEnabled = true,
                Consumable = true,
                Costs = new StoreCostPackage[]
                {
                    new GemPackage()
                    {
                        Gems = 2
                    }
                }
            };
            // Encrypted before use, as the per-hours item in SkipButtonCallback is.
            m_BaseSkipStoreItem.Encrypt();
        }
    }

    /// <summary>
    /// Prices the skip by whole hours rounded up. With a 2-gem base and 1h12m left, TotalHours 1.2
    /// rounds to 2, giving 4 gems.
    /// </summary>
    public void SkipButtonCallback()
    {
        TimeSpan lRemaining = MiderelCraftingManager.Instance.GetRemainingTime();
        int lHoursRemaining = Mathf.CeilToInt((float)lRemaining.TotalHours);
        // A one-off item named by the hour count, such as CraftingSkipHours_2, that reuses the
        // base item's ItemId.
        StoreItem lStoreItem = new StoreItem()
        {
            Name = "CraftingSkipHours_" + lHoursRemaining,
            ItemId = m_BaseSkipStoreItem.ItemId,
            ItemEnabled = true,
            Consumable = true,
            Costs = new StoreCostPackage[]
            {
                new GemPackage()
                {
                    Gems = lHoursRemaining * (m_BaseSkipStoreItem.Costs[0] as GemPackage).decryptedGems
                }
            }
        };
        lStoreItem.Encrypt();

        StoreManager.Instance.Purchase(lStoreItem, _OnSkipCompelte);
    }

    /// <summary>
    /// After payment, the pending craft's time is completed and the countdown stopped, then the
    /// redraw takes the collection path.
    /// </summary>
    private void _OnSkipCompelte(StoreItem lItem)
    {
        MiderelCraftingManager.Instance.CompletePendingTime(MiderelCraftingManager.Instance.NextPending);
        _StopTick();
        _SetDisplay();
    }

    /// <summary>
    /// Keeps the cutscene camera's focal point on the anchor tween each frame while this page is
    /// current.
    /// </summary>
    public override void Update()
    {
        base.Update();
        SingletonMonoBehaviour<CutsceneManager>.Instance.CameraCenterFlocalPosition = new Vector2(m_AnchorTween.transform.localPosition.x, m_AnchorTween.transform.localPosition.y);
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Clears the reference as well, so a later check sees no tick running.
    /// </summary>
    private void _StopTick()
    {
        if(m_TickCoroutine != null)
        {
            StopCoroutine(m_TickCoroutine);
            m_TickCoroutine = null;
        }
    }

    /// <summary>
    /// Loops only while the timer group is visible, refreshing roughly every 0.1 seconds.
    /// </summary>
    private IEnumerator _Tick()
    {
        while(m_TimerGroup.activeInHierarchy)
        {
            TimeSpan lRemaining = MiderelCraftingManager.Instance.GetRemainingTime();
            // Same pricing as SkipButtonCallback, so the label matches what a skip would charge.
            int lCost = Mathf.CeilToInt((float)lRemaining.TotalHours) * (m_BaseSkipStoreItem.Costs[0] as GemPackage).decryptedGems;
            m_SkipCostLabel.Set(lCost.ToString(), PriceRewardLabel.PriceRewardType.Gems);

            if(lRemaining.TotalSeconds > 0)
            {
                // The remaining string is split on spaces: a two-part string such as "12 m" fills
                // value and unit, and a single token goes to the unit label with the value left
                // empty.
                string[] lTime = MiderelCraftingManager.Instance.GetRemainingString(true).Split(new char[1]{' '});
                if(lTime.Length > 1)
                {
                    m_TimerValueLabel.text = lTime[0];
                    m_TimerUnitLabel.text = lTime[1];
                }
                else
                {
                    m_TimerValueLabel.text = string.Empty;
                    m_TimerUnitLabel.text = lTime[0];
                }
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                // When time is up, the switch to the collect state waits until the crafting page
                // is the top screen, for example until a covering popup closes.
                while(UIScreen.TopScreen != UISingletonScreen<CraftingPage>.Instance)
                {
                    yield return null;
                }
                _SetDisplay();
                break;
            }
        }
        // Clears m_TickCoroutine when the loop ends.
        _StopTick();
    }
        
    /// <summary>
    /// Editor context-menu entries that show a test prompt with durations 2 and 0.
    /// </summary>
    [ContextMenu("Test1")]
    private void _Test1()
    {
        m_PromptDisplay.Show("Testing", 2);
    }

    [ContextMenu("Test2")]
    private void _Test2()
    {
        m_PromptDisplay.Show("Testing", 0);
    }

    #endregion
}
