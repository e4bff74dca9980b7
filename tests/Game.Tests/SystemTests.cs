/*
 * Integration tests that boot the game through the StartTest helpers and check its systems end to
 * end. They cover settings and purchases surviving a restart, the toast queue, the cloud-save
 * conflict and sync screens, reminder notifications, a cancelled Facebook login, language
 * switching, the screen fade and the cached static configuration. Most tests drive the game with
 * string commands such as "press", "wait", "pause" and "resume", then assert on the rendered
 * screen text, the captured log or game state. The cloud tests share one stored document keyed by
 * the device identifier, written by StoreCloudDocument and picked up by Synchronise.
 */
using System.Collections.Generic;
using System.Linq;
using BrivaRo;
using CloudSyncScreens;
using EvneDor.CloudDocument.CloudDocumentManager;
using EvneDor.CloudDocument.Core;
using SoldaTo;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's profile, toasts, cloud save, notifications, Facebook, settings,
/// language and static data, driven from the start.
/// </summary>
public class SystemTests : StartTest
{
    static User Player { get { return SingletonMonoBehaviour<User>.Instance; } }

    /// <summary>
    /// Reads the coin balance from the user's settings; the cloud tests compare it with the amount
    /// in the stored or chosen document.
    /// </summary>
    static int Coins()
    {
        int lCoins;
        Player.GetSetting("Currency_Coins", out lCoins);
        return lCoins;
    }

    /// <summary>
    /// Resuming makes the user synchronise with the stored cloud document on the next frame.
    /// </summary>
    void Synchronise()
    {
        // The half-second wait gives the next-frame synchronisation time to run and its screen
        // time to appear before the caller reads Screen().
        Run("pause", "resume", "wait 0.5");
    }

    /// <summary>
    /// Uploads a document with the tutorial complete and the given coins, as another device's save
    /// would appear. Its last argument is 1, and the test that uploads 2 instead gets the
    /// client-update screen, so that value is compared with what this client accepts.
    /// </summary>
    static void StoreCloudDocument(int pCoins)
    {
        // The key is the same device identifier that ChoosingTheLocalDataKeepsItAndUploadsIt
        // downloads with, so every cloud test reads and writes one document.
        new CloudDocumentManager(SystemInfo.deviceUniqueIdentifier).Upload(new CloudDocument(
            new Dictionary<string, object> { { "TutorialComplete", true }, { "Currency_Coins", pCoins } }, 0, 1));
    }

    [Fact]
    public void SettingsCurrenciesItemsAndStatsAreReadBackAfterARestart()
    {
        Boot();
        // A single press of the notifications toggle after boot turns them off, which the
        // assertions after the restart expect to persist.
        Run("press SettingsScreen.ShowMenu", "press SettingsScreen.NotificationsToggle_Callback");
        Player.IncrementSettingCloud("Currency_Coins", 250);
        Player.Purchase(7);
        Game.tutorialComplete = true;
        Game.stats.distanceInTheme = 123f;
        // The pause and resume before Restart are where these changes must reach storage, because
        // every assertion below reads only what was reloaded.
        Run("pause", "resume");

        Restart();
        Assert.False(Game.UserNotificationsEnabled);
        Assert.Equal(250, Coins());
        Assert.True(Player.CheckPurchase(7));
        Assert.True(Game.tutorialComplete);
        Assert.Equal(123f, Game.stats.distanceInTheme);
        Assert.Contains("Loaded Tutorial Complete state: true", m_Out.ToString());
    }

    [Fact]
    public void QueuedToastsShowOneAtATime()
    {
        Boot();
        // Two letters are collected, so two toasts queue. The first shows one letter before the
        // markup tag, for example "M[ffffff01]AGIC" for MAGIC. The second must not appear until
        // the first has gone.
        Run("press LetterPickupManager.RefreshDailyWordData", "press LetterPickupManager.LetterCollected", "press LetterPickupManager.LetterCollected", "wait 1");
        string lWord = SingletonMonoBehaviour<LetterPickupManager>.Instance.CurrentWord;
        Assert.Contains("p_dailyFore: " + lWord.Substring(0, 1) + "[ffffff01]" + lWord.Substring(1), Screen());
        Assert.DoesNotContain("p_dailyFore: " + lWord.Substring(0, 2) + "[", Screen());
        // At 3.5 seconds the second toast has replaced the first, with two letters before the tag;
        // after 3 more seconds both are gone.
        Run("wait 2.5");
        Assert.Contains("p_dailyFore: " + lWord.Substring(0, 2) + "[ffffff01]" + lWord.Substring(2), Screen());
        Run("wait 3");
        Assert.DoesNotContain("p_dailyFore", Screen());
    }

