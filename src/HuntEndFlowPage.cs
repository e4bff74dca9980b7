/*
 * Page in the end flow that shows the active weekly hunt's tiles while a finished week's reward is
 * still unclaimed; ShowMenu caches the hunt that Update then polls.
 */
using UnityEngine;
using WeeklyHunt;

public class HuntEndFlowPage : EndFlowPage<HuntEndFlowPage> {
  [Header("Hunt Layout")]
  [SerializeField]
  UITable m_Table = null;
  [SerializeField]
  HuntWeekTile m_HuntTilePrefab = null;
  [SerializeField]
  GameObject m_ContinueButtonRoot = null;

  Hunt m_ActiveHunt;

  protected override string m_ScreenName { get { return name; } }

  /// <summary>
  /// Any missing hunt or active week yields false, so the page is skipped.
  /// </summary>
  public override bool NeedToShow() {
    if (SingletonMonoBehaviour<WeeklyHuntMgr>.Instance.ActiveHunt != null) {
      HuntWeek lLastWeek = SingletonMonoBehaviour<WeeklyHuntMgr>.Instance.ActiveHunt.GetActiveWeek();
      if (lLastWeek != null) {
        return lLastWeek.IsComplete && !lLastWeek.RewardCollected;
      }
    }
    return false;
  }

  public override void ShowMenu() {
    base.ShowMenu();
    m_ActiveHunt = SingletonMonoBehaviour<WeeklyHuntMgr>.Instance.ActiveHunt;
    HuntWeekTile.SetupHuntTable(m_HuntTilePrefab, m_ActiveHunt, m_Table);
  }

  void Update() {
    if (IsScreenActive) {
      // Continue stays hidden until every completed week's reward is collected; this relies on
      // ShowMenu having set m_ActiveHunt first.
      m_ContinueButtonRoot.SetActive(m_ActiveHunt.CollectedAllCompletedWeeks());
    }
  }
}
