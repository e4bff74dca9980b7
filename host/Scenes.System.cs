// The race scene's system parts: stats, toasts, cloud save, notifications, social, settings and language.
using UnityEngine;
using CloudSyncScreens;

public static partial class Scenes
{
    static void BuildSystem(GameController pGame, UI pUI)
    {
        Transform lUI = pUI.transform;
        Root<ToastManager>();
        BuildToaster(Child<UIPanel>(lUI, true, "ToastMessage").transform);
        Root<StatsController>();
        Load(Root<MiderelNotificationMgr>(), "Scene/MiderelNotificationMgr");
        Root<MiderelFacebookMgr>();
        Root<FFAchievementManager>();
        Root<MiderelAdverts>();
        Root<UIConnectivityBridge>();

        // The app store page.
        Child<RateMeScreen>(lUI);

        BuildCloudScreens(lUI);
        BuildSettings(lUI);
        BuildLanguagePopup(lUI);
        Child<DisclaimerPopup>(lUI);
        BuildFade(pUI);
        BuildSocialPage(lUI.GetComponentInChildren<MainMenuScreen>(true).transform);
    }

    /// <summary>
    /// The toast prefab: its first child slides in and out and holds the three layouts.
    /// </summary>
    static void BuildToaster(Transform pPanel)
    {
        Toaster lToaster = Child<Toaster>(pPanel, true);
        TweenPosition lSlide = Part<TweenPosition>(lToaster.transform, "Slide");
        lSlide.transform.SetAsFirstSibling();
        lSlide.from = new Vector3(0f, 200f, 0f);
        lSlide.to = Vector3.zero;
        lSlide.duration = 0.3f;
        lSlide.enabled = false;
        lSlide.onFinished.Add(new EventDelegate(lToaster, "ToastAnimComplete"));
        Attach(lSlide.transform, lToaster.p_messageObject, lToaster.p_messageMessage, lToaster.p_messageCenter, lToaster.p_messageIcon, lToaster.p_messageTexture);
        Attach(lSlide.transform, lToaster.p_progressObject, lToaster.p_progressMessage, lToaster.p_progressIcon, lToaster.p_progressTexture, lToaster.p_progressText);
        Attach(lSlide.transform, lToaster.p_dailyObject, lToaster.p_dailyFore, lToaster.p_dailyBack);

        // Sparkles that twinkle over the toast while it shows.
        RazzleDazzle lSparkles = Part<RazzleDazzle>(lSlide.transform, "Sparkles");
        for (int i = 0; i < 2; i++)
        {
            UISprite lSparkle = Part<UISprite>(lSparkles.transform, "Sparkle" + i);
            TweenAlpha lFade = lSparkle.gameObject.AddComponent<TweenAlpha>();
            lFade.from = 0f;
            lFade.to = 1f;
            lFade.duration = 0.5f;
            lSparkle.gameObject.AddComponent<TweenRotation>().duration = 1.5f;
            lSparkle.gameObject.AddComponent<TweenScale>().duration = 1.5f;
            lSparkles.m_sparkles.Add(lSparkle);
        }
    }

    /// <summary>
    /// Puts a layout's object under pParent and its widgets under it.
    /// </summary>
    static void Attach(Transform pParent, GameObject pLayout, params Component[] pParts)
    {
        pLayout.transform.SetParent(pParent, false);
        foreach (Component lPart in pParts)
        {
            lPart.transform.SetParent(pLayout.transform, false);
        }
    }