    [Fact]
    public void ToastsWaitForAnAllowedStateAndASecondInIt()
    {
        Boot();
        Game.StartCloudSync(new SyncApplyDownloadedDataState());
        m_Commands.Step(1);
        // The toast is queued while the game is still in the cloud-syncing state, so it has to
        // wait.
        SingletonMonoBehaviour<ToastManager>.Instance.QueueToast(ToastMessageData.CreateMessage("Hello"));
        Run("wait 0.5");
        Assert.Equal(GameController.State.CloudSyncing, Game.state);
        Assert.DoesNotContain("Hello", Screen());
        // At 1.3 seconds the game has reached the main menu, but it has been there for less than a
        // second, so the toast is still held back; by 2.3 seconds it shows.
        Run("wait 0.8");
        Assert.Equal(GameController.State.MainMenu, Game.state);
        Assert.DoesNotContain("Hello", Screen());
        Run("wait 1");
        Assert.Contains("p_messageCenter: Hello", Screen());
    }

    [Fact]
    public void CloudConflictShowsBothAndTheCloudChoiceIsAppliedThroughTheSyncScreens()
    {
        Boot();
        Game.tutorialComplete = true;
        // The first sync records 100 coins as the shared baseline. The stored 900 then stands for
        // another device's save, and the local increment to 101 makes both sides differ.
        Player.IncrementSettingCloud("Currency_Coins", 100);
        Synchronise();
        StoreCloudDocument(900);
        Player.IncrementSettingCloud("Currency_Coins", 1);
        Synchronise();

        string lScreen = Screen();
        Assert.Contains("MainMenuScreen > CloudConflict", lScreen);
        Assert.Contains("Amount: 101", lScreen);
        Assert.Contains("Amount: 900", lScreen);
        // Choosing the cloud copy does not apply it at once. The sync-required screen comes first,
        // and only its dismissal starts the synchronising state that loads the 900 coins.
        Run("press CloudConflictScreen.UseCloud_Callback", "wait 0.2");
        Assert.Contains("MainMenuScreen > CloudSyncRequired", Screen());
        Run("press CloudSyncRequiredScreen.DismissedCallback");
        Assert.Equal(GameController.State.CloudSyncing, Game.state);
        Assert.Contains("screens: CloudSynchronising", Screen());
        Run("wait 1.5");
        Assert.Equal(GameController.State.MainMenu, Game.state);
        Assert.Same(UISingletonScreen<MainMenuScreen>.Instance, UIScreen.TopScreen);
        Assert.Equal(900, Coins());
    }

    [Fact]
    public void ChoosingTheLocalDataKeepsItAndUploadsIt()
    {
        Boot();
        Game.tutorialComplete = true;
        Synchronise();
        StoreCloudDocument(900);
        // Coins start at zero here, so the local side holds 5 against the cloud's 900.
        Player.IncrementSettingCloud("Currency_Coins", 5);
        Synchronise();
        Run("press CloudConflictScreen.UseLocal_Callback", "wait 0.5");

        Assert.Same(UISingletonScreen<MainMenuScreen>.Instance, UIScreen.TopScreen);
        Assert.Equal(5, Coins());
        CloudDocument lStored = new CloudDocumentManager(SystemInfo.deviceUniqueIdentifier).Download();
        // The value is compared as a 64-bit integer so the test does not depend on which integer
        // type the downloaded content holds.
        Assert.Equal(5L, System.Convert.ToInt64(lStored.Content["Currency_Coins"]));
    }

    [Fact]
    public void ANewDeviceAcceptsTheStoredDocumentThroughTheSynchronisingScreen()
    {
        Boot();
        StoreCloudDocument(42);
        // No sync ran before the document was stored, so there is no local history to conflict
        // with and the cloud data is accepted automatically. The sync-required screen is still
        // shown and must be dismissed before the 42 coins apply.
        Synchronise();

        Assert.Contains("Automatically accepting cloud data", m_Out.ToString());
        Assert.Contains("MainMenuScreen > CloudSyncRequired", Screen());
        Run("press CloudSyncRequiredScreen.DismissedCallback", "wait 1.5");
        Assert.Equal(GameController.State.MainMenu, Game.state);
        Assert.Equal(42, Coins());
        Assert.True(Game.tutorialComplete);
    }

