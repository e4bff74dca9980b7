/*
 * Wraps a Facebook login manager component for the game. It wires login, cancellation and
 * reconnection events to metrics and error messages, queues login operations and advances them
 * from Update, and records first-time connection in user settings. BeginFacebookLogin adds an
 * operation whose success calls FacebookConnected. That marks the account as ever logged in, posts
 * the best score once on the very first connect, and refreshes push registration and bulletins.
 * Start must run before the other members touch the login manager, since that is where it is
 * fetched.
 */
using System;
using System.Collections.Generic;
using EvneDor;
using EvneDor.MiderelTrollRace2.LeaderboardOverride;
using EvneDor.Store.Core;
using EvneDor.Facebook.SignIn;
using UnityEngine;

[RequireComponent(typeof(FacebookLoginManager))]
public class MiderelFacebookMgr : SingletonMonoBehaviour<MiderelFacebookMgr>, IGameFacebookManager
{
    #region Member Variables

    private FacebookLoginManager m_LoginMgr;
    /// <summary>
    /// Queue processed front to back; only the head operation is advanced each pass.
    /// </summary>
    private List<FacebookLoginOperation> m_RunningFacebookOperations = new List<FacebookLoginOperation>();
    /// <summary>
    /// Null until the first read of HasFBLoggedInEver, which fills it from user settings.
    /// </summary>
    private bool? m_HasFBLoggedInEver = null;
	#endregion

    #region MonoBehaviour

    private void Start()
    {
        m_LoginMgr = GetComponent<FacebookLoginManager>();
        InitialiseFacebook();
    }

    private void Update()
    {
        //Login code
        UpdateFacebookOperations();
    }

    #endregion

    #region Facebook API

