/*
 * Shows the boost gauge panel while a start or score boost is active. Each gauge row lights one
 * more slot per boost used in the current run. Pickup events from PickupManager drive it. Update
 * hides the panel once its timer has run out and no start boost is active, and the per-run
 * counters reset when the Intro state begins.
 */
using UnityEngine;

public class BoostStartUIController : SingletonMonoBehaviour<BoostStartUIController>
{
	public enum PanelState
	{
		Inactive,
		Panel
	}

	[SerializeField]
	private GameObject m_BoostPanelGauge;

	private BoostStartUIController.PanelState panelState;

	/// <summary>
	/// Set only by a score boost, which keeps the panel up for m_PowerupTime seconds.
	/// </summary>
	private float m_SelectabilityCountdown;

	private int m_BoostsStartUsedThisRun;

	[SerializeField]
	private GameObject[] m_BoostStartGuages;

	private int m_BoostsScoreUsedThisRun;

	[SerializeField]
	private GameObject[] m_BoostScoreGuages;

	[SerializeField]
	private float m_PowerupTime = 2f;

	private void Start()
	{
		base.Awake();
		this.m_BoostPanelGauge = SingletonMonoBehaviour<global::UI>.Instance.GetPanel("BoostStartGauge").gameObject;
		this.SetState(BoostStartUIController.PanelState.Inactive);
		SingletonMonoBehaviour<GameController>.Instance.OnDidBeginState += new GameController.StateChange(this.OnGameStateChanged);
		SingletonMonoBehaviour<PickupManager>.Instance.AddPickupEventDelegate(ePickups.BoostStart, new PickupManager.PickupStateChanged(this.OnPickupChanged));
		SingletonMonoBehaviour<PickupManager>.Instance.AddPickupEventDelegate(ePickups.BoostScore, new PickupManager.PickupStateChanged(this.OnPickupChanged));
	}

	/// <summary>
	/// When a boost ends, the panel hides only if neither boost type is still enabled.
	/// </summary>
	private void OnPickupChanged(ePickups pPickup, bool pNewState)
	{
		if (pNewState)
		{
			switch (pPickup)
			{
			case ePickups.BoostScore:
				this.TriggerBoostScoreCallback();
				break;
			case ePickups.BoostStart:
				this.TriggerBoostStartCallback();
				break;
			}
		}
		else if (!SingletonMonoBehaviour<PickupManager>.Instance.IsPickupEnabled(ePickups.BoostScore) && !SingletonMonoBehaviour<PickupManager>.Instance.IsPickupEnabled(ePickups.BoostStart))
		{
			this.SetState(BoostStartUIController.PanelState.Inactive);
		}
	}

	/// <summary>
	/// A panel shown only by a start boost has a countdown of zero, so it hides on the first frame
	/// that BoostStart is no longer enabled.
	/// </summary>
	private void Update()
	{
		if (this.panelState == BoostStartUIController.PanelState.Inactive)
		{
			return;
		}
		this.m_SelectabilityCountdown -= Time.deltaTime;
		if (this.m_SelectabilityCountdown <= 0f && !SingletonMonoBehaviour<PickupManager>.Instance.IsPickupEnabled(ePickups.BoostStart))
		{
			this.SetState(BoostStartUIController.PanelState.Inactive);
			return;
		}
	}

	public void SetState(BoostStartUIController.PanelState pNewState)
	{
		switch (pNewState)
		{
		case BoostStartUIController.PanelState.Panel:
			this.UpdateBoostStartPanelGauge();
			this.UpdateBoostScorePanelGauge();
			this.m_BoostPanelGauge.SetActive(true);
			break;
		case BoostStartUIController.PanelState.Inactive:
			// Zeroing the countdown means a later start boost does not inherit time left from a
			// score boost.
			this.m_SelectabilityCountdown = 0f;
			this.m_BoostPanelGauge.SetActive(false);
			break;
		}
		this.panelState = pNewState;
	}

	public void TriggerBoostStartCallback()
	{
		this.m_BoostsStartUsedThisRun++;
		this.SetState(BoostStartUIController.PanelState.Panel);
		SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_boostStart, 1);
		this.UpdateBoostStartPanelGauge();
	}

	public void TriggerBoostScoreCallback()
	{
		this.m_SelectabilityCountdown = this.m_PowerupTime;
		this.m_BoostsScoreUsedThisRun++;
		this.SetState(BoostStartUIController.PanelState.Panel);
		this.UpdateBoostScorePanelGauge();
		SingletonMonoBehaviour<global::UI>.Instance.GetHUDEndlessPage.ActivateScoreBoost();
	}

	/// <summary>
	/// Slots are 1-based against the used count. The slot equal to the count is shown with its
	/// scale tween restarted, but only if it was hidden. Slots above the count are hidden, and
	/// slots below it are left as they are. Example: count 2 leaves slot 1 alone, pops in slot 2
	/// and hides slot 3. Counts above 3 change nothing.
	/// </summary>
	private void UpdateBoostStartPanelGauge()
	{
		for (int i = 1; i <= 3; i++)
		{
			if (i == this.m_BoostsStartUsedThisRun && !this.m_BoostStartGuages[i - 1].activeSelf)
			{
				TweenScale component = m_BoostStartGuages[i-1].transform.GetChild(0).GetComponent<TweenScale>();
				component.ResetToBeginning();
				component.enabled = true;
				this.m_BoostStartGuages[i - 1].SetActive(i == this.m_BoostsStartUsedThisRun);
			}
			else if (i > this.m_BoostsStartUsedThisRun)
			{
				this.m_BoostStartGuages[i - 1].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Uses the same slot rules as the start gauge, applied to the score-boost count.
	/// </summary>
	private void UpdateBoostScorePanelGauge()
	{
		for (int i = 1; i <= 3; i++)
		{
			if (i == this.m_BoostsScoreUsedThisRun && !this.m_BoostScoreGuages[i - 1].activeSelf)
			{
				TweenScale component = m_BoostScoreGuages[i-1].transform.GetChild(0).GetComponent<TweenScale>();
				component.ResetToBeginning();
				component.enabled = true;
				this.m_BoostScoreGuages[i - 1].SetActive(i == this.m_BoostsScoreUsedThisRun);
			}
			else if (i > this.m_BoostsScoreUsedThisRun)
			{
				this.m_BoostScoreGuages[i - 1].SetActive(false);
			}
		}
	}

	/// <summary>
	/// The counters reset only when the Intro state begins, so the gauges carry over through any
	/// other state change.
	/// </summary>
	private void OnGameStateChanged(GameController.State pPrev, GameController.State pNewState)
	{
		GameController.State state = pNewState;
		if (state != GameController.State.Intro)
		{
			return;
		}
		this.m_BoostsStartUsedThisRun = 0;
		this.m_BoostsScoreUsedThisRun = 0;
	}
}
