using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

using FFCloudUser;
using BrivaRo;
using EvneDor;
using EvneDor.Store.Core;
using EvneDor.CloudDocument.Core;
using EvneDor.CloudDocument.CloudDocumentManager;
using EvneDor.CloudDocument.DocumentHandler;


/// <summary>
/// Player profile persisted through UserBase; settings live locally and selected keys are pushed to
/// the cloud document on a fixed sync period.
/// </summary>
public class User : UserBase<User> {

#region members
    /// <summary>
    /// Lazily filled from the "OwnedItems" setting; null means not loaded yet and is reset to null
    /// after a cloud download so the next read reparses.
    /// </summary>
    private List<int> m_PurchaseList;

    private SwitchFacebookAccountOperation m_CurrentResetOperation = null;

    // this should be synchronised with the releveant cloud upgrade code
    // this si a list of all the key-value pairs that need to be forced up to the cloud on the client data upgrade
    private List<CloudPref> m_CloudPrefList = new List<CloudPref>
        {
new CloudPref { m_Key="A_BlindAmbition", m_DataType=typeof(int)},
new CloudPref { m_Key="A_CrocoBully", m_DataType=typeof(int)},
new CloudPref { m_Key="A_ExplorerExtraordinaire", m_DataType=typeof(int)},
new CloudPref { m_Key="A_HugolinaRun", m_DataType=typeof(int)},
new CloudPref { m_Key="A_MiderelRun", m_DataType=typeof(int)},
new CloudPref { m_Key="A_RapidAndRaging", m_DataType=typeof(int)},
new CloudPref { m_Key="A_StarSalesman", m_DataType=typeof(int)},
new CloudPref { m_Key="A_TrainChickenMaster", m_DataType=typeof(int)},
new CloudPref { m_Key="A_WitchWrangler", m_DataType=typeof(int)},
new CloudPref { m_Key="BestScore", m_DataType=typeof(int)},
new CloudPref { m_Key="Boss_Count", m_DataType=typeof(int)},
new CloudPref { m_Key="Currency_Coins", m_DataType=typeof(int)},
new CloudPref { m_Key="Currency_Gems", m_DataType=typeof(int)},
new CloudPref { m_Key="DailyReward.Day", m_DataType=typeof(int)},
new CloudPref { m_Key="DailyReward.DayOfYear", m_DataType=typeof(int)},
new CloudPref { m_Key="DailyWord.Current.DayOfYear", m_DataType=typeof(int)},
new CloudPref { m_Key="DailyWord.Current.Progress", m_DataType=typeof(int)},
new CloudPref { m_Key="DailyWord.DailyChallengeIndex", m_DataType=typeof(int)},
new CloudPref { m_Key="DailyWord.FallbackWordId", m_DataType=typeof(int)},
new CloudPref { m_Key="LastBossDay", m_DataType=typeof(int)},
new CloudPref { m_Key="MissionLevel", m_DataType=typeof(int)},
new CloudPref { m_Key="MissionManager_CurrentScore", m_DataType=typeof(int)},
new CloudPref { m_Key="MissionManager_CompleteCount", m_DataType=typeof(int)},
new CloudPref { m_Key="MissionSpeedLevel", m_DataType=typeof(int)},
new CloudPref { m_Key="Outfit_Character", m_DataType=typeof(int)},
new CloudPref { m_Key="ScoreProgress.Level", m_DataType=typeof(int)},
new CloudPref { m_Key="ScoreProgress.Score", m_DataType=typeof(int)},
new CloudPref { m_Key="LastFacebookDay", m_DataType=typeof(int)},
new CloudPref { m_Key="NumberOfRuns", m_DataType=typeof(int)},
new CloudPref { m_Key="Upgrade_DoubleJump", m_DataType=typeof(int)},
new CloudPref { m_Key="Upgrade_Invincibility", m_DataType=typeof(int)},
new CloudPref { m_Key="Upgrade_Magnet", m_DataType=typeof(int)},
new CloudPref { m_Key="Upgrade_Trollcopter", m_DataType=typeof(int)},
new CloudPref { m_Key="WeeklyHunt.WeeksCompleteEver", m_DataType=typeof(int)},
new CloudPref { m_Key="OwnedItems", m_DataType=typeof(string)},
new CloudPref { m_Key="DailyWord.Current.Word", m_DataType=typeof(string)},
new CloudPref { m_Key="Outfit_Trolley", m_DataType=typeof(string)},
new CloudPref { m_Key="Outfit_Outfit", m_DataType=typeof(string)},
new CloudPref { m_Key="MissionManager_Outstanding", m_DataType=typeof(string)},
new CloudPref { m_Key="MissionGroup_0", m_DataType=typeof(string)},
new CloudPref { m_Key="MissionGroup_1", m_DataType=typeof(string)},
new CloudPref { m_Key="MissionGroup_2", m_DataType=typeof(string)},
new CloudPref { m_Key="WeeklyHunt.ActiveHunt.v2", m_DataType=typeof(string)},
new CloudPref { m_Key="BossUnlocked", m_DataType=typeof(bool)},
new CloudPref { m_Key="DailyRewardCollected", m_DataType=typeof(bool)},
new CloudPref { m_Key="DailyWord.LastComplete", m_DataType=typeof(bool)},
new CloudPref { m_Key="FacebookLoggedIn", m_DataType=typeof(bool)},
new CloudPref { m_Key="TutorialBoss", m_DataType=typeof(bool)},
new CloudPref { m_Key="TutorialComplete", m_DataType=typeof(bool)},
new CloudPref { m_Key="TutorialToken", m_DataType=typeof(bool)},
new CloudPref { m_Key="LoggedFacebookConnect", m_DataType=typeof(bool)},
new CloudPref { m_Key="Facebook.RewardReceived", m_DataType=typeof(bool)},
new CloudPref { m_Key="DailyWord.Current.ExpiryDateUTC", m_DataType=typeof(long)},
new CloudPref { m_Key="DailyWord.LastCompleteTime", m_DataType=typeof(long)},
new CloudPref { m_Key="FirstPlayedDate", m_DataType=typeof(long)},
        };
#endregion

#region event handlers
    public event System.Action OnCloudDataDownloaded;