    /// <summary>
    /// The cloud screens. The conflict screen shows each document in its own panel: a date or
    /// time label and a grid of rows made from the data panel prefab.
    /// </summary>
    static void BuildCloudScreens(Transform pUI)
    {
        CloudConflictScreen lConflict = Child<CloudConflictScreen>(pUI);
        Object.Destroy(lConflict.m_DataPanel);
        GameObject lRow = Resources.Load<GameObject>("Scene/CloudDataPanel");
        Part<UISprite>(lRow.transform, "Sprite");
        Part<UILabel>(lRow.transform, "Amount");
        lConflict.m_DataPanel = lRow;
        foreach (UIGrid lGrid in new UIGrid[] { lConflict.m_LocalGrid, lConflict.m_CloundGrid })
        {
            Transform lPanel = Part<Transform>(lConflict.transform, lGrid == lConflict.m_LocalGrid ? "Local" : "Cloud");
            lGrid.transform.SetParent(lPanel, false);
            Part<UILabel>(lPanel, "LocalDateTimePanel/Time Label");
        }
        Child<CloudSyncRequiredScreen>(pUI);
        Child<CloudSynchronisingScreen>(pUI);
        Child<CloudClientUpdateRequiredScreen>(pUI);
    }

    /// <summary>
    /// The settings screen: a window that springs open when shown, with the notifications toggle.
    /// </summary>
    static void BuildSettings(Transform pUI)
    {
        SettingsScreen lScreen = Child<SettingsScreen>(pUI);
        Transform lWindow = Part<ResetPanel>(lScreen.transform, "Window").transform;
        TweenScale lOpen = lWindow.gameObject.AddComponent<TweenScale>();
        lOpen.from = new Vector3(0.8f, 0.8f, 1f);
        lOpen.to = Vector3.one;
        lOpen.duration = 0.2f;
        SettingsPanel lPanel = Load(Child<SettingsPanel>(lWindow, true, "Notifications"), "Scene/SettingsPanel");
        lPanel.name.text = "Notifications";
        lPanel.toggle.onClick.Add(new EventDelegate(lScreen, "NotificationsToggle_Callback"));
        Set(lScreen, "m_NotificationsPanel", lPanel);
    }

    /// <summary>
    /// The language popup: a table (with its FFGrid) that gets one row a language, each row made
    /// from a prefab holding a label and a button.
    /// </summary>
    static void BuildLanguagePopup(Transform pUI)
    {
        LanguagePopup lPopup = Child<LanguagePopup>(pUI);
        lPopup.m_table.gameObject.AddComponent<FFGrid>();
        Object.Destroy(lPopup.m_languageRowPrefab);
        GameObject lRow = Resources.Load<GameObject>("Scene/LanguageRow");
        Part<UILabel>(lRow.transform, "Label");
        Part<UIButton>(lRow.transform, "Button");
        lPopup.m_languageRowPrefab = lRow;
    }

    /// <summary>
    /// The fade sprite sits in the fade panel; its tween runs from opaque to clear and calls the
    /// fade back when it ends.
    /// </summary>
    static void BuildFade(UI pUI)
    {
        Transform lSprite = pUI.transform.Find("ManagedSprite Fade");
        lSprite.SetParent(pUI.transform.Find("Fade"), false);
        TweenAlpha lTween = lSprite.GetComponent<TweenAlpha>();
        lTween.from = 1f;
        lTween.to = 0f;
        lTween.enabled = false;
        lTween.onFinished.Add(new EventDelegate(pUI.m_MainFade, "FadeCallback"));
    }

    /// <summary>
    /// The main menu's social page, with its connected and not-connected views, and the
    /// leaderboard and achievement buttons.
    /// </summary>
    static void BuildSocialPage(Transform pMainMenu)
    {
        SocialPageBase lPage = Child<SocialPageBase>(pMainMenu, true, "SocialPage");
        Part<UILabel>(((GameObject)Get(lPage, "m_NotConnected")).transform, "Label").text = "Log in to challenge your friends!";
        Transform lButtons = Child<SocialAPITest>(pMainMenu, true, "SocialButtons").transform;
        foreach (string lSprite in new string[] { "GPGLeaderobard", "DefaultLeaderboard", "GPGAchievement", "DefaultAchievement" })
        {
            Child<UISprite>(lButtons, true, "ManagedSprite " + lSprite);
        }
    }
}
