using System;
using System.Collections;
using EvneDor;
using EvneDor.Facebook.SignIn;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Signs the player in to Facebook and links that account to the player on the server.
/// </summary>
public class FacebookLoginManager : MonoBehaviour
{
    private const string kHasFacebookAccountKey = "FacebookLoginManager.HasFacebookAccount";

    private static readonly string[] s_ReadPermissions = { "public_profile", "user_friends" };

    public event Action FacebookLoginCancelled;

    /// <summary>
    /// Raised when a ConnectFacebook request ends, with its error if it failed.
    /// </summary>
    public event Action<ConnectFacebook> FacebookLoginComplete;

    public bool IsLoggedIn()
    {
        return FB.IsLoggedIn && HasFacebookAccount();
    }

    /// <summary>
    /// True once the server has linked a Facebook account to this player.
    /// </summary>
    public bool HasFacebookAccount()
    {
        return PlayerPrefs.GetInt(kHasFacebookAccountKey, 0) == 1;
    }

    /// <summary>
    /// Facebook login, then the server link. pOnFacebookAccepted runs when Facebook accepted and the
    /// link is requested; pOnComplete gets true once linked.
    /// </summary>
    public void Login(AuthenticatedFuzzNetter pNetter, Action pOnFacebookAccepted, Action<bool> pOnComplete)
    {
        FB.LogInWithReadPermissions(s_ReadPermissions, (ILoginResult lResult) =>
        {
            if (lResult.Cancelled)
            {
                if (FacebookLoginCancelled != null)
                {
                    FacebookLoginCancelled();
                }
                pOnComplete(false);
                return;
            }
            if (!string.IsNullOrEmpty(lResult.Error) || lResult.AccessToken == null)
            {
                Debug.LogError("[Facebook] Login failed: " + lResult.Error);
                pOnComplete(false);
                return;
            }
            if (pOnFacebookAccepted != null)
            {
                pOnFacebookAccepted();
            }
            Connect(pNetter, lResult.AccessToken, (ConnectFacebook lRequest) => { pOnComplete(lRequest.fuzznetError == null); });
        });
    }

    /// <summary>
    /// Links the stored Facebook session again; pCallback gets null when there is no session.
    /// </summary>
    public void RestoreFacebookSession(AuthenticatedFuzzNetter pNetter, Action<ConnectFacebook> pCallback)
    {
        if (!FB.IsLoggedIn)
        {
            pCallback(null);
            return;
        }
        Connect(pNetter, AccessToken.CurrentAccessToken, (ConnectFacebook lRequest) =>
        {
            if (lRequest.fuzznetError == null)
            {
                foreach (MonoBehaviour lBehaviour in GetComponents<MonoBehaviour>())
                {
                    if (lBehaviour is IGameFacebookManager)
                    {
                        ((IGameFacebookManager)lBehaviour).FacebookConnected();
                    }
                }
            }
            pCallback(lRequest);
        });
    }

    /// <summary>
    /// Signs out of Facebook and forgets the link on this device.
    /// </summary>
    public void DisconnectFacebook(AuthenticatedFuzzNetter pNetter, Action<bool> pCallback)
    {
        FB.LogOut();
        PlayerPrefs.SetInt(kHasFacebookAccountKey, 0);
        pCallback(true);
    }

    private void Connect(AuthenticatedFuzzNetter pNetter, AccessToken pToken, Action<ConnectFacebook> pOnComplete)
    {
        ConnectFacebook lRequest = new ConnectFacebook();
        lRequest.AccessToken = pToken.TokenString;
        lRequest.fuzznetRequestCompleteCallback = (FuzzNetRequest lDone) =>
        {
            if (lDone.fuzznetError == null)
            {
                PlayerPrefs.SetInt(kHasFacebookAccountKey, 1);
            }
            if (FacebookLoginComplete != null)
            {
                FacebookLoginComplete(lRequest);
            }
            pOnComplete(lRequest);
        };
        pNetter.Send(lRequest);
    }

    /// <summary>
    /// Loads the picture at pUrl through Facebook into pTexture, then calls pOnReady; on failure the
    /// texture is left empty and pOnReady is not called.
    /// </summary>
    public static IEnumerator LoadSocialNetworkProfilePictureAsync(string pUrl, UITexture pTexture, Action pOnReady, string pRequester)
    {
        IGraphResult lResult = null;
        FB.API(pUrl, HttpMethod.GET, (IGraphResult lAnswer) => { lResult = lAnswer; });
        while (lResult == null)
        {
            yield return null;
        }
        if (!string.IsNullOrEmpty(lResult.Error) || lResult.Texture == null)
        {
            Debug.LogWarning("[Facebook] Profile picture for " + pRequester + " not loaded: " + lResult.Error);
            yield break;
        }
        if (pTexture != null)
        {
            pTexture.mainTexture = lResult.Texture;
        }
        if (pOnReady != null)
        {
            pOnReady();
        }
    }

    public static void DeleteProfielPicture(UITexture pTexture)
    {
        if (pTexture != null && pTexture.mainTexture != null)
        {
            Destroy(pTexture.mainTexture);
            pTexture.mainTexture = null;
        }
    }
}