    public event CloudDocumentManager.SynchronisationDataRequiresUpgradeDelegate OnDataRequiresUpgrade;
#endregion

#region properties

    public List<int> PurchaseList { get { return m_PurchaseList; } }

    /// <summary>
    /// Raising this makes OnLoadedNewLocalDataStructureVersion run on the next load with the older
    /// number, which forces every key in m_CloudPrefList up to the cloud.
    /// </summary>
    protected override int LocalDataStructureVersion {
        get {
            return 5; // should be synchronised with what the current cloud data storage version is, so that it knows what conversion code to run
        }
    }

    public override int CloudDataStructureVersion {
        get {
            return 1; // should be synchronised with the LocalDataStructureVersion so that it knows what conversion code to run
        }
    }

    /// <summary>
    /// Seconds between cloud sync attempts.
    /// </summary>
    public override float CloudSyncPeriod {
        get {
            return 60f;
        }
    }

    // test value to prove cloud save is working
    public int BestScore {
        get {
            int bestScore = 0;
            SingletonMonoBehaviour<User>.Instance.GetSetting( "BestScore", out bestScore );
            return bestScore;
        }
    }
#endregion

#region init and startup

    public override void Awake()
    {
        base.Awake();

        Initialise( CreateLogHandler(), // pass in a log handler for debuging
                    new ObscuredPrefsAdaptor( Application.isEditor ), // pass in PlayerPrefs for local user data in, or our own adaptor which in the editor doesn't use PlayerPrefs
                    null
                  );
    }

    private ILogHandler CreateLogHandler() {
        return new MoonBugLogHandler(); // MoonBug will try to log messages broadcast from User.Log()
    }
#endregion

#region upgrade local data structure upon installation (which cascades to the cloud upgrade process too)
    /// <summary>
    /// Runs after an install whose stored local version differs from LocalDataStructureVersion;
    /// lPreviousVersion is the stored one.
    /// </summary>
    protected override void OnLoadedNewLocalDataStructureVersion( int lPreviousVersion ) {

        // if it's an upgrade with breaking updates then this will include updated versions of the files we're using and we need to clear the caches
        if (lPreviousVersion < LocalDataStructureVersion) {
            // force delete of cached config if this is new insallation or upgrade
            DeleteKey("CachedGenericConfiguration");
        }

        // if they had a really old version of the data, wipe it - see #25521
        // note: need to do this before the cloud device ID is generated
        if (lPreviousVersion <= 3)
        {
            // Only the return value of GetSetting is used here, so any stored FacebookLoggedIn
            // value, true or false, marks the reward as received.
            bool loggedIntoFacebook = false;
            if ( GetSetting("FacebookLoggedIn", out loggedIntoFacebook) )
            {
                SetSetting("Facebook.RewardReceived", true); // if already logged in prior to the facebook reward we should not give it to them
            }

            Debug.Log("[User] Previous account version was <=3 so forcing all settings to the cloud.");

            // Both branches force the same keys up; the <=3 branch only adds the Facebook reward
            // handling first.
            ForceSettingCloud(m_CloudPrefList);
        }
        else if( lPreviousVersion < LocalDataStructureVersion )
        {
            ForceSettingCloud(m_CloudPrefList);
        }
    }

