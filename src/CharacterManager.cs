/*
 * Creates CharacterHandler objects for the runner, for cutscenes and for UI previews, and decides
 * which outfit each one loads. The saved settings Outfit_Character and Outfit_Outfit pick the
 * runner's character and outfit; they fall back to index 0 and to that index's default outfit. The
 * opposite character always wears a default outfit. Track tint changes are forwarded to the
 * runner's character only, and an optional display camera is moved to frame a target for the
 * outfit screen.
 */
using System;
using UnityEngine;
using EvneDor.Store.Core;

/// <summary>
/// Owns the game character under the runner's anchor, the opposite character used in cutscenes and
/// the preview characters of the outfit screen.
/// </summary>
public class CharacterManager : SingletonMonoBehaviour<CharacterManager>
{
    /// <summary>
    /// Indexed by eAvatar value, like m_DefaultOutfits; TryConvertToAvatar also uses this array's
    /// length to bound indices.
    /// </summary>
    [SerializeField]
    private string[] m_CharacterNames = new string[] { "Miderel", "Lina" };
    [Tooltip("Outfit worn by each character when none is saved, by eAvatar index")]
    [SerializeField]
    private string[] m_DefaultOutfits = new string[] { "hugocharacter_miderel_outfit", "hugolinacharacter_hugolina_outfit" };
    [SerializeField]
    private Camera m_DisplayCamera;
    [SerializeField]
    private float m_DisplayCameraDistance = 4.0f;

    private CharacterHandler m_GameCharacter;
    private CharacterHandler m_OppositeCharacter;

    public string[] CharacterNames
    {
        get { return m_CharacterNames; }
    }

    public CharacterHandler CurrentCharacterHandler
    {
        get { return m_GameCharacter; }
    }

    public CharacterHandler OppositCharacterHandler
    {
        get { return m_OppositeCharacter; }
    }

    public bool IsCameraWindowActive { get; private set; }

    public int CharacterIndex
    {
        get
        {
            int lIndex;
            if (!SingletonMonoBehaviour<User>.Instance.GetSetting("Outfit_Character", out lIndex))
            {
                lIndex = 0;
            }
            return lIndex;
        }
    }

    public string CurrentOutfit
    {
        get
        {
            string lOutfit;
            if (!SingletonMonoBehaviour<User>.Instance.GetSetting("Outfit_Outfit", out lOutfit) || string.IsNullOrEmpty(lOutfit))
            {
                // The index is clamped, so with two outfits a saved index of 5 uses the last
                // default outfit and a negative index uses the first.
                lOutfit = m_DefaultOutfits[Mathf.Clamp(CharacterIndex, 0, m_DefaultOutfits.Length - 1)];
            }
            return lOutfit;
        }
    }

    public void Start()
    {
        // Only tint changes after Start reach the runner; CharacterHandler applies the tint that
        // is current when it builds the model.
        SingletonMonoBehaviour<TrackTintMgr>.Instance.OnTintChanged += OnTintChanged;
        if (m_DisplayCamera != null)
        {
            // The display camera stays hidden until SetupDisplayWindow shows it.
            m_DisplayCamera.gameObject.SetActive(false);
        }
    }

    private void OnTintChanged(Color pColor)
    {
        if (m_GameCharacter != null)
        {
            m_GameCharacter.CharacterTint(pColor);
        }
    }

    /// <summary>
    /// Creates the runner's character from the saved outfit, and the other character for cutscenes.
    /// </summary>
    public void BootCharacter()
    {
        if (m_GameCharacter == null)
        {
            m_GameCharacter = CreateHandler("GameCharacter", SingletonMonoBehaviour<MiderelController>.Instance.m_CharacterAnchor);
        }
        // A null callback makes the handler build the model itself as soon as it loads.
        m_GameCharacter.ChangeItem(CurrentOutfit, null);
        CreateOppositeCharacter(eAvatar.None, null);
    }

