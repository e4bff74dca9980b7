using UnityEngine;

/// <summary>
/// The mission level panel: the level number and how many of this level's points are earned.
/// </summary>
public class MissionsPage : MonoBehaviour
{
    [SerializeField]
    private UILabel m_LevelLabel;
    [SerializeField]
    private UILabel m_PointsLabel;
    [SerializeField]
    private UISlider m_LevelProgress;

    public void RefreshLevel(bool pAnimate)
    {
        MissionManager lMissions = SingletonMonoBehaviour<MissionManager>.Instance;
        if (m_LevelLabel != null)
        {
            m_LevelLabel.text = lMissions.CurrentLevel.ToString();
        }
        if (m_PointsLabel != null)
        {
            m_PointsLabel.text = lMissions.CurrentScore + "/" + lMissions.PointsForCurrentLevel;
        }
        if (m_LevelProgress != null)
        {
            m_LevelProgress.value = Mathf.Clamp01((float)lMissions.CurrentScore / lMissions.PointsForCurrentLevel);
        }
    }
}