    /// <summary>
    /// Boost defaults are written only when absent, so a restored or existing value is never
    /// overwritten with 3.
    /// </summary>
    protected override void OnLoadedFreshInstall() {
        int boostStart;
        if ( !GetSetting("Boost_BoostStart", out boostStart) )
            SetSettingCloud("Boost_BoostStart", 3);

        int boostScore;
        if ( !GetSetting("Boost_BoostScore", out boostScore) )
            SetSettingCloud("Boost_BoostScore", 3);
    }
#endregion

#region interface

	/// <summary>
	/// Loads the purchase list on demand. An id of 0 can never report as owned, because List.Find
	/// returns 0 both for a match on 0 and for no match.
	/// </summary>
	public bool CheckPurchase(int lId)
	{
		GetPurchases();

		if(m_PurchaseList.Count > 0 && m_PurchaseList.Find( item => item == lId) != 0)	{
			return true;
		}

		return false;
	}

	public bool CheckPurchase(string lName)
	{
		ClientStoreItem item = (ClientStoreItem) StoreManager.Instance.GetStoreItem(lName);

		if(item != null)
			return CheckPurchase(item.ItemId);

		return false;
	}

	/// <summary>
	/// Adds the id once and saves the whole list as {"Items":[...]} JSON through the cloud setting.
	/// The return value is always false, whether or not the item was added.
	/// </summary>
	public bool Purchase(int lId)
	{
		GetPurchases();

		if(!CheckPurchase(lId) ) {

			Dictionary<string, object> _Data = new Dictionary<string, object>();
			m_PurchaseList.Add(lId);

			_Data.Add( "Items", m_PurchaseList);

			SetSettingCloud ("OwnedItems", MiniJSON.Json.Serialize(_Data));
		}

		return false;
	}

    /// <summary>
    /// Parses "OwnedItems" only when the cached list is null; a missing or empty setting leaves an
    /// empty list. Items are parsed via ToString because MiniJSON yields its own numeric types.
    /// </summary>
    private void GetPurchases()
	{
		if(m_PurchaseList == null) {
            string data = string.Empty;
			m_PurchaseList = new List<int>();
            if (GetSetting("OwnedItems", out data))
            {
                if ( !string.IsNullOrEmpty(data) )
                {
                    Dictionary<string, object> _Data = MiniJSON.Json.Deserialize(data) as Dictionary<string, object>;
                    List<object> _PurchaseList = (List<object>)_Data["Items"];

                    m_PurchaseList = new List<int>();
                    for (int i = 0; i < _PurchaseList.Count; ++i)
                    {
                        m_PurchaseList.Add(int.Parse(_PurchaseList[i].ToString()));
                    }
                }
			}
		}
	}
#endregion

#region setting management
    /// <summary>
    /// Saving is blocked during Endless, Boss and CloudSyncing play, but only while a PauseMenu
    /// exists and is not showing. If the pause menu is open or missing, saving is allowed.
    /// </summary>
    protected override bool IsSavingEnabled() {
        PauseMenu screen_pm = UISingletonScreen<PauseMenu>.Instance;
        if (screen_pm!=null && screen_pm.IsScreenActive==false)
        {
            if( SingletonMonoBehaviour<GameController>.Instance!=null )
            {
                switch(SingletonMonoBehaviour<GameController>.Instance.state)
                {
                    case GameController.State.Endless:
                    case GameController.State.Boss:
                        return false;

                    case GameController.State.CloudSyncing:
                        return false;
                }
            }
        }

        return true;
    }
#endregion

#region cloud setting management

    protected override void Cloud_OnClientUpgradeRequired()
    {
        // The acknowledgement only runs once the screen is dismissed, so
        // Cloud_OnRequireUpdateNotified is delayed until the user closes it.
        if (CloudClientUpdateRequiredScreen.Instance.HasShownRecently() == false) // showing a second screen asking for the same thing when they've seen it shortly before it that frustrating for users, so lets just skip this if shown once recently to stop this
        {
            // The popup is not dismissable, so if we show one screen afterwards then cover it with another a close event that triggered the first would never fire, thus blocking the cloud from sync
            CloudClientUpdateRequiredScreen.Instance.OnScreenDismissed += Cloud_OnClientUpgradeAcknowledged;
        }
        else
        {
            Cloud_OnClientUpgradeAcknowledged();

            MoonBug.Log("[User] Cloud_OnClientUpgradeRequired skipped showing message, as have shown one recently.");
        }
    }
    private void Cloud_OnClientUpgradeAcknowledged() {
        CloudClientUpdateRequiredScreen.Instance.OnScreenDismissed -= Cloud_OnClientUpgradeAcknowledged;
    
        Cloud_OnRequireUpdateNotified();
    }

