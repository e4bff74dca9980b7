/*
 * Runs a cloud sync job while a synchronising screen covers the game. A caller passes an ISyncJob
 * to InitialiseWithState before ShowMenu, and ShowMenu calls the job's Start. While the screen is
 * active and on top, each frame calls the job's Update until it returns false. The screen then
 * asks GameController to end the cloud sync, but only once at least one second has passed since
 * showing. Of the two job types, one applies downloaded data in a single step and the other steps
 * a coroutine until the account-switch reset callback fires.
 */
using System;
using UnityEngine;
using EvneDor;
using CloudSyncScreens;

namespace CloudSyncScreens
{
    public class SyncApplyDownloadedDataState : ISyncJob
    {
        public SyncApplyDownloadedDataState()
        {
        }

        public void Start()
        {
        }

        /// <summary>
        /// Single-step job: it applies the data on its first Update and returns false, so the
        /// screen treats it as finished at once.
        /// </summary>
        public bool Update()
        {
            SingletonMonoBehaviour<User>.Instance.ApplyDownloadedData();
            return false;
        }
    }

    public class SyncSwitchFacebookAccountsState : ISyncJob
    {
        private Action m_ContinueWithFacebookLoginAction;

        private FacebookLoginManager m_FacebookLoginManager;

        private System.Collections.IEnumerator m_Job;

        /// <summary>
        /// Keeps Job yielding until OnResetOperationComplete clears it.
        /// </summary>
        private bool m_WaitingForReset;

        private int m_RetryCount;

        private System.Action<bool> m_OnCompleteCallback;

        public SyncSwitchFacebookAccountsState(FacebookLoginManager lFacebookLoginManager, System.Action lContinueWithFacebookLoginAction, System.Action<bool> lOnCompleteCallback)
        {
            m_ContinueWithFacebookLoginAction = lContinueWithFacebookLoginAction;
            m_OnCompleteCallback = lOnCompleteCallback;
            m_FacebookLoginManager = lFacebookLoginManager;
        }

        private System.Collections.IEnumerator Job()
        {
            m_WaitingForReset = true;
            SingletonMonoBehaviour<User>.Instance.BeginSwitchFacebookAccount(m_FacebookLoginManager, m_ContinueWithFacebookLoginAction, new Action<FuzzNetError>(OnResetOperationComplete));

            while (m_WaitingForReset)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Both outcomes clear the wait flag, so the coroutine ends on its next step. The caller's
        /// callback gets true on success and false when an error came back.
        /// </summary>
        private void OnResetOperationComplete(FuzzNetError lError)
        {
            if (lError == null)
            {
                m_WaitingForReset = false;
                m_OnCompleteCallback(true);
            }
            else
            {
                Debug.LogError("Attempted reset operation failed... continuing anyway with a blank account, the user should try and log in again. Error:" + lError.message);
                m_WaitingForReset = false;
                m_OnCompleteCallback(false);
            }
        }

        public void Start()
        {
            m_Job = Job();
        }

        /// <summary>
        /// Start must have run first, because it creates the enumerator advanced here.
        /// HandleCloudAction is pumped before each step, and the false returned once Job ends makes
        /// the screen drop this job.
        /// </summary>
        public bool Update()
        {
            SingletonMonoBehaviour<User>.Instance.HandleCloudAction();
            return m_Job.MoveNext();
        }
    }

    public class CloudSynchronisingScreen : UISingletonScreen<CloudSynchronisingScreen>
    {
        [SerializeField]
        protected UITexture m_SplashTexture;

        private float m_ShownTime;

        /// <summary>
        /// Must be set before ShowMenu runs. Update sets it to null once the job reports
        /// completion.
        /// </summary>
        private ISyncJob m_SyncJob;

        protected override string m_ScreenName
        {
            get
            {
                return "CloudSynchronising";
            }
        }

        public void InitialiseWithState(ISyncJob lJob)
        {
            m_SyncJob = lJob;
        }

        public override void ShowMenu()
        {
            base.ShowMenu();
            Debug.Log("Starting cloud sync state:" + m_SyncJob.GetType().Name);
            m_SyncJob.Start();

            m_ShownTime = Time.realtimeSinceStartup;


            m_SplashTexture.mainTexture = SplashTextureManager.Instance.RequestTexture();
        }
        /// <summary>
        /// Returns the splash texture that ShowMenu requested.
        /// </summary>
        public override void HideMenu()
        {
            SplashTextureManager.Instance.ReturnTexture(m_SplashTexture.mainTexture);
            base.HideMenu();
        }

        private void Update()
        {
            if (IsScreenActive)
            {
                if (m_SyncJob != null && TopScreen == this)
                {
                    if (!m_SyncJob.Update())
                    {
                        m_SyncJob = null;
                    }
                }

                if (m_SyncJob == null && TopScreen == this)
                {
                    // Keeps the screen up for at least one second, even when the job finishes on
                    // its first frame.
                    if (Time.realtimeSinceStartup - m_ShownTime > 1.0f)
                    {
                        SingletonMonoBehaviour<GameController>.Instance.EndCloudSync();
                    }
                }
            }
        }

        protected override void BackButton()
        {
            MoonBug.Log("Ignored back button in " + ScreenName, false);
        }
    }
}
