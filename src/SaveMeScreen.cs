/*
 * Runs the revive ("save me") countdown shown when a run ends and offers four ways out: paying
 * gems, watching an advert, a store purchase, or letting the timer expire and end the run.
 * ShowMenu sets up sale, audio and metric state, and ShowMenu_InvokeNextFrame reveals the buttons
 * and starts the countdown that Update drives. Each revive path stops the countdown first, and
 * ResumeGame hides the screen, resumes play and doubles SaveMeCost. HideMenu always refills the
 * timer, so any re-show starts a full countdown. m_WatchedSaveMeVideo rises on both gem and video
 * revives, and Reset clears it along with the cost.
 */
using System.Collections.Generic;
using UnityEngine;
using BrivaRo.Adverts;
using CodeStage.AntiCheat.ObscuredTypes;
using EvneDor.Store;
using Discounts;
using EvneDor.Store.Core;

public class SaveMeScreen : UISingletonScreen<SaveMeScreen>, SaveMeGemsPopup.IPurchaseDelegate
{
	/// <summary>
	/// Called by the gems popup after a successful gem purchase; retries the gem revive with the
	/// new balance.
	/// </summary>
	void SaveMeGemsPopup.IPurchaseDelegate.OnPurchased()
	{
		SaveMeWithGems();
	}
	
	/// <summary>
	/// The popup was dismissed without buying, so the countdown that SaveMeWithGems stopped is
	/// restarted.
	/// </summary>
	void SaveMeGemsPopup.IPurchaseDelegate.OnCancelled()
	{
		ResumeTimer();
	}
	
	protected override string m_ScreenName
	{
		get { return "SaveMeGame"; }
    }
	
	[HeaderAttribute("-= General =-")]
	[SerializeField]
	private SaveMeGemsPopup m_SaveMeGemsPopupNormal;
	[SerializeField]
	private SaveMeGemsPopup m_SaveMeGemsPopupSale;
	private SaveMeGemsPopup m_SelectedSaveMeGemsPopup;
	
	/// <summary>
	/// First active ReviveSale found in ShowMenu, or null; it picks the popup variant and enables
	/// the midway sale offer.
	/// </summary>
	private ReviveSale m_SaveMeSale;
		
	[SerializeField]
	private GameObject m_GemsContainer;
	
	private bool		m_loggedAvailabilityMetric		= false;
	/// <summary>
	/// Seconds left in the countdown; ResetTime sets it to m_SaveMeDuration.
	/// </summary>
	private float		m_saveMeTimer					= 4.0f;
	private bool		m_saveMeActive					= false;
	[SerializeField]
	private float		m_SkipIncrement					= 0.0f;

	[SerializeField]
	private float		m_SaveMeDuration				= 4.0f;

	/// <summary>
	/// Counts gem revives as well as video revives, so gem saves also use up the video allowance
	/// checked against m_WatchedSaveMeVideoMax.
	/// </summary>
	private ObscuredInt	m_WatchedSaveMeVideo			= 0;
	private ObscuredInt	m_WatchedSaveMeVideoMax			= 2;
	private int			SaveMeCost						= 2;

    [HeaderAttribute("-= Audio =-")]
    [SerializeField]
	private AudioPoolRandomClip m_ScyllaLaugh;
	[SerializeField]
	private AudioPoolRandomClip m_AudioSmoke;
	[SerializeField]
	private float				m_ScyllaLaughDelay				= 0.5f;
	[SerializeField]
	private float				m_AudioSmokeDelay				= 0.5f;

	[HeaderAttribute("-= Bottom Tiles =-")]
	[SerializeField]
	private UIGrid				m_BottomGrid;
	
	[SerializeField]
	private GameObject			m_GemsButton;
	[SerializeField]
	private GameObject			m_GemsSaleTag;
	[SerializeField]
	private GameObject			m_WatchVideoButton;
	
	[SerializeField]	
	private ClippedProgressBar[] m_ProgressBars;
	
    [HeaderAttribute("-= Side Tiles =-")]
	[SerializeField]
	private UIGrid				m_SideGrid;
	
