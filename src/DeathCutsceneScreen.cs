/*
 * Screen for the death sequence. Showing it fills in a hint, stops any running cutscene and starts
 * the character's death cutscene. Update hides the screen once no cutscene is playing, and hiding
 * moves the character back to the origin.
 */
using UnityEngine;

public class DeathCutsceneScreen : UISingletonScreen<DeathCutsceneScreen>
{
    [SerializeField]
    private UILabel m_HintLabel;

    protected override string m_ScreenName
    {
        get { return "DeathCutscene"; }
    }

    public override void ShowMenu()
    {
        base.ShowMenu();
        if (m_HintLabel != null)
        {
            m_HintLabel.text = HintManager.Instance.GetHint();
        }
        CutsceneManager.Instance.StopCutscene();
        MiderelController.Instance.DeathCutscene();
    }

    public override void HideMenu()
    {
        CutsceneManager.Instance.StopCutscene();
        MiderelController.Instance.SetInitialPositionAndRotation(Vector3.zero, Quaternion.identity);
        base.HideMenu();
    }

    private void Update()
    {
        if (IsScreenActive)
        {
            if (!CutsceneManager.Instance.IsPlaying)
            {
                HideMenu();
            }
        }
    }
}
