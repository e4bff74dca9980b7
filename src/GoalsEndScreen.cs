/*
 * Counts the missions finished last run into the player's score one at a time, then reveals the
 * active missions. ShowMenu loads the missions and builds a card stack, the next frame plays the
 * intro slide, and IntroComplete moves from Intro to ProcessMissions. Each card's point balls
 * tween one after another, each completion awarding a point and starting the next, and an optional
 * gem tween awards the bonus before the card is popped. The pop's slide event then starts the next
 * card. Next lets the player skip any stage, and once m_State is Complete every pending callback
 * returns early.
 */
using System.Collections;
using UnityEngine;

public class GoalsEndScreen : EndFlowPage<GoalsEndScreen>
{
	/// <summary>
	/// Intro until processing starts, ProcessMissions while cards animate, Complete once everything
	/// is awarded.
	/// </summary>
	enum State
	{
		Intro,
		ProcessMissions,
		Complete
	};
	State m_State = State.Intro;
	
	[SerializeField] private MissionsPage m_MissionPage;
	[SerializeField] private TweenPosition m_ActiveMissionsTween;
	[SerializeField] private TweenPosition m_CompletedTween;
	[SerializeField] private MissionGroupDisplay m_CompletedDisplay;
	[SerializeField] private GemsContainer m_GemContainer;
	[SerializeField] private AudioSource m_GemAudio;
	[SerializeField] private GameObject m_GemEffect;

	[SerializeField] private QuestSpeedLevel m_QuestSpeedLevel;


	[SerializeField] private AudioPoolClip m_GemFallSound;
	private System.Collections.Generic.List<Mission> m_CompletedMissions;

	private int m_PrevLevel;

	/// <summary>
	/// Set just before PopTop, so _CardSlideComplete acts only on the slide that follows a pop
	/// here.
	/// </summary>
	private bool m_ExpectingCardSlideEvent = false;

	/// <summary>
	/// Filled by AddMissionPrize and handed to the mystery box page when the player leaves the
	/// finished screen through Next.
	/// </summary>
	private System.Collections.Generic.List<MysteryBox.PrizeInstance> m_PendingPrizes = new System.Collections.Generic.List<MysteryBox.PrizeInstance>();

	protected override string m_ScreenName {
		get { return "GoalsEndFlowInner"; }
	}

	public override void ShowMenu()
	{
		base.ShowMenu();
		m_PrevLevel = MissionManager.Instance.CurrentLevel;
		m_SegmentProgress = GetComponentInChildren <VariableSegmentedProgress>();
		
		if( m_ActiveMissionsTween != null )
		{
			m_ActiveMissionsTween.gameObject.SetActive( false );
		}
		if( m_CompletedTween != null )
		{
			m_CompletedTween.gameObject.SetActive( false );
		}
		m_CompletedMissions = MissionManager.Instance.GetCompletedLastRun();
		if( m_CompletedMissions != null && m_CompletedMissions.Count > 0 )
		{
			for( int cIndex = 0; cIndex < m_CompletedMissions.Count; cIndex++ )
			{
				Mission cMission = m_CompletedMissions[cIndex];
				// Appends the list index, so two missions both named "Run" become "Run_0" and
				// "Run_1".
				cMission.m_Name = cMission.m_Name + "_" + cIndex;
			}
			// At most eight cards are shown; with 11 completed missions the limit is 8.
			int limit = Mathf.Min( m_CompletedMissions.Count, 8);
			m_CompletedDisplay.SetVisibleLimit(limit);
			m_CompletedDisplay.gameObject.SetActive( true );
			// Removing before adding keeps a single handler attached even when ShowMenu runs more
			// than once.
			m_CompletedDisplay.OnCardSlideComplete -= _CardSlideComplete;
			m_CompletedDisplay.OnCardSlideComplete += _CardSlideComplete;
			
			m_CompletedDisplay.Init( m_CompletedMissions.ToArray(), false, true );
		}
		m_ExpectingCardSlideEvent = false;
		m_State = State.Intro;
	}

	public override void ShowMenu_InvokeNextFrame()
	{
		base.ShowMenu_InvokeNextFrame();
		// With nothing to count, the intro slide is skipped and the finished layout is shown at
		// once.
		if( m_CompletedMissions != null && m_CompletedMissions.Count > 0 )
		{
			if( m_ActiveMissionsTween != null )
			{
				m_ActiveMissionsTween.enabled = false;
				m_ActiveMissionsTween.ResetToBeginning();
			}
			if( m_CompletedTween != null )
			{
				m_CompletedTween.enabled = true;
				m_CompletedTween.ResetToBeginning();
				m_CompletedTween.PlayForward();
				m_CompletedTween.gameObject.SetActive( true );
			}
		}
		else
		{
			_ProcessingComplete();
		}
	}

	public override void HideMenu()
	{
		base.HideMenu();
		if( m_CompletedDisplay != null )
			(m_CompletedDisplay.transform).DestroyChildren();
		m_CompletedMissions = null;
		m_PointTweeningCard = null;
	}

