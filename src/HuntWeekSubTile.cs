using UnityEngine;

/// <summary>
/// Holds the widget references for one state of a week tile; fields a state does not use may be
/// left unset.
/// </summary>
public class HuntWeekSubTile : MonoBehaviour 
{
    [Header("Common")]
    public UILabel m_Title;


     /// <summary>
     /// Previous & Active Weeks
     /// </summary>
    [Header("Previous & Active Weeks")]
    public UILabel m_RewardName;

    public UISprite m_RewardSprite;

    public ClippedProgressBar m_ProgressBar;

    public UILabel[] m_ProgressLabels;

    public UIButton m_CollectButton;

    public UISprite m_CompleteSprite;



    /// <summary>
    /// Previous only
    /// </summary>
    [Header("Previous Week")]
    public UISprite m_IncompleteSprite;    



    /// <summary>
    /// Active Week
    /// </summary>
    [Header("Active Week")]
    public TimeLeftFixedWidthUI m_TimeLeft;



    /// <summary>
    /// Pending only
    /// </summary>
    [Header("Pending Week")]
    public UILabel m_PendingTarget;
}
