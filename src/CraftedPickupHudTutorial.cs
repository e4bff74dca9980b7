/*
 * When ShowTutorialNextRun is set, waits for the crafted pickup HUD to finish sliding in. It then
 * freezes time and shows a copy of one tile above a fade panel until that pickup becomes enabled
 * in PickupManager.
 */
using UnityEngine;
using System.Collections;

public class CraftedPickupHudTutorial : SingletonMonoBehaviour<CraftedPickupHudTutorial>
{
    [SerializeField]
    private MiderelCraftablePickup m_TutorialPickup;
    [SerializeField]
    private CraftedPickupHud m_Hud;
    [SerializeField]
    private UIPanel m_TutorialFadeOut;
    [SerializeField, Header("Debug")]
    private bool m_ShowTutorialNextRun;

    public bool ShowTutorialNextRun
    {
        get
        {
            return m_ShowTutorialNextRun;
        }
        set
        {
            m_ShowTutorialNextRun = value;
        }
    }

    private void Start()
    {
        m_Hud.OnHudDidTransitionIn += OnHudTransitionedIn;
    }

    private void OnHudTransitionedIn()
    {
        if (ShowTutorialNextRun)
        {
            StartCoroutine(Tutorial(m_TutorialPickup));
        }
    }

    private IEnumerator Tutorial(MiderelCraftablePickup lPickup)
    {
        // Time scale 0 stops scaled time. The tile copy is moved to the fade panel's layer and
        // placed at the source tile's position, so it appears over the fade.
        Time.timeScale = 0.0f;
        m_TutorialFadeOut.gameObject.SetActive(true);

        ePickups lTargetPickup = SingletonMonoBehaviour<PickupManager>.Instance.GetPickupFromTag(lPickup.PickupManagerName).m_Type;
        CraftedPickupHudTile lSourceTile = m_Hud.GetPickupTile(m_TutorialPickup);
        CraftedPickupHudTile lTile = Instantiate(lSourceTile);
        Generic.ForceLayer(lTile.gameObject, m_TutorialFadeOut.gameObject.layer);
        Generic.ObjectAttach(lTile.transform, m_TutorialFadeOut.transform);
        lTile.transform.position = lSourceTile.transform.position;

        while (!SingletonMonoBehaviour<PickupManager>.Instance.IsPickupEnabled(lTargetPickup))
        {
            yield return null;
        }

        Destroy(lTile.gameObject);
        m_TutorialFadeOut.gameObject.SetActive(false);
        Time.timeScale = 1.0f;
        // Sets time scale back to 1 and clears the flag, so the tutorial does not run again until
        // the flag is set.
        ShowTutorialNextRun = false;
    }
}
