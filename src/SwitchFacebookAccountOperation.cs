using System;
using EvneDor;
using EvneDor.Facebook.SignIn;
using EvneDor.CloudDocument.CloudDocumentManager;

/// <summary>
/// Moves this device to the player linked to the signed-in Facebook account: links the session on
/// the server, then continues the Facebook login as that player. Ends with the error that stopped
/// it, or null.
/// </summary>
public class SwitchFacebookAccountOperation
{
    private FacebookLoginManager m_LoginMgr;
    private Action m_ContinueWithFacebookLogin;
    private Action<FuzzNetError> m_OnSynchronisationError;
    private Action<FuzzNetError> m_OnComplete;

    /// <summary>
    /// lOnDataRequiresUpgrade is not called here: no document is synchronised before the switch
    /// completes, and the cloud user reports upgrades of the switched player's document itself.
    /// </summary>
    public SwitchFacebookAccountOperation(FacebookLoginManager lLoginMgr, Action lContinueWithFacebookLogin, CloudDocumentManager.SynchronisationDataRequiresUpgradeDelegate lOnDataRequiresUpgrade, Action<FuzzNetError> lOnSynchronisationError, Action<FuzzNetError> lOnComplete)
    {
        m_LoginMgr = lLoginMgr;
        m_ContinueWithFacebookLogin = lContinueWithFacebookLogin;
        m_OnSynchronisationError = lOnSynchronisationError;
        m_OnComplete = lOnComplete;
    }

    public void Start()
    {
        m_LoginMgr.RestoreFacebookSession(FuzzNetterManager.Instance["Default"], OnSessionLinked);
    }

    private void OnSessionLinked(ConnectFacebook lRequest)
    {
        FuzzNetError lError = lRequest == null ? new FuzzNetError("No Facebook session to switch to") : lRequest.fuzznetError;
        if (lError != null)
        {
            if (m_OnSynchronisationError != null)
            {
                m_OnSynchronisationError(lError);
            }
            m_OnComplete(lError);
            return;
        }
        if (m_ContinueWithFacebookLogin != null)
        {
            m_ContinueWithFacebookLogin();
        }
        m_OnComplete(null);
    }
}
