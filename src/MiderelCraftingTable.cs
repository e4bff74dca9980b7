/*
 * Drives a crafting bench on the crafting page. Ingredients dragged from the inventory are matched
 * by raycast to the bench's 3D slots. An attempt runs a timed coroutine through the intro and
 * crafting states and looks up a recipe. It then either asks for confirmation before the base
 * craft starts, or consumes the ingredients and pays out a gold consolation. _SetTableState
 * switches animation, particles and looping audio for each state and records CurrentState, which
 * the idle twitch coroutine reads. SetCraftInProgress refills the slots from a pending craft, and
 * PlayCollection shows the reward model before handing control back through a callback.
 */
using System.Collections;
using System.Collections.Generic;
using BrivaRo.Crafting;
using UnityEngine;
using BrivaRo.Crafting.Rewards;

public class MiderelCraftingTable : CraftingDisplayBase
{
    /*// ENUMS //*/
    public enum TableState { Idle, Intro, Crafting, Collect }

    /*// PROPERTIES //*/
    [SerializeField][Header("- General -")]
    private Transform m_CraftedAnchor;
    /// <summary>
    /// Total length of the collection sequence in seconds; the reward tween's duration is taken out
    /// of it, so with 3 and a 0.5 second tween the table waits 0.5 then 2.5 seconds before the
    /// callback.
    /// </summary>
    [SerializeField]
    private float m_CollectTime;
    [SerializeField]
    private AnimationManager m_AnimManager;
    /// <summary>
    /// x and y are the lower and upper bounds, in seconds, of the random pause between idle
    /// twitches.
    /// </summary>
    [SerializeField]
    private Vector2 m_TwitchRange;

    [SerializeField][Header("- Crafting Activations -")]
    private ParticleSystem[] m_CollectionParticles;
    [SerializeField]
    private ParticleSystem[] m_CraftingParticles;
    [SerializeField]
    private GameObject[] m_Shutters;

    [SerializeField][Header("- Audio -")]
    private AudioPoolClip m_CraftingAudio;
    [SerializeField]
    private AudioPoolClip m_CraftingAudio2;
    [SerializeField]
    private AudioPoolClip m_CraftingFailedAudio;
    [SerializeField]
    private AudioPoolClip m_CraftingCollectAudio;
    [SerializeField]
    private AudioPoolClip m_CurrencyAudio;
    [SerializeField]
    private AudioPoolClip m_IngredientDropAudio;

    /// <summary>
    /// Model instantiated for the collected reward; destroyed in OnDisable so it does not outlive
    /// the table's enabled period.
    /// </summary>
    private GameObject m_RewardObject;

    /// <summary>
    /// Stays false until OnEnable has preloaded the animation, and _SetTableState ignores every
    /// call made before then.
    /// </summary>
    private bool m_Initialized = false;
    /// <summary>
    /// Changed through SetIngredientRemovalEnabled; while false, clicking a filled slot does
    /// nothing.
    /// </summary>
    private bool m_EnableIngredientRemoval = true;
    private Coroutine m_TwitchRoutine;
    /// <summary>
    /// Non-null while _AttemptSequence runs, which is what IsAttempting reports; cleared at the end
    /// of the sequence and in OnDisable, since StopAllCoroutines leaves the handle set.
    /// </summary>
    private Coroutine m_AttemptRoutine;

    /// <summary>
    /// Per-slot drop permission set by SetTutorialSlotsLocked, indexed like m_Ingredients; null
    /// means every slot accepts drops.
    /// </summary>
    private bool[] m_SlotsEnabled;

    /*// ACCESSORS //*/
    public bool IsAttempting { get { return m_AttemptRoutine != null; } }

    // Current state
    private TableState CurrentState;

    /*// METHODS //*/
    private void OnEnable()
    {
        m_AnimManager.PreLoadAnimation(m_AnimManager.m_Animation);
        // Set before the first state change, otherwise _SetTableState would return without showing
        // the Idle state.
        m_Initialized = true;
        m_InventoryDisplay = UISingletonScreen<CraftingPage>.Instance.InventoryDisplay;
        _SetTableState(TableState.Idle);

        // Guarded so re-enabling never starts a second twitch loop; OnDisable clears the handle.
        if (m_TwitchRoutine == null)
        {
            m_TwitchRoutine = StartCoroutine(_TwitchRoutine());
        }
    }

