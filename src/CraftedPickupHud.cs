/*
 * Shows a row of craftable pickup tiles at the start of a run and hides it after a countdown.
 * OnGameStart stops any earlier run and, only once the tutorial is complete, starts a display
 * coroutine. The coroutine rebuilds the tiles, then waits for two outside signals:
 * OnIntroShowCraftingHud slides the HUD in, and OnIntroEnd unpauses each tile and releases its
 * queued pickups. The countdown starts at m_MinAvailableTime and is reset to m_BoostStartMaxTime
 * when a start boost turns on. When it runs out, the tween plays in reverse. OnHudDidTransitionIn
 * fires when the slide-in tween finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CraftedPickupHud : MonoBehaviour {
    [SerializeField]
    private CraftedPickupHudTile m_TilePrefab = null;
    [SerializeField]
    private UIGrid m_Grid = null;
    [SerializeField]
    private MiderelCraftablePickup[] m_PickupOrder = null;
    [SerializeField]
    private float m_MinAvailableTime = 5.0f;
    [SerializeField]
    private float m_BoostStartMaxTime = 4.0f;
    [SerializeField]
    private UITweener m_TransitionTween = null;

    private List<CraftedPickupHudTile> m_TileInstances = null;
    private CraftedPickupHudTile m_StartBoostTile = null;
    private CraftedPickupHudTile m_ScoreBoostTile = null;
    private float m_TimeLeft = 0.0f;
    /// <summary>
    /// Null means the coroutine is not waiting for this signal, false means it is waiting, and true
    /// means the signal arrived; the On methods use null to log calls that come too early.
    /// </summary>
    private bool? m_IntroTriggerPointSignal = null;
    private bool? m_IntroEndedSignal = null;
    private IEnumerator m_DisplayJob;

	public event System.Action OnHudDidTransitionIn;

	public bool IsVisible{get;private set;}

	public void Start()
    {
        SingletonMonoBehaviour<PickupManager>.Instance.AddPickupEventDelegate(ePickups.BoostStart, OnBoostPickupChanged);
        SingletonMonoBehaviour<PickupManager>.Instance.AddPickupEventDelegate(ePickups.BoostScore, OnBoostPickupChanged);
    }

	/// <summary>
	/// Only a BoostStart turning on affects the HUD, by resetting the countdown to
	/// m_BoostStartMaxTime. Every other pickup or state change is ignored.
	/// </summary>
	private void OnBoostPickupChanged(ePickups pPickup, bool pNewState)
	{
		if(pNewState)
		{
			switch(pPickup)
			{
				case ePickups.BoostScore:
					break;
				case ePickups.BoostStart:
					m_TimeLeft = m_BoostStartMaxTime;
					break;
				default:
					break;
			}
		}
	}

    /// <summary>
    /// Needs the fresh list made by DestroyTileInstances. Boost tiles get 3 uses and delayed
    /// activation; all other tiles get 1 use and activate at once.
    /// </summary>
    private void CreateTiles()
    {
        int lCount = m_PickupOrder.Length;
        for (int iOrderIndex = 0; iOrderIndex < lCount; iOrderIndex++)
        {
            MiderelCraftablePickup lPickup = m_PickupOrder[iOrderIndex];
            CraftedPickupHudTile lInstance = Instantiate(m_TilePrefab);
            lInstance.name = lPickup.ToString();

            ePickups lType = SingletonMonoBehaviour<PickupManager>.Instance.GetPickupFromTag(lPickup.PickupManagerName).m_Type;

            bool lIsBoost = lType == ePickups.BoostStart || lType == ePickups.BoostScore;
            lInstance.Initialise(lPickup, lIsBoost, lIsBoost ? 3 : 1);
            Generic.ObjectAttach(lInstance.transform, m_Grid.transform);
            m_TileInstances.Add(lInstance);
        }

        m_Grid.Reposition();
    }

    private void DestroyTileInstances()
    {
        // Removes every child of the grid, not only the tracked tiles, and starts an empty list.
        Generic.DestroyChildren(m_Grid.gameObject);
        m_TileInstances = new List<CraftedPickupHudTile>();
        m_StartBoostTile = null;
        m_ScoreBoostTile = null;
    }

    public CraftedPickupHudTile GetPickupTile(MiderelCraftablePickup lPickupType)
    {
        for (int iTile = 0; iTile < m_TileInstances.Count; iTile++)
        {
            if (m_TileInstances[iTile].CraftablePickup == lPickupType)
            {
                return m_TileInstances[iTile];
            }
        }
        return null;
    }

    private IEnumerator DisplayCoroutine()
    {
        IsVisible = false;
        m_TimeLeft = m_MinAvailableTime;
        m_IntroTriggerPointSignal = null;
        m_IntroEndedSignal = null;
        DestroyTileInstances();

        // PlayForward followed by ResetToBeginning with the tween disabled puts the HUD at the
        // tween's start pose without animating.
        m_TransitionTween.PlayForward();
        m_TransitionTween.ResetToBeginning();
        m_TransitionTween.enabled = false;
        CreateTiles();

        m_IntroTriggerPointSignal = false;
        while (m_IntroTriggerPointSignal.Value == false)
        {
            yield return null;
        }

		IsVisible = true;
        // This time the tween stays enabled so it animates in. onFinished is cleared first, so
        // only this slide-in callback fires.
        m_TransitionTween.PlayForward();
        m_TransitionTween.ResetToBeginning();
        m_TransitionTween.onFinished.Clear();
        m_TransitionTween.SetOnFinished(() =>
        {
		    if(OnHudDidTransitionIn != null)
		    {
			    OnHudDidTransitionIn();
		    }
        });

        m_IntroEndedSignal = false;
        while (m_IntroEndedSignal.Value == false)
        {
            yield return null;
        }

        //Intro finished, allow pickups to spawn.
        int iNumberCraftablePickups = m_TileInstances.Count;
        // Tiles are unpaused before queued presses are released. This order means pickups
        // activated by SetDelayedPickups are not paused in PickupManager.
        for (int iTile = 0; iTile < iNumberCraftablePickups; iTile++)
        {
            m_TileInstances[iTile].SetPickupUnPaused();
        }

        for (int iTile = 0; iTile < iNumberCraftablePickups; iTile++)
        {
            m_TileInstances[iTile].SetDelayedPickups(false);
        }
        
        // Counts scaled time. With the default 5 seconds, the HUD hides about 5 seconds after the
        // intro ends, unless a start boost resets the countdown.
        while (m_TimeLeft > 0.0f)
        {
            m_TimeLeft -= Time.deltaTime;
            yield return new WaitForSeconds(0.0f);
        }

		IsVisible = false;
        // Clearing onFinished stops the reverse playback from firing OnHudDidTransitionIn again.
        m_TransitionTween.onFinished.Clear();
        m_TransitionTween.PlayReverse();
        m_TransitionTween.enabled = true;
    }

    public void OnGameStart()
    {
        // Stops any run still in progress, so two coroutines never drive the same tween and tiles.
        if (m_DisplayJob != null)
        {
            StopCoroutine(m_DisplayJob);
            m_DisplayJob = null;
        }

        if (SingletonMonoBehaviour<GameController>.Instance.tutorialComplete)
        {
            m_DisplayJob = DisplayCoroutine();
            StartCoroutine(m_DisplayJob);
        }
        else
        {
            // Without the tutorial complete, the HUD is only reset to its start pose and no tiles
            // are rebuilt.
            m_TransitionTween.PlayForward();
            m_TransitionTween.ResetToBeginning();
            m_TransitionTween.enabled = false;
        }
    }

    /// <summary>
    /// Ignored when no display coroutine has been started. An error is logged if the coroutine has
    /// not yet reached this wait.
    /// </summary>
    public void OnIntroShowCraftingHud()
    {
        if (m_DisplayJob != null)
        {
            if (m_IntroTriggerPointSignal != null)
            {
                m_IntroTriggerPointSignal = true;
            }
            else
            {
                Debug.LogError("Was not waiting for m_IntroTriggerPointSignal!", gameObject);
            }
        }
    }

    public void OnIntroEnd()
    {
        if (m_DisplayJob != null)
        {
            if (m_IntroEndedSignal != null)
            {
                m_IntroEndedSignal = true;
            }
            else
            {
                Debug.LogError("Was not waiting for m_IntroEndedSignal!", gameObject);
            }
        }
    }
}