	public override void ViewChange( bool lStatus )
	{
		if(lStatus && m_QuestSpeedLevel != null)
		{
			m_QuestSpeedLevel.ResetUI();
		}
	}


	public override bool NeedToShow()
	{
		return MissionManager.Instance.GetCompletedLastRun().Count > 0;
	}

	public void IntroComplete()
	{
		if( m_CompletedTween != null )
		{
			m_CompletedTween.enabled = false;
			// Snaps the panel to the tween's end position, so a skipped intro still leaves it in
			// place.
			m_CompletedTween.transform.localPosition = m_CompletedTween.to;
		}
		StartCoroutine( _StartProcessing() );
	}
	IEnumerator _StartProcessing()
	{
		// Only a call made while in Intro starts processing; later calls yield once and end.
		if( m_State == State.Intro )
		{
			m_State = State.ProcessMissions;
			yield return new WaitForSeconds(0.25f);
			ProcessNext();
		}
		else
		{
			yield return null;
		}
	}

	public void ProcessNext()
	{
		m_AnimatedPointsStarted = 0;
		m_AnimatedPointsAwarded = 0;
		if( m_CompletedMissions != null && m_CompletedMissions.Count > 0 )
		{
			m_PointTweeningCard = m_CompletedDisplay.TopCard;
			// A missing top card ends the whole screen rather than stalling on this mission.
			if( m_PointTweeningCard == null )
			{
				DebugLog( "ERROR Completed mission exist but we have no cards on display." );
				_ProcessingComplete();
				return;
			}
			_AnimatePoint();
		}
		else
		{
			_ProcessingComplete();
		}
	}

	/// <summary>
	/// Started counts tweens begun for the current card, the gem tween included; awarded counts
	/// points actually added, which _ProcessingComplete subtracts when skipping. Both restart in
	/// ProcessNext.
	/// </summary>
	int m_AnimatedPointsStarted = 0; 
	int m_AnimatedPointsAwarded = 0;
	MissionCard m_PointTweeningCard;

	VariableSegmentedProgress m_SegmentProgress;	

	void _AnimatePoint()
	{
		DebugLog( "_AnimatePoint" );
		if( m_State == State.Complete )
		{
			return;
		}
		var cPoint = m_PointTweeningCard.GetPointBall();
		if( cPoint == null )
		{
			Debug.Log( "Has ball? " + (cPoint != null) + "  counter = " + m_AnimatedPointsStarted + "    MisisonPoints = " + m_PointTweeningCard.MissionData.GetPoints() );
			return;
		}
		var cBall = cPoint.GetComponent<MissionPointBall>();

		cBall.TweenPoint( new EventDelegate(_PointAnimationComplete) );

		m_SegmentProgress.FadeNextSegment(); 

		m_GemFallSound.PlayClip();


		m_AnimatedPointsStarted++;
	}

	void _AnimateGem(GameObject lGem)
	{
		// Without a gem container the gem counts as started and completes at once, so the bonus is
		// still reached.
		if( m_GemContainer != null )
		{
			if( m_State == State.Complete )
			{
				return;
			}
			m_AnimatedPointsStarted++;
			var cGem = lGem;
			var cBall = cGem.GetComponent<MissionPointBall>();
			cBall.TweenPoint( new EventDelegate(_PointAnimationComplete) );
		}
		else
		{
			m_AnimatedPointsStarted++;
			_PointAnimationComplete();
		}
	}

	void _PointAnimationComplete()
	{
		DebugLog( "_PointAnimationComplete");
		if( m_State == State.Complete )
		{
			return;
		}
		// Tween number points+1 is the gem, which gives the bonus instead of a point. For a
		// 3-point mission, completions at counts 1, 2 and 3 each add a point, count 3 fetches the
		// gem, and count 4 awards the bonus and pops the card.
		if( m_AnimatedPointsStarted != (m_CompletedMissions[0].GetPoints() + 1) )
		{
			MissionManager.Instance.IncreaseMissionScore(1);
			m_AnimatedPointsAwarded++;
		}

		m_MissionPage.RefreshLevel(false);
		
		if( m_AnimatedPointsStarted >= m_CompletedMissions[0].GetPoints() )
		{
			DebugLog( "We're done with points.");
			GameObject cGem = null; 
			// The bonus is awarded here only after a gem tween; a card with no gem is popped at
			// count equal to its points.
			if( m_AnimatedPointsStarted == (m_CompletedMissions[0].GetPoints() + 1) )
			{
				MissionManager.Instance.AwardBonus(m_CompletedMissions[0]);
				m_GemAudio.Play();
				if( m_GemEffect != null )
				{
					// Turning the effect off then on restarts it even if it is still active from
					// the previous gem.
					m_GemEffect.SetActive(false);
					m_GemEffect.SetActive(true);
				}
			}
			else if( m_AnimatedPointsStarted == m_CompletedMissions[0].GetPoints() )
			{
				cGem = m_PointTweeningCard.GetGem();
			}
			if( cGem != null )
			{
				_AnimateGem( cGem );
				return;
			}
			DebugLog( "Popping mission." );
			m_CompletedDisplay.OnCardSlideComplete -= _CardSlideComplete;
			m_CompletedDisplay.OnCardSlideComplete += _CardSlideComplete;
			m_ExpectingCardSlideEvent = true;
			m_CompletedDisplay.PopTop();
			
			// Removing index 0 keeps m_CompletedMissions[0] matched to the card now on top.
			m_CompletedMissions.RemoveAt(0);
			if( MissionManager.Instance.CurrentLevel > m_PrevLevel)
				m_PrevLevel = MissionManager.Instance.CurrentLevel;
			// ProcessNext is called at once instead of waiting for a slide; it finds the list
			// empty and finishes the screen.
			if( m_CompletedMissions.Count == 0 )
			{
				DebugLog( "We're done with missions to!");
				ProcessNext();
			}
			
			
		}
		else
		{
			_AnimatePoint();
		}  
	}
	