    public void ResetCharacter(CharacterHandler.CharacterCallback pCallback)
    {
        if (m_GameCharacter == null)
        {
            BootCharacter();
        }
        // After BootCharacter has asked for the same outfit, this call only attaches the callback;
        // it is answered at once if the prefab or model is ready, otherwise when the load
        // completes.
        m_GameCharacter.ChangeItem(CurrentOutfit, pCallback);
    }

    /// <summary>
    /// None picks whichever character is not the current one.
    /// </summary>
    public void CreateOppositeCharacter(eAvatar pAvatar, CharacterHandler.CharacterCallback pCallback)
    {
        if (pAvatar == eAvatar.None)
        {
            // Example: a saved Miderel index gives Lina; any other index gives Miderel.
            pAvatar = CharacterIndex == (int)eAvatar.Miderel ? eAvatar.Lina : eAvatar.Miderel;
        }

        if (m_OppositeCharacter == null)
        {
            m_OppositeCharacter = CreateHandler("OppositeCharacter", transform);
        }
        // The avatar's numeric value indexes the default outfits and is clamped to the array, so
        // an out-of-range value still picks the first or last outfit.
        m_OppositeCharacter.ChangeItem(m_DefaultOutfits[Mathf.Clamp((int)pAvatar, 0, m_DefaultOutfits.Length - 1)], pCallback);
    }

    public CharacterHandler InitUICharacter(string pItemName, CharacterHandler.CharacterCallback pCallback)
    {
        // A UI handler has no parent and keeps the default layer; each call makes a new object,
        // which the caller receives.
        CharacterHandler lHandler = CreateHandler("UICharacter", null);
        lHandler.ChangeItem(pItemName, pCallback);
        return lHandler;
    }

    public void SetupDisplayWindow(Vector2 pFocalPosition, Transform pTarget)
    {
        // The flag turns true even when no camera or target is given.
        IsCameraWindowActive = true;
        if (m_DisplayCamera != null && pTarget != null)
        {
            m_DisplayCamera.gameObject.SetActive(true);
            Transform lCamera = m_DisplayCamera.transform;
            // The camera sits m_DisplayCameraDistance behind the target along -Z, shifted by the
            // focal position in X and Y, and then turns to face the target.
            lCamera.position = pTarget.position + new Vector3(pFocalPosition.x, pFocalPosition.y, -m_DisplayCameraDistance);
            lCamera.LookAt(pTarget.position);
        }
    }

    public void StopDisplayWindow()
    {
        IsCameraWindowActive = false;
        if (m_DisplayCamera != null)
        {
            m_DisplayCamera.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A gift is an item its tokens have unlocked but that has not been collected yet.
    /// </summary>
    public bool CheckGift(StoreItem pStoreItem)
    {
        // An item the user has already bought is never a gift, even when its tokens unlock it.
        return SingletonMonoBehaviour<Tokens.TokenMgr>.Instance.IsUnlocked(pStoreItem) && !SingletonMonoBehaviour<User>.Instance.CheckPurchase(pStoreItem.ItemId);
    }

    public bool TryConvertToAvatar(int pIndex, out eAvatar pAvatar)
    {
        pAvatar = eAvatar.None;
        // The index must fit both the name list and a defined eAvatar value; on failure pAvatar
        // stays None.
        if (pIndex < 0 || pIndex >= m_CharacterNames.Length || !Enum.IsDefined(typeof(eAvatar), pIndex))
        {
            return false;
        }
        pAvatar = (eAvatar)pIndex;
        return true;
    }

    private CharacterHandler CreateHandler(string pName, Transform pParent)
    {
        GameObject lObject = new GameObject(pName);
        if (pParent != null)
        {
            Generic.ObjectAttach(lObject.transform, pParent);
            // The child takes its parent's layer, which CreateCharacter then forces onto a game
            // character's model.
            lObject.layer = pParent.gameObject.layer;
        }
        return lObject.AddComponent<CharacterHandler>();
    }
}
