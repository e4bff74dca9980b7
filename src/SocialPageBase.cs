/*
 * Base for social list pages that need a login. On enable it shows either the connected or the
 * not-connected group, and when logged in it turns on the loading indicator and calls OnConnected,
 * the hook subclasses override to fetch and fill their list. ConnectPressed starts a login whose
 * callback can also reach OnConnected, and _DisplayError swaps the spinner for an error.
 */
using System.Collections.Generic;
using UnityEngine;

public class SocialPageBase : MonoBehaviour {
  [Header("-= Online/Offline =-")]
  [SerializeField]
  protected GameObject m_Connected = null;

  [SerializeField]
  protected GameObject m_NotConnected = null;

  [SerializeField]
  protected GameObject m_LoadingIndicator = null;

  [SerializeField]
  protected UILabel m_ErrorTitle = null;

  [SerializeField]
  protected UILabel m_ErrorMessage = null;

  [Header("-= Scrolling List List =-")]
  [SerializeField]
  protected GameObject m_ListTemplate = null;

  [SerializeField]
  protected FFGrid m_FFGrid = null;

  [SerializeField]
  protected UITable m_ItemTable = null;

  [SerializeField]
  protected GameObject m_DragControll = null;

  public virtual void OnEnable() {
    if (m_ErrorTitle != null) {
      m_ErrorTitle.gameObject.SetActive(false);
    }

    m_DragControll.SetActive(false);

    _SetupMenu();
  }

  /// <summary>
  /// Clearing the grid's children on disable means every enable builds the list from scratch.
  /// </summary>
  public virtual void OnDisable() {
    if (m_FFGrid != null) {
      Generic.DestroyChildren(m_FFGrid.transform);
    }
  }

  protected void _DisplayError(string lErrorTitle, string lErrorMessage = null) {
    if (m_LoadingIndicator != null) {
      m_LoadingIndicator.SetActive(false);
    }

    // Title and message are each shown only when non-null, so passing just a title hides any
    // earlier message.
    m_ErrorTitle.gameObject.SetActive(lErrorTitle != null);
    m_ErrorMessage.gameObject.SetActive(lErrorMessage != null);
    m_ErrorTitle.text = lErrorTitle;
    m_ErrorMessage.text = lErrorMessage;
  }

  protected virtual void _SetupMenu() {
    if (_LoggedIn() == false) {
      m_Connected.SetActive(false);
      m_NotConnected.SetActive(true);

      if (m_LoadingIndicator != null) {
        m_LoadingIndicator.SetActive(false);
      }
    } else {
      m_Connected.SetActive(true);
      m_NotConnected.SetActive(false);

      if (m_LoadingIndicator != null) {
        m_LoadingIndicator.SetActive(true);
      }

      OnConnected();
    }
  }

  private bool _LoggedIn() {
    return SingletonMonoBehaviour<MiderelFacebookMgr>.Instance.IsLoggedIn();
  }

  public void ConnectPressed() {
    SingletonMonoBehaviour<MiderelFacebookMgr>.Instance.BeginFacebookLogin(new FacebookLoginOperation.LoginCompleteHandler(_FacebookCallback), null);
  }

  private void _FacebookCallback(bool lSuccess) {
    if (lSuccess == true) {
      // Login state is checked again after a success report before loading; on failure only an
      // error is logged and the not-connected group stays up.
      if (SingletonMonoBehaviour<MiderelFacebookMgr>.Instance.IsLoggedIn() == true) {
        OnConnected();
      }
    } else {
      Debug.LogError("FacebookLoginError. ");
    }
  }

  /// <summary>
  /// On the login-button path this is what swaps the not-connected group for the connected one, so
  /// overrides should keep calling it.
  /// </summary>
  protected virtual void OnConnected() {
    m_NotConnected.SetActive(false);
    m_Connected.SetActive(true);
  }
}
