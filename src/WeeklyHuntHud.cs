/*
 * HUD counter for the tokens of the active hunt week. The root is shown on enable only when an
 * active week exists. Each token pickup event then plays the pickup tweens and particles and
 * refreshes the "progress/target" label, and all of this is skipped while the root is hidden.
 */
using UnityEngine;

public class WeeklyHuntHud : MonoBehaviour 
{
    [SerializeField]
    private GameObject m_Root;

    [SerializeField]
    private UILabel m_CounterLabel;


    [SerializeField, Header("Pickup Animation")]
    private UITweener[] m_PickupTweens;

    [SerializeField]
    private ParticleSystem[] m_PickupParticles;


	// Use this for initialization
	public void Start () 
    {
        // Subscribed once in Start and removed in OnDestroy.
        WeeklyHunt.WeeklyHuntMgr.Instance.OnTokenPickup += OnPickup;
	}

    public void OnDestroy()
    {
        WeeklyHunt.WeeklyHuntMgr.Instance.OnTokenPickup -= OnPickup;
    }

    public void OnEnable()
    {
        m_Root.SetActive(WeeklyHunt.WeeklyHuntMgr.Instance.FindActiveHuntWeek() != null);
        UpdateLabel();
    }

    void OnPickup()
    {
        if (m_Root.activeSelf)
        {
            for (int i = 0; i < m_PickupTweens.Length; i++)
            {
                // Calling PlayForward, then ResetToBeginning, then enabling the tween restarts
                // each one from its start, even if it was mid-play.
                m_PickupTweens[i].PlayForward();
                m_PickupTweens[i].ResetToBeginning();
                m_PickupTweens[i].enabled = true;
            }

            for (int i = 0; i < m_PickupParticles.Length; i++)
            {
                m_PickupParticles[i].Play();
            }

            UpdateLabel();
        }
    }

    void UpdateLabel()
    {
        if (m_Root.activeSelf)
        {
            WeeklyHunt.HuntWeek lHuntWeek = WeeklyHunt.WeeklyHuntMgr.Instance.FindActiveHuntWeek();
            if (lHuntWeek != null)
                m_CounterLabel.text = string.Format("{0}/{1}", lHuntWeek.Progress, lHuntWeek.Reward.TargetTokens);
        }
    }
}