	[SerializeField]
	private SaveMeTile m_TopTile;
	[SerializeField]
	private SaveMeTile m_BottomTile;
	
	private Transform			m_WatchVideoButtonParent;
	
	private StoreItem			m_SaveMeStoreItem;
	
	private bool				m_ShownMidwayPopup;

	/// <summary>
	/// Puts the revive state back to a fresh run: no saves used, metric not yet logged, cost of 1
	/// gem.
	/// </summary>
	public void Reset()
	{
		m_WatchedSaveMeVideo = 0;
		m_loggedAvailabilityMetric = false;
		SaveMeCost = 1;
	}

	public void Update()
	{
		if( IsScreenActive && m_saveMeActive )
		{
			// Unscaled time keeps the countdown running whatever Time.timeScale is.
			m_saveMeTimer -= Time.unscaledDeltaTime;
			
			// Fires once per showing, one second into the countdown; with a 4 s duration that is
			// when 3 s remain. Because of the else-if, the expiry check is skipped on that frame.
			if( !m_ShownMidwayPopup && m_saveMeTimer <= m_SaveMeDuration - 1f )
			{
				// check if the player has to see the gem tutorial for the first time
				if( UISingletonScreen<GemTutorial>.Instance.ShouldShowGemTutorial() )
				{
					UISingletonScreen<GemTutorial>.Instance.ShowMenu();
					// The countdown halts while the tutorial is up; nothing in this class restarts
					// it from there.
					m_saveMeActive = false;
				}
				else if( m_SaveMeSale != null && !SaveMeGemsPopup.HasShownForSale( m_SaveMeSale.ParentPromotion.Name ) )
				{
					int balance;
					User.Instance.GetSetting( "Currency_Gems", out balance );
					if( balance < SaveMeCost )
					{
						// With too few gems, SaveMeWithGems opens the sale popup, so players who
						// cannot afford a revive are shown the offer once per promotion.
						SaveMeWithGems();
					}
				}
				
				m_ShownMidwayPopup = true;
			}
			else if( m_saveMeTimer <= 0.0f )
			{
				m_saveMeTimer = 0.0f;
				ExitRun();
			}
			
			// Bars show the fraction of time left, e.g. 2 s of 4 s gives 0.5.
			UpdateProgressBars( m_saveMeTimer / m_SaveMeDuration );
		}
	}
	
	public override void ShowMenu()
	{
		base.ShowMenu();
		
		MusicBehaviour.Instance.PauseMusic( true );
		
		bool hasAdvert = MiderelAdverts.Instance.IsAdSectorAvailable( MiderelAdverts.AdSector.SAVE_ME );
		
		// The metric is logged at most once between calls to Reset. It compares against the
		// previous max, because the max is only reloaded from config below.
		if( m_WatchedSaveMeVideo < m_WatchedSaveMeVideoMax && !m_loggedAvailabilityMetric )
		{
			m_loggedAvailabilityMetric = true;
			
			MetricsManager.LogEventWithParameters( "Save Me", new Dictionary<string, string>() { { "Video Available", hasAdvert.ToString()} }, false );
		}
		
		m_WatchedSaveMeVideoMax = HTR2GlobalConfig.Instance.MaxSaveMeVideos();
		
		// Both buttons start hidden and are revealed a frame later in ShowMenu_InvokeNextFrame.
		m_GemsButton.SetActive( false );
		m_WatchVideoButton.SetActive( false );
		
		m_ScyllaLaugh.PlayClipTimed( m_ScyllaLaughDelay );
		m_AudioSmoke.PlayClipTimed( m_AudioSmokeDelay );
		
		m_ShownMidwayPopup = false;

		m_SaveMeSale = DiscountManager.Instance.GetFirstActiveSale<ReviveSale>();
		if( m_SaveMeSale != null )
		{
			m_SelectedSaveMeGemsPopup = m_SaveMeGemsPopupSale;
		}
		else
		{
			m_SelectedSaveMeGemsPopup = m_SaveMeGemsPopupNormal;
		}
		
		int gemBalance;
		User.Instance.GetSetting( "Currency_Gems", out gemBalance );
		// The sale tag appears only when a sale is active, the gem tutorial is not due and the
		// player cannot cover SaveMeCost.
		m_GemsSaleTag.SetActive( !GemTutorial.Instance.ShouldShowGemTutorial() && m_SaveMeSale != null && gemBalance < SaveMeCost );
   }
   	