    private void OnDisable()
    {
        if (m_RewardObject != null)
        {
            GameObject.Destroy(m_RewardObject);
        }

        if (m_TwitchRoutine != null)
        {
            StopCoroutine(m_TwitchRoutine);
            m_TwitchRoutine = null;
        }

        // This also stops an attempt or collection sequence part-way, which is why the attempt
        // handle is reset below and the looping crafting audio is stopped by hand.
        StopAllCoroutines();

        m_CraftingAudio.Stop();
        m_CraftingAudio2.Stop();

        m_AttemptRoutine = null;
    }
    /// <summary>
    /// Places a dragged inventory tile into the bench slot under the pointer and reports whether it
    /// was placed. During the tutorial only the currently required type passes, though a tile with
    /// no craftable is not rejected by that check. Drops are refused while a craft is pending. The
    /// ray goes from the cutscene camera through the mouse position, and the first hit that is one
    /// of this bench's slots and is enabled receives the ingredient.
    /// </summary>
    public bool AttemptDrop(MiderelCraftableTile lTile)
    {
        Craftable requiredType = SingletonMonoBehaviour<CraftingTutorial>.Instance.GetCurrentRequiredType();
        if(requiredType != null)
        {
            if (lTile.Craftable != null && lTile.Craftable.Type != requiredType)
            {
                return false;
            }
        }

        if(MiderelCraftingManager.Instance.NextPending == null)
        {
            RaycastHit[] hits = Physics.RaycastAll(SingletonMonoBehaviour<CutsceneManager>.Instance.CutsceneCamera.ScreenPointToRay(Input.mousePosition));
            for (int i = 0; i < hits.Length; i++)
            {
                var tile = hits[i].transform.gameObject.GetComponent<MiderelCraftableTile3D>();
                if (tile != null)
                {
                    for (int j = 0; j < m_Ingredients.Length; j++)
                    {
                        if (m_Ingredients[j] == tile)
                        {
                            if (m_SlotsEnabled == null || m_SlotsEnabled[j])
                            {
                                PlaceIngredient(lTile, j);
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    public void PlaceIngredient(MiderelCraftableTile lIngredientTile, int lIndex)
    {
        AddIngredient(lIngredientTile.Craftable.Type, 1, lIndex);
        _PlaySound(m_IngredientDropAudio, false);

        if (!SingletonMonoBehaviour<CraftingTutorial>.Instance.TutorialComplete)
        {
            SingletonMonoBehaviour<CraftingTutorial>.Instance.ProcessMessage("IngredientPlaced");
        }
    }

    /// <summary>
    /// Returns false straight away; the base craft only runs later in _CraftConfirm, after the
    /// attempt sequence and any confirmation popup. The handle is stored so IsAttempting is true
    /// until the sequence ends.
    /// </summary>
    public override bool AttemptCraft(bool lClearDisplay = false)
    {
        m_AttemptRoutine = StartCoroutine(_AttemptSequence());
        return false;
    }
    /// <summary>
    /// Runs the base craft; the tutorial is told a craft started only when that call succeeded.
    /// </summary>
    private void _CraftConfirm()
    {
        bool success = base.AttemptCraft(false);

        if (success && !SingletonMonoBehaviour<CraftingTutorial>.Instance.TutorialComplete)
        {
            SingletonMonoBehaviour<CraftingTutorial>.Instance.ProcessMessage("CraftStarted");
        }
    }

    /// <summary>
    /// Runs when the player declines a confirmation popup; the bench returns to Idle and the placed
    /// ingredients stay in their slots.
    /// </summary>
    private void _CraftCancel()
    {
        _SetTableState(TableState.Idle);

        if (!SingletonMonoBehaviour<CraftingTutorial>.Instance.TutorialComplete)
        {
            SingletonMonoBehaviour<CraftingTutorial>.Instance.ProcessMessage("CraftCancelled");
        }
    }

    /// <summary>
    /// Rebuilds the slots for a pending craft. Saved ingredient names are resolved one by one; if
    /// any name no longer resolves, or none were saved, the recipe's own ingredient list is used
    /// instead, each added with quantity 0. The state becomes Crafting even when the recipe name is
    /// not found, and in that case the slots are left as they were.
    /// </summary>
    public void SetCraftInProgress(PendingCraftable lPending)
    {
        UISingletonScreen<CraftingPage>.Instance.InventoryDisplay.Refresh();
        RecipeBook.RecipeLookupResult result = MiderelCraftingManager.Instance.Recipes.FindRecipeByName(lPending.RecipeName);

        if (result != null && result.Recipe)
        {
            List<Craftable> newRecipe = null;
            if (lPending.Ingredients != null)
            {
                newRecipe = new List<Craftable>();
                for (int i = 0; i < lPending.Ingredients.Count; i++)
                {
                    Craftable current = m_CraftingManager.FindCraftable(lPending.Ingredients[i].CraftableName);
                    if (current == null)
                    {
                       // craftable no longer exists - recipe has changed in the middle of a craft
                        Debug.LogError("Recipe has changed. Abandoning saved order in bench. Could not find: " + lPending.Ingredients[i].CraftableName);
                        // The partial list is discarded so the fallback below rebuilds the whole
                        // set from the recipe instead of showing only some ingredients.
                        newRecipe = null;
                        break;
                    }
                    else
                    {
                        newRecipe.Add(current);
                    }
                }
            }

            if(newRecipe == null)
            {
                newRecipe = new List<Craftable>();
                for (int i = 0; i < result.Recipe.Ingredients.Length; i++)
                {
                    newRecipe.Add(result.Recipe.Ingredients[i].Type);
                }
            }

            for (int i = 0; i < newRecipe.Count; i++)
            {
                AddIngredient(newRecipe[i], 0, i);
            }
        }

        _SetTableState(TableState.Crafting);
    }

    /// <summary>
    /// Unity cannot start a coroutine on an inactive object, so the waiting is hosted on the
    /// crafting page, and the collection sequence starts on this table only once it is active in
    /// the hierarchy.
    /// </summary>
    public void PlayCollection(CraftingRecipe lRecipe, System.Action lOnComplete)
    {
        UISingletonScreen<CraftingPage>.Instance.StartCoroutine(_SurrogateDelayUntilActive( () => { StartCoroutine(_CollectionSequence(lRecipe, lOnComplete)); }));
    }

    private IEnumerator _SurrogateDelayUntilActive(System.Action lOnActive)
    {
        while(!gameObject.activeInHierarchy)
        {
            yield return null;
        }
        lOnActive.Invoke();
    }

    /// <summary>
    /// -1 enables every slot; any other index enables only that slot, so 2 on a three-slot table
    /// gives false, false, true. An index outside the range leaves every slot disabled.
    /// </summary>
    public void SetTutorialSlotsLocked(int lExceptSlot)
    {
        Debug.LogWarning("Locking slots with exception of: " + lExceptSlot);
        m_SlotsEnabled = new bool[m_Ingredients.Length];
        for(int i = 0; i < m_SlotsEnabled.Length; i++)
        {
            m_SlotsEnabled[i] = (lExceptSlot == -1 || lExceptSlot == i);
        }
    }

    public void SetIngredientRemovalEnabled(bool lEnabled)
    {
        m_EnableIngredientRemoval = lEnabled;
    }

    /// <summary>
    /// The base clear runs only when some slot holds a type. The inventory refresh, the removal of
    /// children under the crafted anchor and the return to Idle happen every time.
    /// </summary>
    public override void ClearDisplay()
    {
        var ings = GetIngredientsArray();
        bool shouldRefreshInventory = false;
        for (int i = 0; i < ings.Length; i++)
        {
            if (ings[i].Type != null)
            {
                shouldRefreshInventory = true;
                break;
            }
        }

        if(shouldRefreshInventory)
        {
            base.ClearDisplay();
        }

        UISingletonScreen<CraftingPage>.Instance.InventoryDisplay.Refresh();

        if (m_CraftedAnchor != null)
        {
            Generic.DestroyChildren(m_CraftedAnchor);
        }

        _SetTableState(TableState.Idle);
    }

    /// <summary>
    /// Returns null for an index outside the slot range or when the slot is not a
    /// MiderelCraftableTile.
    /// </summary>
    public MiderelCraftableTile GetDropTarget(int lIndex)
    {
        if (lIndex >= 0 && lIndex < m_Ingredients.Length)
        {
            return m_Ingredients[lIndex] as MiderelCraftableTile;
        }
        return null;
    }

    /// <summary>
    /// Reverses each slot's scale tween and uses the duration of the last one found as the first
    /// wait; with no tweens that wait is 0. Collection particles start, crafting particles stop,
    /// and the reward model is attached to the anchor while the slots shrink. Then the slots are
    /// cleared and the Collect state plays. The rest of m_CollectTime passes before lOnComplete
    /// runs; a negative remainder ends without delay.
    /// </summary>
    private IEnumerator _CollectionSequence(CraftingRecipe lRecipe, System.Action lOnComplete)
    {
        // ingredient animation
        float lTime = 0;

        for(int i = 0; i < m_Ingredients.Length; i++)
        {
            var lTween = m_Ingredients[i].GetComponentInChildren<TweenScale>();
            if (lTween != null)
            {
                lTween.PlayReverse();
                lTime = lTween.duration;
            }
        }

        for(int i = 0; i < m_CollectionParticles.Length; i++)
        {
            if (m_CollectionParticles[i] != null)
            {
                m_CollectionParticles[i].gameObject.SetActive(true);
                m_CollectionParticles[i].Play();
            }
        }
        _SetCraftingParticlesActive(false);

        // Only the first reward is shown. If it is not a MiderelCraftableReward, the collection still
        // goes on without a model.
        MiderelCraftableReward lReward = lRecipe.Rewards[0].Type as MiderelCraftableReward;
        if (lReward == null)
        {
            Debug.LogError("NULL REWARD");
        }
        else
        {
            m_RewardObject = GameObject.Instantiate(MiderelCraftingManager.Instance.LoadIngredientModel(lReward));
            Generic.ObjectAttach(m_RewardObject.transform, m_CraftedAnchor);
        }

        yield return new WaitForSeconds(lTime);

        for(int i = 0; i < m_Ingredients.Length; i++)
        {
            m_Ingredients[i].ClearDisplay();
        }

        _SetTableState(TableState.Collect);

        yield return new WaitForSeconds(m_CollectTime - lTime);

        if (lOnComplete != null)
        {
            lOnComplete.Invoke();
        }
    }

    // This sequence plays between the start of attempting a craft and the display of the reward
    private IEnumerator _AttemptSequence()
    {
        // Buttons stay locked through the intro wait of 10/16 = 0.625 seconds plus the 0.25 second
        // crafting wait, 0.875 seconds in all, and are unlocked before the recipe check.
        UISingletonScreen<CraftingPage>.Instance.SetButtonsLocked(true);

        _SetTableState(TableState.Intro);
        yield return new WaitForSeconds(10.0F / 16.0F);

        _SetTableState(TableState.Crafting);

        yield return new WaitForSeconds(0.25F);

        UISingletonScreen<CraftingPage>.Instance.SetButtonsLocked(false);
        // The check below reads m_CurrentRecipeLookup after TestForRecipe; a missing lookup or a
        // lookup without a recipe takes the failure path.
        TestForRecipe();        

        if (m_CurrentRecipeLookup != null && m_CurrentRecipeLookup.Recipe != null)
        {

            // Immediately success if in tutorial
            if (!SingletonMonoBehaviour<CraftingTutorial>.Instance.TutorialComplete)
            {
                MiderelCraftingManager.Instance.MarkAsDiscovered(m_CurrentRecipeLookup.Recipe);
                _CraftConfirm();
            }
            // Show window if recipe undiscovered
            else if (!MiderelCraftingManager.Instance.HasDiscoveredRecipe(m_CurrentRecipeLookup.Recipe))
            {
                // Unhidden before the popup opens, whether or not the player then confirms.
                m_CurrentRecipeLookup.Recipe.Unhide();

                UISingletonScreen<NewRecipeCraftedPopup>.Instance.ShowForRecipe(
                    m_CurrentRecipeLookup.Recipe,
                    delegate() { _CraftConfirm(); },
                    delegate() { _CraftCancel(); });
            }
            // Otherwise, show normal message
            else
            {
                // Fills the localised confirm template with the recipe name as argument 0 and the
                // duration as argument 1; CraftingTimeSeconds becomes a TimeSpan of seconds, so 90
                // is 1 minute 30 seconds.
                string message = string.Format(
                    SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.CraftingConfirm),
                    MiderelCraftingManager.Instance.GetRecipeNameLocalised(m_CurrentRecipeLookup.Recipe),
                    MiderelCraftingManager.Instance.GetDurationString(new System.TimeSpan(0, 0, m_CurrentRecipeLookup.Recipe.CraftingTimeSeconds), false));

                UISingletonScreen<Message>.Instance.DisplayYesNoMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Crafting),
                    message,
                    delegate { _CraftConfirm(); },
                    delegate { _CraftCancel(); });
            }
        }
        else
        {
            _SetTableState(TableState.Idle);

            // Failure path: each filled slot is reported through LogCraftingEvent under a name
            // built from its type's identifier with spaces removed, then one of each is taken from
            // the inventory before the slots are cleared.
            var ingredients = GetIngredientsArray();
            for (int i = 0; i < ingredients.Length; i++)
            {
                if (ingredients[i].Type != null)
                    MiderelCraftingManager.Instance.LogCraftingEvent("Crafting_Failed_Ingredient_" + ingredients[i].Type.Identifier.Replace(" ", string.Empty), false);
            }
            
            for(int i = 0; i < ingredients.Length; i++)
            {
                if (ingredients[i].Type != null)
                    MiderelCraftingManager.Instance.RemoveCraftableInventory(ingredients[i].Type, 1);
            }

            ClearDisplay();
            UISingletonScreen<CraftingFailedPopup>.Instance.ShowMenu( delegate()
            {
                _SetCraftingParticlesActive(false);

                // The consolation gold is split over 16 star sprites by integer division, and each
                // star pays its share when its callback runs; with 50 gold each star gives 3, so
                // 48 is paid in total.
                int ParticleCount = 16;
                int lPerParticle = MiderelCraftingManager.Instance.GoldOnCraftingFail / ParticleCount;
                SingletonMonoBehaviour<SpriteStreamer>.Instance.Create("Stars", Vector3.zero, SingletonMonoBehaviour<UI>.Instance.UIRootSize * 0.5F, ParticleCount, delegate()
                {
                    SingletonMonoBehaviour<User>.Instance.IncrementSettingCloud("Currency_Coins", lPerParticle);
                    m_CurrencyAudio.PlayClip(null);
                });
            });

            _PlaySound(m_CraftingFailedAudio, false);
        }
        
        // Reached on every path, even while a popup is still waiting for an answer, so
        // IsAttempting turns false before the craft is confirmed.
        m_AttemptRoutine = null;
    }

    /// <summary>
    /// Clicking a slot to remove its ingredient is ignored while a craft is pending or while
    /// removal is disabled; otherwise the matching inventory tile bounces before the base handles
    /// the click.
    /// </summary>
    protected override void OnIngredientTileClicked(CraftableTileBase lTile)
    {
        if (MiderelCraftingManager.Instance.NextPending == null && m_EnableIngredientRemoval)
        {
            if (lTile != null && lTile.Craftable != null && lTile.Craftable.Type != null)
            {
                var lInvTile = UISingletonScreen<CraftingPage>.Instance.InventoryDisplay.GetTile(lTile.Craftable.Type);
                if (lInvTile != null)
                {
                    lInvTile.Bounce(false);
                }
            }

            base.OnIngredientTileClicked(lTile);
        }
    }
    /// <summary>
    /// The animation queue is cleared first so an Idle_Cycle queued by a twitch cannot play after
    /// the switch. Intro starts the crafting animation and Crafting leaves it running. Both states
    /// play the two crafting loops with the skip flag, so moving from Intro to Crafting does not
    /// restart audio that is already playing.
    /// </summary>
    private void _SetTableState(TableState lState)
    {
        if (!m_Initialized)
            return;

        m_AnimManager.ClearQueue();
        switch (lState)
        {
            case TableState.Idle:
                m_AnimManager.PlayAnimationInstant("Idle_Cycle");
                _SetShuttersActive(true);
                _SetCraftingParticlesActive(false);

                m_CraftingAudio.Stop();
                m_CraftingAudio2.Stop();
                break;

            case TableState.Intro:
                _SetShuttersActive(false);
                _SetCraftingParticlesActive(true);
                m_AnimManager.PlayAnimationInstant("Crafting_Cycle");

                _PlaySound(m_CraftingAudio, true);
                _PlaySound(m_CraftingAudio2, true);

                break;

            case TableState.Crafting:
                _SetShuttersActive(false);
                _SetCraftingParticlesActive(true);

                _PlaySound(m_CraftingAudio, true);
                _PlaySound(m_CraftingAudio2, true);

                break;

            case TableState.Collect:
                _SetShuttersActive(true);
                m_AnimManager.PlayAnimationInstant("Crafting_Collect");

                m_CraftingAudio.Stop();
                m_CraftingAudio2.Stop();

                _PlaySound(m_CraftingCollectAudio, false);
                break;
        }
        CurrentState = lState;
    }

    private void _SetShuttersActive(bool lActive)
    {
        lActive = false;
        for (int i = 0; i < m_Shutters.Length; i++)
        {
            if (m_Shutters[i].activeInHierarchy != lActive)
            {
                m_Shutters[i].SetActive(lActive);
            }
        }
    }

    /// <summary>
    /// Only systems whose active state differs from the request are touched, so repeated calls
    /// neither restart running particles nor stop ones already stopped.
    /// </summary>
    private void _SetCraftingParticlesActive(bool lActive)
    {
        for(int i = 0; i < m_CraftingParticles.Length; i++)
        {
            if(!lActive && m_CraftingParticles[i].gameObject.activeInHierarchy)
            {
                m_CraftingParticles[i].Stop();
                m_CraftingParticles[i].gameObject.SetActive(false);
            }
            else if(lActive && !m_CraftingParticles[i].gameObject.activeInHierarchy)
            {
                m_CraftingParticles[i].gameObject.SetActive(true);
                m_CraftingParticles[i].Play();
            }
        }
    }

    /// <summary>
    /// Runs while the table is enabled. Each pass waits a random time within m_TwitchRange. In Idle
    /// it then plays one twitch and queues the idle loop to resume after it; Crafting does nothing,
    /// and Intro or Collect only log a warning.
    /// </summary>
    private IEnumerator _TwitchRoutine()
    {
        // wait for table to load
        yield return null;

        while (true)
        {
            var lWaitTime = UnityEngine.Random.Range(m_TwitchRange.x, m_TwitchRange.y);
            yield return new WaitForSeconds(lWaitTime);

            switch (CurrentState)
            {
                case TableState.Idle:
                    m_AnimManager.PlayAnimationInstant("Idle_Cycle_Twitch");
                    m_AnimManager.PlayAnimationQueued("Idle_Cycle");

                    break;
                case TableState.Crafting:
                    // none
                    break;
                default:
                    Debug.LogWarning("No valid twitch for state: " + CurrentState);
                    break;
            }
        }
    }

    /// <summary>
    /// A null entry or one with no clip is ignored; with lSkipIfAlreadyPlaying set, a clip that is
    /// already playing is left alone instead of being started again.
    /// </summary>
    private void _PlaySound(AudioPoolClip lClip, bool lSkipIfAlreadyPlaying)
    {
        if (lClip != null && lClip.m_Clip != null)
        {
            if (lClip.IsPlaying() && lSkipIfAlreadyPlaying)
                return;

            lClip.PlayClip();
        }
    }
}