    void InitialiseFacebook()
    {
        m_LoginMgr.FacebookLoginCancelled += () =>
        {
            MetricsManager.LogEventWithParameters("Facebook", new Dictionary<string, string>
            {
                {"Cancelled Login", "1"}
            });
        };

        // On success this handler does nothing; only the error case is acted on.
        m_LoginMgr.FacebookLoginComplete += (ConnectFacebook request) => {
            if (request.fuzznetError != null)
            {
                MetricsManager.LogEventWithParameters("Facebook", new Dictionary<string, string>
                {
                    {"Failed Login", request.fuzznetError.message}
                });

                // Let the user know
                UISingletonScreen<Message>.Instance.DisplaySimpleMessage(
                    SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Title.ToString()),
                    SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Facebook.ToString())); 
                return;
            }
        };


        // Each time connectivity comes back, the saved session is restored through the game's
        // network client; the callback only logs.
        EvneDor.ConnectivityMonitor.Primary.OnConnectionUp += fuzznet => {
            m_LoginMgr.RestoreFacebookSession(SingletonMonoBehaviour<GameController>.Instance.fuzzNetter, facebookRequest =>
            {
                Debug.Log("[Facebook] RestoreFacebookSession callback was called.");
            });
        };
    }

    /// Starts a facebook login operation.
    /// 
    /// Pass a handler, if you know the results of the operation are important, and need to be acted upon.
    /// <code>lOnWaitingForCloudActionsHint</code> is handed on to the login operation.
	public void BeginFacebookLogin(FacebookLoginOperation.LoginCompleteHandler lCompleteHandler = null, Action lOnWaitingForCloudActionsHint = null)
    {
        // Wraps the caller's handler so FacebookConnected runs before it on success; the caller
        // still gets failures.
        FacebookLoginOperation.LoginCompleteHandler handler = (bool lSuccess) => {
            if (lSuccess)
            {
                FacebookConnected();
            }

            if (lCompleteHandler != null)
            {
                lCompleteHandler(lSuccess);
            }
        };


        m_RunningFacebookOperations.Add( new FacebookLoginOperation(m_LoginMgr, handler, lOnWaitingForCloudActionsHint) );

        MetricsManager.LogEventWithParameters("Facebook", new Dictionary<string, string>
		{
		  {"Login", "1"}
		});
    }

    private void UpdateFacebookOperations()
    {
        // A head operation returning true is still running, so later operations wait. A finished
        // one is removed and the next is updated in the same frame: with A done and B running, A
        // is dropped and B advances.
        while (m_RunningFacebookOperations.Count > 0)
        {
            if (m_RunningFacebookOperations[0].Update())
            {
                break;
            }
            m_RunningFacebookOperations.RemoveAt(0);
        }
    }

    public bool HasFBLoggedInEver
    {
        get
        {
            // A missing setting is treated as false and cached, so the settings are read at most
            // once.
            if (!m_HasFBLoggedInEver.HasValue)
            {
                bool lHasFBLoggedInEverAux = false;
                if (SingletonMonoBehaviour<User>.Instance.GetSetting("FacebookLoggedIn", out lHasFBLoggedInEverAux))
                {
                    m_HasFBLoggedInEver = lHasFBLoggedInEverAux;
                }
                else
                {
                    m_HasFBLoggedInEver = false;
                }
            }
            return m_HasFBLoggedInEver.Value;
        }set 
        {
            // Compares through the getter, which loads the cached value first, so the cloud write
            // happens only on a real change.
            if (value != HasFBLoggedInEver)
            {
                m_HasFBLoggedInEver = value;
                SingletonMonoBehaviour<User>.Instance.SetSettingCloud("FacebookLoggedIn", value);
            }
        }
    }

	public void FacebookConnected()
	{
		MoonBug.Log ("[Facebook] Connected");
		if (!HasFBLoggedInEver)
        {
            HasFBLoggedInEver = true;
		}
		MetricsManager.LogEventWithParameters("Facebook", new Dictionary<string, string>
		{
		  {"Logged In", "1"}
		});

        // Stays false when the setting is absent, so an account without it counts as a first
        // connect.
        bool lHasLoggedInWithFacebookConnect = false;
        SingletonMonoBehaviour<User>.Instance.GetSetting("LoggedFacebookConnect", out lHasLoggedInWithFacebookConnect);

        if (!lHasLoggedInWithFacebookConnect)
        {
            // Written before the score is sent, so the first-connect event and score post are not
            // repeated on later connects, whatever the send result.
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud("LoggedFacebookConnect", true);
            MetricsManager.LogEventWithParameters("Facebook", new Dictionary<string, string>
            {
              {"First Connect", "1"}
            });
            var submit = new SubmitScore();
            submit.LeaderboardKey = LeaderboardType.HighestScore.ToString();
            submit.Score = SingletonMonoBehaviour<User>.Instance.BestScore;
            submit.fuzznetRequestCompleteCallback = (lRequest) =>
            {
                if (lRequest.fuzznetError == null)
                {
                    Debug.Log("No error, BestScore posted to server for new facebook login");
                }
                else
                {
                    Debug.LogError("An error occurred posting the BestScore to the server for the first facebook login.");
                }
            };
            SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(submit);
        }

        Debug.Log("[Facebook] ConnectFacebookRequest succeeded.");

        // Runs on the game controller, so the coroutine's lifetime follows that object rather than
        // this one.
        SingletonMonoBehaviour<GameController>.Instance.StartCoroutine(SingletonMonoBehaviour<GameController>.Instance.UpdatePushNotificaitonRegistration(0));

        SingletonMonoBehaviour<BulletinManager>.Instance.RequestBulletins();
    }

	public bool IsLoggedIn()
	{
		return m_LoginMgr.IsLoggedIn();
	}

	public bool HasFacebookAccount()
	{
		return m_LoginMgr.HasFacebookAccount();
	}

    public void DisconnectFacebook(Action<bool> lCallback)
    {
        MetricsManager.LogEventWithParameters("Facebook", new Dictionary<string, string>
		{
		  {"Logout", "1"}
		});

        // Logged Out is recorded only on success, while the Logout event is sent for every
        // attempt; the callback always gets the result.
        m_LoginMgr.DisconnectFacebook(SingletonMonoBehaviour<GameController>.Instance.fuzzNetter, (bool lSuccess) =>
        {
			if (lSuccess)
			{
			  MetricsManager.LogEventWithParameters("Facebook", new Dictionary<string, string>
				{
				  {"Logged Out", "1"}
				});
			}
            lCallback(lSuccess);
        });
    }
    #endregion
}