	public override void ShowMenu_InvokeNextFrame()
	{
		base.ShowMenu_InvokeNextFrame();
		bool hasAdvert = MiderelAdverts.Instance.IsAdSectorAvailable( MiderelAdverts.AdSector.SAVE_ME );
		
		m_GemsButton.SetActive( true );
		
		if( m_WatchedSaveMeVideo < m_WatchedSaveMeVideoMax && hasAdvert )
		{
			// Reattaches the video button if it was detached earlier, using the parent saved when
			// it was removed.
			if(m_WatchVideoButton.transform.parent == null)
			{
				m_WatchVideoButton.transform.parent = m_WatchVideoButtonParent;
			}
			
			m_WatchVideoButton.SetActive( true );
		}
		else
		{
			m_WatchVideoButton.gameObject.SetActive( false );
			
			// Detaching the hidden video button takes it out of the grid's children, so the
			// repositioning below lays out only the remaining buttons.
			if( m_WatchVideoButton.transform.parent != null )
			{
				m_WatchVideoButtonParent = m_WatchVideoButton.transform.parent;
				m_WatchVideoButton.transform.parent = null;
			}
		}
		
		
     	// The cost label is found by object name on each showing. It shows SaveMeCost, which
     	// doubles after each revive.
     	Transform gemsLabel = Transform_FindInChildren.FindInChildren( transform, "SaveMe Gems Cost" );
		gemsLabel.GetComponent<UILabel>().text = SaveMeCost.ToString();
		
		m_BottomGrid.Reposition();
		m_BottomGrid.repositionNow = true;
		
		// The countdown only starts here, a frame after ShowMenu, once the buttons are visible.
		m_saveMeActive = true;
		
		List<SaveMeTile> tiles = new List<SaveMeTile>(){ m_TopTile, m_BottomTile };
		for( int i = 0; i < tiles.Count; ++i )
		{
			tiles[i].gameObject.SetActive( false );
		}
		
		m_SideGrid.Reposition();
		
		// Bars start full, matching the timer that HideMenu/ResetTime refilled.
		for( int i = 0; i < m_ProgressBars.Length; ++i )
		{
			m_ProgressBars[i].SetValue( 1.0f , 0.0f );
		}
	}
	
	private bool SetTileAsFriendChase( SaveMeTile lTile )
	{
		HUDEndlessPage hudPage = UISingletonScreen<HUDEndlessPage>.Instance;
		
		// Fills the tile only when the HUD has a displayable friend to chase; false tells the
		// caller to try another tile type.
		if( hudPage._friendChaser != null && hudPage._friendChaser.DisplayableFriendChase != null )
		{
			lTile.InitWithFriendChase(  string.Format( LocalisationManager.Instance.GetLocalisation( LocalisationEnum.VariableAway ), hudPage.m_FriendScore ),
			                            string.Format( LocalisationManager.Instance.GetLocalisation( LocalisationEnum.FromBeating ), hudPage._friendChaser.DisplayableFriendChase.DisplayName ),
			                            hudPage._friendChaser.DisplayableFriendChase );
        
			return true;
		}
		
		return false;
	}
	
	private bool SetTileAsNextRank( SaveMeTile lTile )
	{
		bool isLoggedIn = false;
		isLoggedIn = MiderelFacebookMgr.Instance.IsLoggedIn();
		if( isLoggedIn )
		{
			int pointsNeeded = LeaderboardHelper.GetScoreToNextRank( UISingletonScreen<HUDEndlessPage>.Instance.Score );
			// A result of zero or less means there is no rank left to reach, so the tile is not
			// used.
			if( pointsNeeded <= 0 )
			{
				return false;
			}
			else
			{
				lTile.InitWithSprite(	string.Format( LocalisationManager.Instance.GetLocalisation( LocalisationEnum.VariableAway ), pointsNeeded ),
				                     	LocalisationManager.Instance.GetLocalisation( LocalisationEnum.FromNextRank),
				                     	"GPG_leaderboards" );
				return true;
			}
		}
		return false;
	}
	
