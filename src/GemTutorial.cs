/*
 * Gem tutorial popup that freezes game time while it is open. It should show when no Currency_Gems
 * setting can be read. Closing it grants 5 gems, restores normal time and resumes the save-me
 * timer.
 */
using UnityEngine;

public class GemTutorial : UISingletonScreen<GemTutorial>
{
    protected override string m_ScreenName
    {
        get { return "GetmTutorialPopup"; }
    }

    public bool ShouldShowGemTutorial()
    {
        int numGems = 0;
        bool success = User.Instance.GetSetting("Currency_Gems", out numGems);
        return !success;
    }

    public override void ShowMenu()
    {
        Time.timeScale = 0f;
        base.ShowMenu();
    }

    public override void HideMenu()
    {
        base.HideMenu();
        User.Instance.IncrementSettingCloud("Currency_Gems", 5);
        Time.timeScale = 1f;
        SaveMeScreen.Instance.ResumeTimer();
    }
}
