/*
 * Shows the mission manager's current speed level as a localised name, a dial rotation and an
 * icon, refreshed on each enable; any unassigned element is skipped.
 */
using UnityEngine;

public class QuestSpeedLevel : MonoBehaviour 
{
    public UILabel m_LevelName;
    public UISprite m_LevelIcon;
    public Transform m_Speedomiter;
    public float m_StartRotation = 180.0f;
    public float m_SegmentRotation = 10.0f;


    void OnEnable()
    {
        ResetUI();
    }

    public void ResetUI()
    {
        if (m_LevelName != null)
        {
            m_LevelName.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(SingletonMonoBehaviour<MissionManager>.Instance.SpeedLevelName);
        }
        
        if (m_Speedomiter != null)
        {
            // The dial turns one segment per level: with the defaults and level index 3, the Z
            // rotation is 180 + 10 × 3 = 210 degrees, and the icon is "speedLevel3".
            m_Speedomiter.localRotation = Quaternion.Euler(0, 0, m_StartRotation + (m_SegmentRotation * (float)SingletonMonoBehaviour<MissionManager>.Instance.SpeedLevelIndex));
        }

        if (m_LevelIcon != null)
        {
            SingletonMonoBehaviour<UI>.Instance.SetSprite(m_LevelIcon, string.Format("speedLevel{0}",SingletonMonoBehaviour<MissionManager>.Instance.SpeedLevelIndex));
        }


    }
}