	private bool SetTileAsHighScore( SaveMeTile lTile )
	{
		// Positive only while the run is below the best score, e.g. best 1200 and score 900 gives
		// "300 away".
		int scoreDifference = User.Instance.BestScore - UISingletonScreen<HUDEndlessPage>.Instance.Score;
		
		if( scoreDifference > 0 )
		{
			lTile.InitWithSprite(	string.Format( LocalisationManager.Instance.GetLocalisation( LocalisationEnum.VariableAway ), scoreDifference ),
			                     	LocalisationManager.Instance.GetLocalisation( LocalisationEnum.FromYourHighscore),
			                     	"GPG_achievements" );
			return true;
		}
		return false;
	}
	
	private bool SetTileAsLogin( SaveMeTile lTile )
	{
		// Offered only to players who are not logged in.
		if( MiderelFacebookMgr.Instance.IsLoggedIn() )
		{
			return false;
		}
		
		lTile.InitWithSprite( LocalisationManager.Instance.GetLocalisation( LocalisationEnum.Login ),
		                    	LocalisationManager.Instance.GetLocalisation( LocalisationEnum.ToBeatYourFriends ),
		                     	"Icon_Facebook" );
		                   	
		return true;
	}
	
	/// <summary>
	/// Needs no condition and always returns true.
	/// </summary>
	private bool SetTileAsGoOnline( SaveMeTile lTile )
	{
		lTile.InitWithSprite( LocalisationManager.Instance.GetLocalisation( LocalisationEnum.GoOnline ),
		                     	LocalisationManager.Instance.GetLocalisation( LocalisationEnum.ToBeatYourFriends ),
		                     	"Icon_Facebook" );
		                   	
		return true;
	}
	
	public override void HideMenu ()
	{
		m_saveMeActive = false;
		m_ScyllaLaugh.Stop();
		m_AudioSmoke.Stop();
		base.HideMenu();
		// The timer is refilled after hiding, so the next ShowMenu or a re-show after a failed
		// advert starts from full time.
		ResetTime();
	}
	
	/// <summary>
	/// Runs when the countdown expires: hides the screen, ends the run in both controllers, then
	/// starts the end-game flow, in that order.
	/// </summary>
	private void ExitRun()
	{
		m_saveMeActive = false;
		HideMenu();
		MiderelController.Instance.RunEnd();
		GameController.Instance.RunEnd();
		UiInstance.SetupEndGameFlow();
	}

	private void UpdateProgressBars( float lValue )
	{
		for( int i = 0, count = m_ProgressBars.Length; i < count; ++i )
		{
			if( m_ProgressBars[i].gameObject.activeInHierarchy )
			{
				m_ProgressBars[i].SetValue( lValue, 0.0f );
			}
		}
	}

	public void ResetTime()
	{
		UpdateProgressBars( 1.0f );
		m_saveMeTimer = m_SaveMeDuration;
	}

	public void SaveMeSkip()
	{
		// m_SkipIncrement defaults to 0, so the back button shortens the countdown only when a
		// value is set in the inspector.
		m_saveMeTimer -= m_SkipIncrement;
	}
	
	public void SaveMeWithGems()
	{
		// The countdown is stopped before the balance check so it cannot expire while the purchase
		// popup is open.
		m_saveMeActive = false;
		
		// Success is taken as a non-negative result from the gem decrement. Otherwise the popup
		// receives this screen as delegate, and its OnPurchased/OnCancelled or StoreReturnCallback
		// later retry or resume.
		if( User.Instance.DecrementSettingCloud( "Currency_Gems", SaveMeCost ) >= 0 )
		{
			Debug.Log( "SaveMeWithGems" );
			
			++m_WatchedSaveMeVideo;
			
			ResumeGame();
			
			MetricsManager.LogEventWithParameters( "Save Me", new Dictionary<string, string>() { { "Gems Cost", SaveMeCost.ToString()}, { "Gems Count", "1" } }, false );
		}
		else
		{
			m_SelectedSaveMeGemsPopup.ShowMenu(
				SaveMeCost,
				this,
				new ShopMain.VoidCallback( StoreReturnCallback ),
				m_SaveMeSale );
		}
	}
	
