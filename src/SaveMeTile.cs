/*
 * Tile showing two text lines and an image, which is a sprite, a given texture or a friend's
 * profile picture. InitWithFriendChase only stores the picture URL. The download into the texture
 * starts in OnEnable, so the tile must be enabled after that call. OnDestroy deletes the picture
 * and stops loading.
 */
using EvneDor.MiderelTrollRace2.FriendChase;
using UnityEngine;

public class SaveMeTile : MonoBehaviour
{
    [SerializeField]
    private UILabel m_TopLabel;
    [SerializeField]
    private UILabel m_BottomLabel;
    [SerializeField]
    private UISprite m_Sprite;
    [SerializeField]
    private UITexture m_Texture;

    /// <summary>
    /// Set only by InitWithFriendChase; the other Init methods leave it unchanged.
    /// </summary>
    private string m_SocialURL;

    public void InitWithSprite(string lTopString, string lBottomString, string lSpriteName)
    {
        m_TopLabel.text = lTopString;
        m_BottomLabel.text = lBottomString;

        m_Texture.gameObject.SetActive(false);
        m_Sprite.gameObject.SetActive(true);
        SingletonMonoBehaviour<UI>.Instance.SetSprite(m_Sprite, lSpriteName);
    }

    public void InitWithTexture(string lTopString, string lBottomString, Texture2D lTexture)
    {
        m_TopLabel.text = lTopString;
        m_BottomLabel.text = lBottomString;

        m_Sprite.gameObject.SetActive(false);
        m_Texture.gameObject.SetActive(true);
        m_Texture.mainTexture = lTexture;
    }

    public void InitWithFriendChase(string lTopString, string lBottomString, FriendChaseScore lChase)
    {
        m_TopLabel.text = lTopString;
        m_BottomLabel.text = lBottomString;

        m_Sprite.gameObject.SetActive(false);
        m_Texture.gameObject.SetActive(true);
        m_Texture.mainTexture = null;

        m_SocialURL = lChase.ImageUrl;
    }


	void OnEnable ()
	{
	    // Any earlier download is stopped first so that two loads never write into the same
	    // texture.
	    StopAllCoroutines();

        if (!string.IsNullOrEmpty(m_SocialURL))
        {
            StartCoroutine(FacebookLoginManager.LoadSocialNetworkProfilePictureAsync(m_SocialURL, m_Texture, null, "SaveMeTile"));
        }
	}

    public void OnDestroy()
    {
        MoonBug.LogWarning("[UI]Destroying textures from save me tile.", false);
        FacebookLoginManager.DeleteProfielPicture(m_Texture);
        StopAllCoroutines();
    }

  

}
