/*
 * Runs a step-by-step crafting tutorial from stages set in the inspector, and each stage ends when
 * ProcessMessage receives a string equal to its CompleteOnMessage. _Init runs once and expands
 * each CompleteRecipe entry into give, place, button-highlight and wait-for-craft stages; it also
 * shortens that recipe's crafting time and records the recipe's other ingredients as fillers. The
 * first StartNextStage call while m_Started is false runs _PrepareTutorial, which locks the
 * crafting UI and replays the effects of any stages before CurrentStage. After that,
 * StartNextStage sets up the stage at CurrentStage, and ProcessMessage advances it, waiting
 * PreStageDelay first if one is set. Highlights clone a target under m_HighlightAnchor and keep
 * the clone on the original's position each frame until the fade is hidden.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using BrivaRo.Crafting;

/// <summary>
/// The singleton base gives AnchorHelper a shared Instance on which to start and stop its
/// coroutines.
/// </summary>
public class CraftingTutorial : SingletonMonoBehaviour<CraftingTutorial>
{
	/// <summary>
	/// _GiveIngredients sends this string, and generated give stages use it as their
	/// CompleteOnMessage, so the two must match.
	/// </summary>
	const string GIVE_COMPLETE_MESSAGE = "GiveComplete";

	/// <summary>
	/// One tutorial step; which fields matter depends on Type, as _Init validates and
	/// StartNextStage reads.
	/// </summary>
	[Serializable]
	public class TutorialStage
	{
		/// <summary>
		/// CompleteRecipe is not run directly by StartNextStage; _Init swaps it for generated
		/// stages, and keeps the original entry only when the recipe lookup fails.
		/// </summary>
		public enum StageType
		{
			IntroPopup,
			GiveIngredients,
			PlaceIngredients,
			ButtonHighlight,
			WaitForCraft,
			CompleteRecipe
		}

		[Header("-= General =-")]
		public StageType Type;
		[UILocalisation]
		public string PromptMessage;
		/// <summary>
		/// ProcessMessage advances only on an exact match with this string; an empty value is
		/// logged as an error in _Init.
		/// </summary>
		public string CompleteOnMessage;		
		/// <summary>
		/// Seconds _DelayedNextStage waits before starting this stage after the previous one
		/// completes; it is not applied when StartNextStage is called directly.
		/// </summary>
		public float PreStageDelay;

		[Header("-= Ingredients =-")]
		public Craftable Craftable;
		/// <summary>
		/// Target inventory count rather than an amount to add: _GiveIngredients adds only the
		/// shortfall.
		/// </summary>
		public int GiveCount;
		/// <summary>
		/// On a CompleteRecipe entry, this value is passed on to the generated give stage.
		/// </summary>
		public float DelayBetweenGive;
		/// <summary>
		/// Crafting slot index that is also passed to SetTutorialSlotsLocked; generated place
		/// stages set it to the recipe's last ingredient index.
		/// </summary>
		public int PlacementIndex;
		/// <summary>
		/// Looked up by name for CompleteRecipe; with spaces removed it also forms the
		/// "CraftComplete_" message of the generated wait stage.
		/// </summary>
		public string Recipe;

		[Header("-= Other =-")]
		public GameObject BlackoutHighlightTarget;
		public bool ButtonStartsRun;
		public bool ShowTapToContinue;
		/// <summary>
		/// When true, the original target is deactivated once the stage completes or the craft
		/// button is pressed.
		/// </summary>
		public bool HideOriginalOnComplete;
	}

	[SerializeField][Header("-= Stages / Stage Data =-")]
	private TutorialStage[] m_TutorialStages; 
	[SerializeField]
	private GameObject[] m_HideOnTutorialStart;

	[Header("-= Utils =-")]
	[SerializeField]
	private FancyLabel m_PromptLabel;
	[SerializeField]
	private GameObject m_HighlightRoot;
	[SerializeField]
	private Transform m_HighlightAnchor;
	[SerializeField]
	private GameObject m_TapLabel;
	[SerializeField]
	private GameObject m_ResetButton;

	/// <summary>
	/// Crafting time in seconds given to the tutorial recipe until completion restores
	/// m_PreTutorialDuration.
	/// </summary>
	[SerializeField]
	private int m_TutorialCraftTime;

	[SerializeField]
	private UISprite m_SlidingFinger;
	[SerializeField]
	private TweenPositionTransformAnchor m_SlidingFingerHelper;

	[SerializeField]
	private AnimationCurve m_ButtonHighlightBounce;

	#region Private Class Members

	/// <summary>
	/// Copies the anchor's world position onto the clone every frame; the loop ends by itself,
	/// setting Complete, once either transform is destroyed.
	/// </summary>
	class AnchorHelper
	{
		public AnchorHelper(Transform lObject, Transform lAnchor)
		{
			TargetObject = lObject;
			TargetAnchor = lAnchor;
			Complete = false;
			// The coroutine is hosted on the tutorial singleton, which is why Kill stops it
			// through the same instance.
			Routine = SingletonMonoBehaviour<CraftingTutorial>.Instance.StartCoroutine(_AnchorTick());
		}
		public Coroutine Routine { get; private set;}
		public Transform TargetObject;
		public Transform TargetAnchor;
		public bool Complete{ get; private set;}

		IEnumerator _AnchorTick()
		{
			while(TargetAnchor != null && TargetObject != null)
			{
				TargetObject.position = TargetAnchor.position;
				yield return null;
			}
			Complete = true;
		}

		/// <summary>
		/// Clearing Routine means later calls do nothing.
		/// </summary>
		public void Kill()
		{
			if(Routine != null)
			{
				SingletonMonoBehaviour<CraftingTutorial>.Instance.StopCoroutine(Routine);
				Routine = null;
			}
		}

	}

	/// <summary>
	/// Set once _PrepareTutorial has run; ReloadData and ResetTutorial clear it so preparation can
	/// run again.
	/// </summary>
	private bool m_Started = false;

	/// <summary>
	/// Null means the setting has not been read yet; the TutorialComplete getter loads it lazily.
	/// </summary>
	private bool? m_TutorialComplete = null;
	private List<AnchorHelper> m_AnchorHelpers = new List<AnchorHelper>();

	private int m_PreTutorialDuration;
	private CraftingRecipe m_RecipeToRestore;
	/// <summary>
	/// All of the tutorial recipe's ingredients except the last, which the player places by hand.
	/// </summary>
	private Craftable[] m_PreFillers;
	/// <summary>
	/// Guards _Init so the stages are expanded only once; nothing in this class clears it.
	/// </summary>
	private bool m_Initialized = false;
	#endregion

	#region Public Accessors

	/// <summary>
	/// A completed tutorial counts as started; otherwise it counts as started only after stage 0
	/// has been passed.
	/// </summary>
	public bool TutorialStarted
	{
		get
		{
			if (TutorialComplete)
			{
				return true;
			}

			return CurrentStage > 0;
		}
	}
	public bool TutorialComplete
	{
		get
		{
			if (m_TutorialComplete == null)
			{
				bool completeState = false;
				User.Instance.GetSetting("CraftingTutorialComplete", out completeState);
				m_TutorialComplete = completeState;
			}

			return m_TutorialComplete.Value;
		}
		set 
		{
			m_TutorialComplete = value;
			// Updates the cache and writes the value to the cloud-backed setting in one step.
			User.Instance.SetSettingCloud("CraftingTutorialComplete", value);
		}
	}

	/// <summary>
	/// Index into m_TutorialStages; _MarkTutorialAsComplete sets it to the array length.
	/// </summary>
	public int CurrentStage
	{
		get;
		set;
	}

	#endregion

	/// <summary>
	/// Runs only while not started and not complete, and locks scrolling and slots before replaying
	/// earlier stages.
	/// </summary>
	void _PrepareTutorial()
	{
		if (m_Started == false && TutorialComplete == false)
		{
			_Init();

			//ensure everyone gets the filler ingredients for the first recipe, the other ingredients are hidden for now
			if (MiderelCraftingManager.Instance.NextPending == null)
			{
				// Each filler is topped up to at least one in inventory and added to the crafting
				// display.
				for (int i = 0; i < m_PreFillers.Length; i++)
				{
					if (MiderelCraftingManager.Instance.GetCraftableInventoryCount(m_PreFillers[i]) < 1)
					{
						MiderelCraftingManager.Instance.AddCraftableInventory(m_PreFillers[i], 1);
					}
					UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.AddIngredient(m_PreFillers[i], 1);
				}
			}
			

			UISingletonScreen<CraftingPage>.Instance.InventoryDisplay.SetScrollingLocked(true);
			// ProcessMessage uses the same argument of 4, other stages pass their PlacementIndex,
			// and completion passes -1.
			UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.SetTutorialSlotsLocked(4);

			for (int i = 0; i < m_HideOnTutorialStart.Length; i++)
			{
				m_HideOnTutorialStart[i].SetActive(false);
			}

			// Replays passed stages so a resumed tutorial shows the same UI. Give stages recentre
			// the inventory, place stages re-add their ingredient unless a craft is pending, and
			// highlight stages restore the original target's visibility.
			for (int i = 0; i < CurrentStage; i++)
			{
				var lStage = m_TutorialStages[i];
				switch (lStage.Type)
				{
					case TutorialStage.StageType.GiveIngredients:
						{
							UISingletonScreen<CraftingPage>.Instance.InventoryDisplay.CenterOnCraftable(lStage.Craftable);
							UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.SetTutorialSlotsLocked(lStage.PlacementIndex);
							break;
						}
					case TutorialStage.StageType.PlaceIngredients:
						{
							// Deferred five frames via _DelayFrames; lStage is a fresh local on
							// each pass, so each lambda sees its own stage.
							StartCoroutine(_DelayFrames(5, () =>
							{
								if (MiderelCraftingManager.Instance.NextPending == null)
								{
									UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.AddIngredient(lStage.Craftable, 1, lStage.PlacementIndex);
								}
							
								UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.SetIngredientRemovalEnabled(false);
								UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.SetTutorialSlotsLocked(lStage.PlacementIndex + 1);
							}));
							break;
						}
					case TutorialStage.StageType.ButtonHighlight:
						{
							lStage.BlackoutHighlightTarget.SetActive(!lStage.HideOriginalOnComplete);
							break;
						}
				}
			}

			m_Started = true;

		}
	}

	#region Unity Functions

	void Start()
	{
		// Registers both tutorial keys with their types for cloud validation, then reloads
		// whenever cloud data arrives.
		User.Instance.AddCloudKeyValidation(new FFCloudUser.CloudPref() { m_Key = "CraftingTutorialComplete", m_DataType = typeof(bool) });
		User.Instance.AddCloudKeyValidation(new FFCloudUser.CloudPref() { m_Key = "Crafting_Tutorial_Progress", m_DataType = typeof(int) });
		User.Instance.OnCloudDataDownloaded += OnCloudDataDownloaded;

		ReloadData();

		// A completion flag held locally but missing from the cloud document is copied into the
		// cloud setting.
		if (User.Instance.HasKey("CraftingTutorialComplete") == true && User.Instance.IsKeyInCloudDocument("CraftingTutorialComplete") == false)
		{
			bool completeState = false;
			User.Instance.GetSetting("CraftingTutorialComplete", out completeState);
			User.Instance.SetSettingCloud("CraftingTutorialComplete", completeState);
		}
	}

	void OnCloudDataDownloaded()
	{
		ReloadData();
	}

	/// <summary>
	/// Drops the cached completion flag so the next read reloads it, and restarts from stage 0. An
	/// incomplete tutorial also has its pending craftables cleared to an empty JSON array and
	/// reloaded.
	/// </summary>
	private void ReloadData()
	{
		m_TutorialComplete = null;
		m_Started = false;
		CurrentStage = 0;
		if (TutorialComplete == false)
		{
			User.Instance.SetSettingCloud("Crafting_PendingCraftables", "[]");
			MiderelCraftingManager.Instance.ReloadPendingCraftables();
		}
	}

	void _Init()
	{
		if (m_Initialized)
		{
			return;
		}

		// Validation only logs errors; invalid stages are still kept.
		_CleanupAnchorHelpers();

		//validate tutorial data.
		var lFinalStages = new List<TutorialStage>();
		for (int i = 0; i < m_TutorialStages.Length; i++)
		{
			bool add = true;
			if (string.IsNullOrEmpty(m_TutorialStages[i].CompleteOnMessage))
			{
				Debug.LogError(string.Format("Tutorial Stage {0}({1}: Missing CompleteOnMessage value.", i, m_TutorialStages[i].Type.ToString()));
			}

			switch (m_TutorialStages[i].Type)
			{
				case TutorialStage.StageType.IntroPopup:
					break;
				case TutorialStage.StageType.GiveIngredients:
					if (m_TutorialStages[i].Craftable == null)
					{
						Debug.LogError(string.Format("Tutorial Stage {0}({1}: Craftable must be defined.", i, m_TutorialStages[i].Type.ToString()));
					}
					if (m_TutorialStages[i].GiveCount <= 0)
					{
						Debug.LogError(string.Format("Tutorial Stage {0}({1}: GiveCount must be positive non-zero value.", i, m_TutorialStages[i].Type.ToString()));
					}					
					break;
				case TutorialStage.StageType.PlaceIngredients:
					if (m_TutorialStages[i].Craftable == null)
					{
						Debug.LogError(string.Format("Tutorial Stage {0}({1}: Craftable must be defined.", i, m_TutorialStages[i].Type.ToString()));
					}
					break;
				case TutorialStage.StageType.WaitForCraft:
					break;
				case TutorialStage.StageType.ButtonHighlight:
					if (m_TutorialStages[i].BlackoutHighlightTarget == null)
					{
						Debug.LogError(string.Format("Tutorial Stage {0}({1}: BlackoutHighlightTarget must be defined.", i, m_TutorialStages[i].Type.ToString()));
					}					
					break;
				case TutorialStage.StageType.CompleteRecipe:
					var tryLookup = MiderelCraftingManager.Instance.Recipes.FindRecipeByName(m_TutorialStages[i].Recipe);
					if (tryLookup == null || tryLookup.Recipe == null)
					{
						Debug.LogError(string.Format("Tutorial Stage {0}({1}: Recipe must be a valid recipe name.", i, m_TutorialStages[i].Type.ToString()));
					}
					else
					{
						// Saves the recipe's crafting time before overriding it;
						// _MarkTutorialAsComplete puts it back.
						m_RecipeToRestore = tryLookup.Recipe;
						m_PreTutorialDuration = m_RecipeToRestore.CraftingTimeSeconds;
						m_RecipeToRestore.CraftingTimeSeconds = m_TutorialCraftTime;
						add = false;

						//get all but the last
						var preRequisiteCount = tryLookup.Recipe.Ingredients.Length - 1;
						m_PreFillers = new Craftable[preRequisiteCount];
						for (int j = 0; j < preRequisiteCount; j++)
						{
							m_PreFillers[j] = tryLookup.Recipe.Ingredients[j].Type;
						}

						// The generated give stage gives exactly one unit.
						lFinalStages.Add(_CreateGiveIngredientStage(tryLookup.Recipe.Ingredients[preRequisiteCount].Type, 1, m_TutorialStages[i].DelayBetweenGive));
						lFinalStages.Add(_CreatePlaceIngredientStage(tryLookup.Recipe.Ingredients[preRequisiteCount].Type, preRequisiteCount));
					}

					// These two stages are added whether or not the lookup succeeded; the button
					// stage completes on "CraftStarted" and hides its original target.
					lFinalStages.Add(new TutorialStage { Type = TutorialStage.StageType.ButtonHighlight, ButtonStartsRun = false, BlackoutHighlightTarget = m_TutorialStages[i].BlackoutHighlightTarget, CompleteOnMessage = "CraftStarted", ShowTapToContinue = false, HideOriginalOnComplete = true, PromptMessage = string.Empty });
					// Example: recipe "Iron Bar" waits for "CraftComplete_IronBar".
					lFinalStages.Add(new TutorialStage { Type = TutorialStage.StageType.WaitForCraft, CompleteOnMessage = "CraftComplete_"+m_TutorialStages[i].Recipe.Replace(" ", string.Empty), PromptMessage = string.Empty });
					break;
			}

			if (add == true)
			{
				lFinalStages.Add(m_TutorialStages[i]);
			}
		}
		m_TutorialStages = lFinalStages.ToArray();

		m_Initialized = true;
	}

	void OnEnable()
	{
		m_ResetButton.SetActive(false);
	}

	void OnDisable()
	{
		// Stops the position trackers and destroys the clones so nothing is left behind while the
		// tutorial is disabled.
		_CleanupAnchorHelpers();
		_HideFullScreenFade();
	}

	#endregion	
	
	#region Public Functions

	/// <summary>
	/// Pass the message through to the current stage for it to do whatever it wants, this is where the control comes back, buttons/events should call here directly, other messages could be sent but its not vital.
	/// </summary>
	public void ProcessMessage(string lMessage)
	{
		// The stage is read before the message is checked, so CurrentStage must still be inside
		// the array here.
		var currentStage = m_TutorialStages[CurrentStage];

		UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.SetTutorialSlotsLocked(4);

		// A cancelled craft restarts the current stage without advancing.
		if (lMessage.Equals("CraftCancelled"))
		{
			StartNextStage();
		}
		else if (currentStage.CompleteOnMessage.Equals(lMessage))
		{
			_HideFullScreenFade();
			_HideSlidingFinger();
		
			if(currentStage.Type == TutorialStage.StageType.ButtonHighlight)
			{
				currentStage.BlackoutHighlightTarget.SetActive(!currentStage.HideOriginalOnComplete);
			}
			// The increment comes before logging, so the logged number is the stage about to
			// start.
			CurrentStage++;
			MiderelCraftingManager.LogCraftingEventWithParameters("Crafting Tutorial", new Dictionary<string, string>() { { "Stage", CurrentStage.ToString() } }, true);
			if (CurrentStage >= m_TutorialStages.Length)
			{
				_MarkTutorialAsComplete();
			}
			else
			{
				StartCoroutine(_DelayedNextStage());
			}
		}
	}

	/// <summary>
	/// Reads PreStageDelay from the stage that has just become current.
	/// </summary>
	IEnumerator _DelayedNextStage()
	{
		if(m_TutorialStages[CurrentStage].PreStageDelay > 0.0f)
		{
			yield return new WaitForSeconds(m_TutorialStages[CurrentStage].PreStageDelay);
		}

		StartNextStage();
	}

	/// <summary>
	/// Also the entry point for the first stage, because it triggers _PrepareTutorial while the
	/// tutorial is incomplete. It does nothing once CurrentStage is past the end.
	/// </summary>
	public void StartNextStage()
	{
		if (TutorialComplete == false)
		{
			_PrepareTutorial();
		}

		if (CurrentStage >= m_TutorialStages.Length)
		{
			return;
		}
		var currentStage = m_TutorialStages[CurrentStage];
		UnityEngine.Debug.Log("Starting tutorial stage " + CurrentStage + " of type " + currentStage.Type);

		if(string.IsNullOrEmpty(currentStage.PromptMessage))
		{
			m_PromptLabel.gameObject.SetActive(false);
		}
		else
		{
			m_PromptLabel.Show(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(currentStage.PromptMessage), 0.0f);
		}
		UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.SetIngredientRemovalEnabled(false);
	
		switch (currentStage.Type)
		{
			case TutorialStage.StageType.IntroPopup:

				string message = string.Format("{0}\n\n{1}", SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Crafting_Tutorial_Welcome1), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Crafting_Tutorial_Welcome2));
				// Dismissing the popup sends "PopupDismissed", so an IntroPopup stage needs that
				// CompleteOnMessage to advance.
				UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Crafting), message, () => ProcessMessage("PopupDismissed"), null);

				break;
			case TutorialStage.StageType.GiveIngredients:
				StartCoroutine(_GiveIngredients(currentStage.Craftable, currentStage.GiveCount, currentStage.DelayBetweenGive));
				break;
			case TutorialStage.StageType.PlaceIngredients:
				// Hides the fade as soon as any tile drag begins; the handler is removed in
				// _MarkTutorialAsComplete.
				MiderelDragDropCraftableTile.OnTileDragStarted += _OnTileDragStarted;
				GameObject tileOnDisplay = UISingletonScreen<CraftingPage>.Instance.InventoryDisplay.GetTile(currentStage.Craftable).gameObject;
				// The inventory tile's clone is spotlighted, and the finger animation starts from
				// that clone.
				GameObject duplicatedTile = _ShowFullScreenFade(tileOnDisplay, true, false, false);
				_ShowSlidingFinger(duplicatedTile.transform);
				UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.SetTutorialSlotsLocked(currentStage.PlacementIndex);
				break;
			case TutorialStage.StageType.ButtonHighlight:
				// The prompt is lifted above the fade only when the stage has one.
				_ShowFullScreenFade(currentStage.BlackoutHighlightTarget, !string.IsNullOrEmpty(currentStage.PromptMessage), currentStage.ShowTapToContinue, currentStage.ButtonStartsRun);
				break;
			case TutorialStage.StageType.WaitForCraft:
				//nothing to do, waiting for a craft.
				break;
		}
	}

	/// <summary>
	/// Example: with lCount 3 and one already owned, remaining is 2. It then loops twice (recentre,
	/// wait lDelay, add one, bounce the tile), waits lDelay again and sends GiveComplete. If enough
	/// is already owned, it recentres and waits twice.
	/// </summary>
	IEnumerator _GiveIngredients(Craftable lType, int lCount, float lDelay)
	{
		var remaining = lCount - MiderelCraftingManager.Instance.GetCraftableInventoryCount(lType);
		if (remaining > 0)
		{
			while (remaining > 0)
			{
				UISingletonScreen<CraftingPage>.Instance.InventoryDisplay.CenterOnCraftable(lType);
				yield return new WaitForSeconds(lDelay);
				MiderelCraftingManager.Instance.AddCraftableInventory(lType, 1);
				MiderelCraftableTile lTile = UISingletonScreen<CraftingPage>.Instance.InventoryDisplay.GetTile(lType);
				if (lTile != null)
				{
					lTile.Bounce(true);
				}
				remaining--;
			}
		}
		else
		{
			UISingletonScreen<CraftingPage>.Instance.InventoryDisplay.CenterOnCraftable(lType);
			yield return new WaitForSeconds(lDelay);
		}

		yield return new WaitForSeconds(lDelay);

		ProcessMessage(GIVE_COMPLETE_MESSAGE);
	}
	
	/// <summary>
	/// Unlocks the slots, removal and scrolling, shows the hidden objects again, restores the
	/// recipe time and flags the follow-up HUD tutorial for the next run.
	/// </summary>
	void _MarkTutorialAsComplete()
	{
		TutorialComplete = true;
		CurrentStage = m_TutorialStages.Length;
		UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.SetTutorialSlotsLocked(-1);

		UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.SetIngredientRemovalEnabled(true);
		UISingletonScreen<CraftingPage>.Instance.InventoryDisplay.SetScrollingLocked(false);

		MiderelDragDropCraftableTile.OnTileDragStarted -= _OnTileDragStarted;

		m_PromptLabel.gameObject.SetActive(false);
		for (int i = 0; i < m_HideOnTutorialStart.Length; i++)
		{
			m_HideOnTutorialStart[i].SetActive(true);
		}
		UISingletonScreen<CraftingPage>.Instance.InventoryDisplay.Refresh();

		m_RecipeToRestore.CraftingTimeSeconds = m_PreTutorialDuration;

		SingletonMonoBehaviour<CraftedPickupHudTutorial>.Instance.ShowTutorialNextRun = true;

		MiderelCraftingManager.Instance.LogCraftingEvent("Crafting Tutorial Completed", true);
	}

	/// <summary>
	/// Returns a type only during a PlaceIngredients stage of an incomplete tutorial.
	/// </summary>
	public Craftable GetCurrentRequiredType()
	{
		if (TutorialComplete)
		{
			return null;
		}
		if (m_TutorialStages[CurrentStage].Type == TutorialStage.StageType.PlaceIngredients)
		{
			return m_TutorialStages[CurrentStage].Craftable;
		}
		return null;
	}

	public void CraftButtonPressed()
	{
		if (m_TutorialStages[CurrentStage].Type == TutorialStage.StageType.ButtonHighlight)
		{
			if (m_TutorialStages[CurrentStage].HideOriginalOnComplete)
			{
				m_TutorialStages[CurrentStage].BlackoutHighlightTarget.SetActive(false);
			}
			_HideFullScreenFade();
		}
	}

	public bool CanDrag()
	{
		// Dragging is allowed after completion, or during a place stage.
		return TutorialComplete || m_TutorialStages[CurrentStage].Type == TutorialStage.StageType.PlaceIngredients;
	}
	#endregion

	#region Private Functions

	/// <summary>
	/// Example: with lFrames 5, it yields five frames and then runs the action; a null action does
	/// nothing.
	/// </summary>
	IEnumerator _DelayFrames(int lFrames, Action lAction)
	{
		if (lAction != null)
		{
			while (lFrames > 0)
			{
				lFrames--;
				yield return null;
			}
			lAction();
		}
	}
	void _OnTileDragStarted(CraftableTileBase lTile)
	{
		_HideFullScreenFade();
	}

	void _ButtonHighlightContinue()
	{
		Debug.LogWarning("_ButtonHighlightContinue() called.");
		// Read before ProcessMessage, because that call may increment CurrentStage.
		bool startsRun = m_TutorialStages[CurrentStage].ButtonStartsRun;
		ProcessMessage("HighlightComplete");
		if (startsRun == true)
		{
			UISingletonScreen<CraftingPage>.Instance.HideMenu();
			UISingletonScreen<MainMenuScreen>.Instance.Callback_StartGame();
			UI.Instance.m_MainFade.FadeScreen(false, Color.white, null, 0f, 0.5f);
		}

	}

	/// <summary>
	/// The clone is parented to the anchor, placed and scaled like the original, moved to the
	/// anchor's layer and tracked by an AnchorHelper.
	/// </summary>
	GameObject _DuplicateAndAnchor(GameObject lTarget)
	{
		GameObject createdObject = UnityEngine.Object.Instantiate<GameObject>(lTarget);
		createdObject.transform.parent = m_HighlightAnchor;
		createdObject.transform.position = lTarget.transform.position;
		createdObject.transform.localScale = lTarget.transform.localScale;
		Generic.ForceLayer(createdObject, m_HighlightAnchor.gameObject.layer);
		createdObject.SetActive(true);

		m_AnchorHelpers.Add(new AnchorHelper(createdObject.transform, lTarget.transform));
		return createdObject;
	}

	/// <summary>
	/// Replaces the clone's click handlers with _ButtonHighlightContinue. When the button does not
	/// start a run, its collider grows to a 2000-unit square so taps well away from the button
	/// still count.
	/// </summary>
	void _ModifyButtonForSkipping(GameObject lTarget)
	{
		UIButton tryButton = lTarget.GetComponentInChildren<UIButton>();
		if (tryButton != null)
		{
			tryButton.onClick = new List<EventDelegate>() { new EventDelegate(_ButtonHighlightContinue) };
			if (m_TutorialStages[CurrentStage].ButtonStartsRun == false)
			{
				var collider = lTarget.GetComponentInChildren<BoxCollider2D>();
				if (collider != null)
				{
					collider.size = Vector2.one * 2000.0f;
				}
			}
		}
	}

	GameObject _ShowFullScreenFade(GameObject lHighlightTarget, bool lShowPrompt, bool lShowTapContinue, bool lButtonStartsRun)
	{
		//duplicate and anchor the item 
		GameObject createdObject = _DuplicateAndAnchor(lHighlightTarget);

		//apply the bouncy scale thingy.
		Transform scale = createdObject.transform.Find("ScaleAnchor");
		if (scale != null)
		{
			TweenScale tween = scale.gameObject.AddComponent<TweenScale>();
			tween.duration = 1.0f;
			tween.animationCurve = m_ButtonHighlightBounce;
			tween.style = UITweener.Style.PingPong;
			tween.from = Vector3.one;
			tween.to = Vector3.one * 1.2f;
			tween.PlayForward();
		}
		if (lShowPrompt)
		{
			// The original label is hidden and a clone is lifted above the fade.
			m_PromptLabel.gameObject.SetActive(false);
			_DuplicateAndAnchor(m_PromptLabel.gameObject);
		}

		if(lShowTapContinue == true)
		{
			m_TapLabel.SetActive(true);
		}
		else
		{
			m_TapLabel.SetActive(false);
		}		

		if (lShowTapContinue == true || lButtonStartsRun == true)
		{
			// Clicks are rerouted only when they must continue the tutorial or start a run.
			_ModifyButtonForSkipping(createdObject);
		}
							
		m_HighlightRoot.SetActive(true);
		return createdObject;
	}

	void _HideFullScreenFade()
	{
		// Trackers are stopped before their clones are destroyed.
		_CleanupAnchorHelpers();

		Generic.DestroyChildren(m_HighlightAnchor);

		m_HighlightRoot.SetActive(false);
		m_TapLabel.SetActive(false);
	}

	#region Stage Generators

	TutorialStage _CreateGiveIngredientStage(Craftable lIngredient, int lCount, float lDelayBetweenGive)
	{
		// Generated stages use enum names as prompt keys, which StartNextStage localises.
		return new TutorialStage { Type = TutorialStage.StageType.GiveIngredients, PromptMessage = LocalisationEnum.Crafting_Tutorial_FreeIngredients.ToString(), Craftable = lIngredient, GiveCount = lCount, DelayBetweenGive = lDelayBetweenGive, CompleteOnMessage = GIVE_COMPLETE_MESSAGE };
	}

	TutorialStage _CreatePlaceIngredientStage(Craftable lIngredient, int lPlacement)
	{
		return new TutorialStage { Type = TutorialStage.StageType.PlaceIngredients, PromptMessage = LocalisationEnum.Crafting_Tutorial_DragIngredients.ToString(), Craftable = lIngredient, PlacementIndex = lPlacement, CompleteOnMessage = "IngredientPlaced" };
	}

	#endregion

	#region Sliding Finger
	/// <summary>
	/// Points the finger at the clone and restarts every tween under it from the beginning.
	/// </summary>
	void _ShowSlidingFinger(Transform lOrigin)
	{
		m_SlidingFinger.gameObject.SetActive(true);
		m_SlidingFingerHelper.SetTarget(lOrigin);

		UITweener[] tweens = m_SlidingFinger.GetComponentsInChildren<UITweener>();
		for (int i = 0; i < tweens.Length; i++)
		{
			tweens[i].ResetToBeginning();
			tweens[i].PlayForward();
		}
	}

	void _HideSlidingFinger()
	{
		m_SlidingFinger.gameObject.SetActive(false);
	}
	#endregion

	void _CleanupAnchorHelpers()
	{
		for (int i = 0; i < m_AnchorHelpers.Count; i++)
		{
			m_AnchorHelpers[i].Kill();
		}

		m_AnchorHelpers.Clear();
	}

	#endregion

	#region Debug

	[ContextMenu("Center Test Random")]
	void _CenterOnRandom()
	{
		// Debug action that centres the inventory on a random ingredient.
		Craftable lRandom = MiderelCraftingManager.Instance.AllIngredients[UnityEngine.Random.Range(0, MiderelCraftingManager.Instance.AllIngredients.Length)];
		UISingletonScreen<CraftingPage>.Instance.InventoryDisplay.CenterOnCraftable(lRandom);
	}

	/// <summary>
	/// Clears progress, cancels pending craftables one by one until none remain, removes all owned
	/// rewards and hides the crafting page.
	/// </summary>
	[ContextMenu("Reset Tutorial")]
	public void ResetTutorial()
	{
		CurrentStage = 0;
		TutorialComplete = false;

		while (MiderelCraftingManager.Instance.NextPending != null)
		{
			MiderelCraftingManager.Instance.CancelPendingCraftable(MiderelCraftingManager.Instance.NextPending);
		}

		for (int i = 0; i < MiderelCraftingManager.Instance.AllRewards.Length; i++)
		{
			var index = MiderelCraftingManager.Instance.AllRewards[i];
			int count = MiderelCraftingManager.Instance.GetCraftableInventoryCount(index);
			if (count > 0)
			{
				MiderelCraftingManager.Instance.RemoveCraftableInventory(index, count);
			}
		}

		m_Started = false;
		UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.ClearDisplay();
		UISingletonScreen<CraftingPage>.Instance.HideMenu();
	}

	#endregion
}