	void _CardSlideComplete()
	{
		DebugLog( "_CardSlideComplete");
		if( m_State == State.Complete )
		{
			return;
		}

		if( !m_ExpectingCardSlideEvent )
		{
			return;
		}

		m_ExpectingCardSlideEvent = false;
		ProcessNext();
	}

	void _ProcessingComplete()
	{
		if( m_State == State.Complete )
		{
			return;
		}

		if( m_CompletedMissions != null && m_CompletedMissions.Count > 0 )
		{
			for( int cIndex = 0; cIndex < m_CompletedMissions.Count; cIndex++ )
			{
				if( m_CompletedMissions[cIndex] == null )
				{
					continue;
				}
				// Only the first mission can be partly awarded, so the counters are zeroed after
				// it. If the first is worth 5 with 2 already added, it gets 3 more, and a 4-point
				// mission behind it gets all 4.
				MissionManager.Instance.IncreaseMissionScore( m_CompletedMissions[cIndex].GetPoints() - m_AnimatedPointsAwarded );
				MissionManager.Instance.AwardBonus(m_CompletedMissions[cIndex]);
				m_AnimatedPointsStarted = 0;
				m_AnimatedPointsAwarded = 0;
				m_MissionPage.RefreshLevel(false);
			}
			m_CompletedDisplay.transform.DestroyChildren();
			
			m_MissionPage.RefreshLevel(false);
			
			m_CompletedMissions.Clear();
		}
		if( m_CompletedTween != null )
		{
			m_CompletedTween.gameObject.SetActive( false );
		}
		if( m_ActiveMissionsTween != null )
		{
			m_ActiveMissionsTween.gameObject.SetActive( true );
			m_ActiveMissionsTween.PlayForward();
		}
		// Set after the final award, so tween and slide callbacks still in flight add nothing
		// more.
		m_State = State.Complete;

		if( MissionManager.Instance.UpdateUserLevel() )
		{
			UISingletonScreen<SpeedLevelUpgradePopup>.Instance.ShowMenu();
		}
	}

	public override void Next()
	{
		DebugLog( "Next called (skip screen clicked) current state = " + m_State.ToString() );
		// Each press advances one stage: Intro finishes the intro, ProcessMissions settles all
		// missions at once, and Complete leaves the screen.
		switch( m_State )
		{
			case State.Intro:
			{
				IntroComplete();
				break;
			}
			case State.ProcessMissions:
			{
				_ProcessingComplete();
				break;
			}
			default:
			{
				DebugLog( "Clearing up remaining missions." );
				MissionManager.Instance.ClearSessionList();
				MissionManager.Instance.ResetSessionProgress();
				DebugLog( "Calling base next." );
				base.Next();
				// If the rewards page is already in the stack, the prizes stay queued in
				// m_PendingPrizes.
				if( m_PendingPrizes.Count > 0 && !UIScreen.IsScreenInStack(UISingletonScreen<MysteryBoxRewardsPage>.Instance) )
				{
					DebugLog( "Mysterybox required, inserting into flow." );
					for( int cIndex = 0; cIndex < m_PendingPrizes.Count; cIndex++ )
					{
						UISingletonScreen<MysteryBoxRewardsPage>.Instance.AddPendingMysteryBoxPrize( m_PendingPrizes[cIndex] );
					}
					m_PendingPrizes.Clear();
					UISingletonScreen<MysteryBoxRewardsPage>.Instance.ShowMenu();	
				}
				break;
			}
		}
	}

	public void AddMissionPrize( MysteryBox.PrizeInstance lPrize )
	{
		m_PendingPrizes.Add( lPrize );
	}

	/// <summary>
	/// The body is empty, so every DebugLog call in this class produces no output.
	/// </summary>
	public static void DebugLog( string lMessage )
	{
	}
}