    protected override void Cloud_OnConflictOccurred(CloudDocument lLocal, CloudDocument lRemote, System.Action<CloudDocument> lAcceptDocument)
    {
        // A local document without "TutorialComplete" is treated as a first-time user, so the
        // cloud copy wins with no prompt.
        if( ((Dictionary<string,object>)lLocal.Content).ContainsKey("TutorialComplete") == false )
        {
            Debug.Log("[User] Automatically accepting cloud data as there is no data on the cloud");

            LogMetricCloudDataUsed();
            MetricsManager.LogEvent("CloudData Restored");

            // the local data on this device is that of a first time user, though their device ID exists (e.g. after a factory reset)
            // so accept the data they have on the cloud
            lAcceptDocument(lRemote);
            return;
        }

        Log("[User] Showing conflict screen");
        // The screen holds lAcceptDocument; the conflict stays unresolved until the player picks a
        // document there.
        CloudConflictScreen.Instance.Initialise(lLocal, lRemote, lAcceptDocument);
    }

    protected override void Cloud_OnDataDownloaded()
    {
        Log("[User] Cloud_OnDataDownloaded");
        // Downloaded data may carry a different OwnedItems, so drop the cache and let GetPurchases
        // reparse it.
        m_PurchaseList = null;
        
        if (OnCloudDataDownloaded!=null)
            OnCloudDataDownloaded();
    }

    protected override void Cloud_OnDataRequiresUpgrade( int savedVersion, Dictionary<string,object> content, System.Action<Dictionary<string,object>> storeUpgradedDocument )
    {
        if (OnDataRequiresUpgrade!=null)
            OnDataRequiresUpgrade(savedVersion, content, storeUpgradedDocument);
    }

    protected override void Cloud_OnSynchronisationError(FuzzNetError error)
    {
        // this will be caught and dealt with by the UI generically
        // but if the game code (particularly a game state) may need to recover from the error then we could broadcast it as another event to let it know
    }

    public void HandleCloudAction() {
        // Processing the data can change CloudActionRequired, so it is read again for the switch
        // below.
        if (SingletonMonoBehaviour<User>.Instance.CloudActionRequired == eCloudActionRequired.RequiresDataAccept)
            SingletonMonoBehaviour<User>.Instance.ProcessDownloadedData(); // we have to process the data before we can tell the user about wahts to do on the client, this can take a second, but won't block the UI because of the synchronous flag
        
        switch (SingletonMonoBehaviour<User>.Instance.CloudActionRequired)
        {
            case eCloudActionRequired.RequiresDataConflictResolution:
            {
                // The conflict screen shows only if Cloud_OnConflictOccurred has already
                // initialised it; otherwise nothing is shown for this state.
                if ( CloudConflictScreen.Instance.IsInitialisedCorrectly() ) {
                    CloudConflictScreen.Instance.ShowMenu();
                }
            }
            break;

            case eCloudActionRequired.RequiresSyncStatusMessaging:
            {
                CloudSyncRequiredScreen.Instance.ShowMenu();
            }
            break;

            case eCloudActionRequired.UpdateRequired:
            {
                CloudClientUpdateRequiredScreen.Instance.ShowMenu();
            }
            break;

            case eCloudActionRequired.NoneRequired:
            case eCloudActionRequired.RequiresDataUpload:
                break;
        }
    }
    
    public void BeginSwitchFacebookAccount( FacebookLoginManager lFacebookLoginMgr, System.Action lContinueWithFacebookLoginAction, System.Action<FuzzNetError> lOnComplete ) {
        Log ("[User] BeginSwitchFacebookAccount");
        // The completion callback clears the stored operation before it forwards the error, so a
        // new switch can start from inside lOnComplete.
        m_CurrentResetOperation = new SwitchFacebookAccountOperation(lFacebookLoginMgr, lContinueWithFacebookLoginAction, Cloud_OnDataRequiresUpgrade, Cloud_OnSynchronisationError, (lError) => {
            m_CurrentResetOperation = null;
            lOnComplete(lError);
        });
        
        m_CurrentResetOperation.Start();
    }
#endregion

#region helpers
    public void LogMetricCloudDataUsed() {
        // IncrementSetting returns the new count, so 1 means the first restore on this device and
        // the unique-device event is logged once.
        int countRestored = SingletonMonoBehaviour<User>.Instance.IncrementSetting("Cloud.LoggedUsage");
        if (countRestored==1) {
            MetricsManager.LogEvent("CloudData unique device");
        }
    }
#endregion
}
