using System;

/// <summary>
/// One Facebook sign-in, advanced by its owner's Update until it reports that it is finished.
/// </summary>
public class FacebookLoginOperation
{
    public delegate void LoginCompleteHandler(bool lSuccess);

    private FacebookLoginManager m_LoginMgr;
    private LoginCompleteHandler m_OnComplete;
    private Action m_OnWaitingForCloudActionsHint;
    private bool m_Started;
    private bool m_Finished;
    private bool m_Success;

    public FacebookLoginOperation(FacebookLoginManager lLoginMgr, LoginCompleteHandler lOnComplete, Action lOnWaitingForCloudActionsHint)
    {
        m_LoginMgr = lLoginMgr;
        m_OnComplete = lOnComplete;
        m_OnWaitingForCloudActionsHint = lOnWaitingForCloudActionsHint;
    }

    /// <summary>
    /// Returns true while the sign-in is still running; the handler is called on the update that
    /// returns false.
    /// </summary>
    public bool Update()
    {
        if (!m_Started)
        {
            m_Started = true;
            if (m_LoginMgr.IsLoggedIn())
            {
                OnLoginDone(true);
            }
            else
            {
                // Facebook having accepted, the operation waits for the server link and the cloud.
                m_LoginMgr.Login(EvneDor.FuzzNetterManager.Instance["Default"], m_OnWaitingForCloudActionsHint, OnLoginDone);
            }
        }
        if (!m_Finished)
        {
            return true;
        }
        if (m_OnComplete != null)
        {
            m_OnComplete(m_Success);
        }
        return false;
    }

    private void OnLoginDone(bool lSuccess)
    {
        m_Success = lSuccess;
        m_Finished = true;
    }
}
