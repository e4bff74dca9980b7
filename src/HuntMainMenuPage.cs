/*
 * Menu screen for the weekly hunt. ShowMenu puts up a simple message with the hunt title and a
 * localised notice, without calling the base ShowMenu. ShowMenu_InvokeNextFrame chooses between
 * the no-hunt, active-hunt and finished layouts and fills the week table. HideMenu destroys the
 * table's tiles before the base hide runs.
 */
using UnityEngine;

public class HuntMainMenuPage : UIScreen
{
    [SerializeField, Header("General Layout")]
    private GameObject m_ActiveHuntRoot;

    [SerializeField]
    private GameObject m_NoHuntRoot;

    [SerializeField, Header("Active Hunt Layout")]
    private UITable m_Table;

    [SerializeField]
    private WeeklyHunt.HuntWeekTile m_HuntTilePrefab;


    [SerializeField]
    private GameObject m_FinishedHuntRoot;

    protected override string m_ScreenName { get { return name; } }

    public override void ShowMenu()
    {
        UISingletonScreen<Message>.Instance.DisplaySimpleMessage(
            SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Hunt_Title), 
            SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.WeeklyHunt_XmasComingSoon),
            null,
            "Icon_ScavengerHunt"
            );
    }

    public override void ShowMenu_InvokeNextFrame()
    {
        WeeklyHunt.Hunt lHunt = SingletonMonoBehaviour<WeeklyHunt.WeeklyHuntMgr>.Instance.ActiveHunt;

        // Exactly one of the no-hunt and active-hunt roots is shown; the finished root overlays
        // the active layout when the hunt has no active week.
        m_NoHuntRoot.gameObject.SetActive(lHunt == null);
        m_ActiveHuntRoot.gameObject.SetActive(lHunt != null);
        m_FinishedHuntRoot.gameObject.SetActive(lHunt != null && lHunt.GetActiveWeek() == null);

        if (m_ActiveHuntRoot.gameObject.activeSelf)
        {
            WeeklyHunt.HuntWeekTile.SetupHuntTable(m_HuntTilePrefab, lHunt, m_Table);
        }
    }

    public override void HideMenu()
    {
        Generic.DestroyChildren(m_Table.gameObject);
        base.HideMenu();
    }

   
}