	public void ResumeTimer()
	{
		m_saveMeActive = true;
	}
	
	public void StoreReturnCallback()
	{
		// Time scale is set back to normal before retrying the gem revive.
		Time.timeScale = 1.0f;
		SaveMeWithGems();
	}
	
	public void SaveMeWithVideo()
	{
		if( m_WatchedSaveMeVideo < m_WatchedSaveMeVideoMax )
		{
			HideMenu();
			CutsceneManager.Instance.PauseCutscene();
			
			m_saveMeActive = false;
			
			// The save is counted before the advert result, so a skipped or failed advert still
			// uses one of the allowed videos.
			++m_WatchedSaveMeVideo;
			
			UI.Instance.m_MainFade.FadeScreen(true, Color.white, null, 0.0f, 0.5f);
					
			MiderelAdverts.Instance.DisplayAdvert( MiderelAdverts.AdSector.SAVE_ME, WatchVideoSaveMeCallback );
		}
	}
	
	public void SaveMeWithChinaPurchase()
	{
		//Skip the app pause caused by the SaveMeScreen going away and the IAP coming up in the store.
		GameController.Instance.SkipPauseOnNextResume( true );
		
		m_saveMeActive = false;

		// Failure restarts the countdown in _OnPurchaseFailed; success is handled in
		// _OnPurchaseSuccess.
		StoreManager.Instance.Purchase( m_SaveMeStoreItem, _OnPurchaseSuccess, _OnPurchaseFailed );
	}
	
	private void _OnPurchaseFailed( StoreItem item )
	{
		Debug.Log("SaveMeScreen _OnPurcahseFailed called." );
		
		m_saveMeActive = true;
	}

	private void _OnPurchaseSuccess( StoreItem lStoreItem )
	{
		// Ignored if the screen was closed meanwhile, e.g. after the timer expired.
		if( IsScreenActive )
		{
			Debug.Log( "SaveMeWithChinaPurchase" );
			ResumeGame();
		
			SaveMeCost += SaveMeCost;
		
			m_saveMeActive = false;
		}
	}
	
	private void WatchVideoSaveMeCallback( AdvertDisplayResult lResult )
	{
		UI.Instance.m_MainFade.FadeScreen(false, Color.white, null, 0.0f, 0.5f);
		
		if( lResult == AdvertDisplayResult.COMPLETED )
		{
			MetricsManager.LogEventWithParameters( "Save Me", new Dictionary<string, string>() { { "Video", "1" } }, false);
			ResumeGame();
		}
		else
		{
			CutsceneManager.Instance.ResumeCutscene();
			// The advert did not complete, so the screen is shown again and its countdown
			// restarted. HideMenu already refilled the timer.
			UISingletonScreen<SaveMeScreen>.Instance.ShowMenu();
			m_saveMeActive = true;
		}
	}
	
	private void ResumeGame()
	{
		if( IsScreenActive )
		{
			HideMenu();
		}
	
		CutsceneManager.Instance.StopCutscene();
	
		// Boss fights use a separate resume path in the controller.
		if( GameController.Instance.state == GameController.State.Boss )
		{
			MiderelController.Instance.SaveMeBossResumeGame();
		}
		else
		{
			MiderelController.Instance.SaveMeResumeGame();
		}
	
		MusicBehaviour.Instance.PauseMusic( false );
		MissionManager.Instance.IncrementMissionScore( Mission.EObjectiveType.k_triggerRevivals , 1 );
		// Each revive doubles the cost: after Reset it goes 1, 2, 4, 8.
		SaveMeCost = SaveMeCost + SaveMeCost;
	}
	
    protected override void BackButton()
    {
        SaveMeSkip();
    }
}