    [Fact]
    public void ANewerCloudDocumentAsksForAClientUpdateUntilDismissed()
    {
        Boot();
        new CloudDocumentManager(SystemInfo.deviceUniqueIdentifier).Upload(new CloudDocument(new Dictionary<string, object> { { "Currency_Coins", 5 } }, 0, 2));
        Synchronise();
        Assert.Contains("MainMenuScreen > CloudClientUpdateRequired", Screen());
        Run("press CloudClientUpdateRequiredScreen.Update_Callback", "wait 0.5");
        // Line endings are normalised and a newline follows the name, so the check passes only
        // when the main menu is the whole screen stack with nothing above it.
        Assert.Contains("screens: MainMenuScreen\n", Screen().Replace("\r", ""));
        Assert.Equal(FFCloudUser.eCloudActionRequired.NoneRequired, Player.CloudActionRequired);
        // Coins stay at 0: dismissing the update request clears the required action without
        // applying the newer document's 5 coins.
        Assert.Equal(0, Coins());
    }

    [Fact]
    public void DecrementSettingCloudNeverGoesBelowZero()
    {
        Boot();
        Player.IncrementSettingCloud("Currency_Coins", 100);
        // A decrement that would go below zero returns the would-be result, 100 - 150 = -50, and
        // leaves the balance unchanged; one that stays non-negative returns and stores it, 100 -
        // 30 = 70.
        Assert.Equal(-50, Player.DecrementSettingCloud("Currency_Coins", 150));
        Assert.Equal(100, Coins());
        Assert.Equal(70, Player.DecrementSettingCloud("Currency_Coins", 30));
        Assert.Equal(70, Coins());
    }

    [Fact]
    public void RemindersAreScheduledOnPauseClearedOnResumeAndTheToggleTurnsThemOff()
    {
        // The scheduled list is static and outlives a single test, so it is emptied before the
        // boot.
        NotificationsGoogle.ScheduledNotifications.Clear();
        Boot();
        Run("pause");
        string[] lMessages = NotificationsGoogle.ScheduledNotifications.Select(n => n.message).ToArray();
        Assert.Contains("Today's daily word is waiting. Collect its letters!", lMessages);
        Assert.Contains("Miderel misses you! Come back for a run.", lMessages);
        Assert.Contains("A new week of the hunt has started!", lMessages);
        Assert.Contains("The sale is half way through. Don't miss out!", lMessages);
        Run("resume");
        Assert.Empty(NotificationsGoogle.ScheduledNotifications);

        Run("press SettingsScreen.ShowMenu", "press SettingsScreen.NotificationsToggle_Callback");
        UISlider lSlider = UISingletonScreen<SettingsScreen>.Instance.m_NotificationsPanel.toggleSlider;
        // Right after the press the slider is mid-animation; by the time of the pause it has
        // reached 0, and with notifications off the pause schedules nothing.
        Assert.InRange(lSlider.value, 0.01f, 0.99f);
        Run("wait 0.5", "pause");
        Assert.Equal(0f, lSlider.value);
        Assert.Empty(NotificationsGoogle.ScheduledNotifications);
        Run("resume");
    }

    [Fact]
    public void NotificationSlotKeepsTheHigherPriorityInTimeOrder()
    {
        MiderelNotificationCollection lCollection = new MiderelNotificationCollection();
        Assert.True(lCollection.TryAdd(new MiderelNotificationData { dayOffset = 1, localHour = 8, priority = -1, message = "idle" }));
        Assert.True(lCollection.TryAdd(new MiderelNotificationData { dayOffset = 0, localHour = 20, priority = -1, message = "challenge" }));
        // Day and hour form a slot. A second entry of equal priority for a taken slot is refused,
        // while a higher priority replaces it.
        Assert.False(lCollection.TryAdd(new MiderelNotificationData { dayOffset = 1, localHour = 8, priority = -1, message = "same" }));
        Assert.True(lCollection.TryAdd(new MiderelNotificationData { dayOffset = 1, localHour = 8, priority = 1, message = "hunt" }));
        // The array is ordered by time, so day 0 at hour 20 comes before day 1 at hour 8, whatever
        // the order they were added in.
        Assert.Equal(new[] { "challenge", "hunt" }, lCollection.GetArray().Select(n => n.message));
    }

