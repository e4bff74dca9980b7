/*
 * Shows a boss-unlock page in the end flow and records the unlock as soon as it qualifies.
 * ShowMenu stops any running cutscene. The next-frame step then sets up the cutscene camera, poses
 * Scylla, plays its unlock animation and reveals its sub object. It also shows the current pickup
 * word. HideMenu puts Scylla back at the origin and stops the cutscene again.
 */
using UnityEngine;

public class BossUnlockEndScreen : EndFlowPage<BossUnlockEndScreen>
{
    [SerializeField]
    private DailyWordDisplay m_WordDisplay;
    [SerializeField]
    private Vector3 m_ScyllaPosition;
    [SerializeField]
    private Vector3 m_ScyllaRotation;

    protected override string m_ScreenName
    {
        get { return "BossUnlockEndFlowInner"; }
    }

    public override void ShowMenu()
    {
        CutsceneManager.Instance.StopCutscene();
        base.ShowMenu();
    }

    public override void ShowMenu_InvokeNextFrame()
    {
        base.ShowMenu_InvokeNextFrame();
        CutsceneManager.Instance.CutsceneCamera.depth = 15f;
        CutsceneManager.Instance.CutsceneCamera.fieldOfView = 35f;
        CutsceneManager.Instance.CutsceneCameraGameObject = true;
        // Scylla is placed using the serialized position and Euler angles; HideMenu resets these
        // to Vector3.zero and Quaternion.identity.
        Scylla.Instance.m_Scylla.position = m_ScyllaPosition;
        Scylla.Instance.m_Scylla.rotation = Quaternion.Euler(m_ScyllaRotation);
        Scylla.Instance.m_ScyllaAnimationManager.PlayAnimation("Cutscene_Boss_Unlocked", false);
        Scylla.Instance.m_ScyllaSub.gameObject.SetActive(true);
        if (m_WordDisplay != null)
        {
            m_WordDisplay.SetWord(LetterPickupManager.Instance.CurrentWord, LetterPickupManager.Instance.CurrentWord.Length, 0.5f, null);
        }
    }

    public override void HideMenu()
    {
        Scylla.Instance.m_Scylla.position = Vector3.zero;
        Scylla.Instance.m_Scylla.rotation = Quaternion.identity;
        CutsceneManager.Instance.StopCutscene();
        base.HideMenu();
    }

    public override bool NeedToShow()
    {
        bool alreadyUnlocked = false;
        User.Instance.GetSetting("BossUnlocked", out alreadyUnlocked);

        if (LetterPickupManager.Instance.TodayComplete && !alreadyUnlocked)
        {
            // The flag is saved here, inside the check, so the page qualifies only once: any later
            // call reads BossUnlocked as true and returns false.
            User.Instance.SetSettingCloud("BossUnlocked", true);
            return true;
        }
        return false;
    }

    public override void Next()
    {
        base.Next();
    }
}