    [Fact]
    public void CancelledFacebookLoginLeavesTheNotConnectedView()
    {
        Boot();
        SocialPageBase lPage = Object.FindObjectOfType<SocialPageBase>();
        Assert.True(Field<GameObject>(lPage, "m_NotConnected").activeSelf);
        Assert.False(Field<GameObject>(lPage, "m_Connected").activeSelf);
        // The login is cancelled: the log shows the login error, the not-connected view stays up
        // and no message popup opens.
        Run("press SocialPageBase.ConnectPressed", "wait 0.5");
        Assert.Contains("FacebookLoginError.", m_Out.ToString());
        Assert.True(Field<GameObject>(lPage, "m_NotConnected").activeSelf);
        Assert.Contains("Label: Log in to challenge your friends!", Screen());
        Assert.DoesNotContain("Message", Screen());
    }

    [Fact]
    public void LanguagePopupListsTheLanguagesAndSwitchingWritesTheChoice()
    {
        Boot();
        Run("press LanguagePopup.ShowMenu", "wait 0.2");
        string lScreen = Screen();
        Assert.Contains("MainMenuScreen > Language", lScreen);
        Assert.Contains("Label: Français", lScreen);
        Assert.Contains("Label: 简体中文", lScreen);
        Assert.Equal(18, UISingletonScreen<UIScreen>.Instance.GetComponentsInChildren<UIButton>().Length);
        // Switching writes the choice to PlayerPrefs and only asks for a restart; it does not
        // change the language while the game runs.
        Run("press LanguagePopup.SwitchLanguage fr");
        Assert.Equal("fr", PlayerPrefs.GetString("GameLanguage"));
        Assert.Contains("m_MessageLabel: Restart the game to play in the new language.", Screen());
    }

    [Fact]
    public void ScreenFadeFadesInAndCallsBack()
    {
        Boot();
        bool lCalledBack = false;
        // With 0.5 as the last argument, at 0.2 seconds the fade sprite is partway in and the
        // callback has not run. By 0.7 seconds the callback has fired and the alpha is exactly 1.
        SingletonMonoBehaviour<UI>.Instance.m_MainFade.FadeScreen(true, Color.black, () => lCalledBack = true, 0f, 0.5f);
        Run("wait 0.2");
        UISprite lSprite = SingletonMonoBehaviour<UI>.Instance.GetSprite("ManagedSprite Fade");
        Assert.InRange(lSprite.alpha, 0.02f, 0.98f);
        Assert.False(lCalledBack);
        Run("wait 0.5");
        Assert.True(lCalledBack);
        Assert.Equal(1f, lSprite.alpha);
    }

    [Fact]
    public void CachedConfigStaysInUseWhileTheServerIsUnreachable()
    {
        Boot();
        Assert.Equal(5, SingletonMonoBehaviour<HTR2GlobalConfig>.Instance.MaxFreeVideos());
        // The cached copy, at version 1 with 9 videos, differs from the bundled value of 5 seen at
        // boot. After the restart the download fails, yet 9 is in use.
        WriteCachedConfig(1);
        Restart();
        Run("wait 1");
        Assert.Contains("Failed to download data for file:GenericConfiguration", m_Out.ToString());
        Assert.Equal(9, SingletonMonoBehaviour<HTR2GlobalConfig>.Instance.MaxFreeVideos());
    }

    [Fact]
    public void CachedConfigOlderThanTheClientNeedsFallsBackToTheBundledCopy()
    {
        // A cached copy at version 0 is older than this client accepts, so LoadStaticData returns
        // the bundled 5 instead of the cached 9.
        WriteCachedConfig(0);
        Dictionary<string, object> lData;
        Assert.True(CacheManager.Instance.LoadStaticData(new ObscuredPrefsAdaptor(false), "GenericConfiguration", out lData));
        Assert.Equal(5L, lData["MaxFreeVideos"]);
    }

    /// <summary>
    /// A copy as an earlier server answer would have left it in the prefs.
    /// </summary>
    static void WriteCachedConfig(long pVersion)
    {
        ObscuredPrefsAdaptor lPrefs = new ObscuredPrefsAdaptor(false);
        // The file's _StaticDataVersion and the metadata's StaticDataVersion are set to the same
        // value, so the copy is consistent as a server answer would leave it.
        lPrefs.SetString("Cache.GenericConfiguration.file", MiniJSON.Json.Serialize(new Dictionary<string, object> { { "_StaticDataVersion", pVersion }, { "MaxFreeVideos", 9 } }));
        lPrefs.SetString("Cache.GenericConfiguration.metadata", JsonUtility.ToJson(new CacheMetaData { Timestamp = 1, VariationName = "Default", ServerType = "Default", StaticDataVersion = pVersion }));
        // Saving flushes the prefs so the cached copy is in storage before a following Restart or
        // load reads it.
        PlayerPrefs.Save();
    }
}
