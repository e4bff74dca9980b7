/*
 * Loads one outfit item's character prefab asynchronously through AssetBundleManager, then
 * instantiates it as a child of this object, tints it and gives its Animation to the
 * AnimationManager. ChangeItem starts a load and stores one pending callback.
 * OnCharacterLoadComplete keeps the loaded prefab and reports to that callback; when no callback
 * is waiting, it builds the model itself, otherwise the model appears only once CreateCharacter is
 * called. Twitches run as a coroutine that plays a random animation at random intervals.
 * Destroying the handler unloads the bundle named after the current item.
 */
using System.Collections;
using UnityEngine;
using BrivaRo.FFBundleManager;
using EvneDor.Store.Core;

/// <summary>
/// Loads an outfit's character model from its bundle, parents it under this object and plays its
/// animations and idle twitches.
/// </summary>
public class CharacterHandler : MonoBehaviour
{
    public delegate void CharacterCallback(CharacterHandler lCharacter, bool lSuccess);

    public AnimationManager m_AnimationManager;

    private CharacterCallback m_Callback;
    private string m_CurrentItemName = string.Empty;
    private GameObject m_LoadedPrefab;
    private GameObject m_Model;
    private bool m_Loaded;
    /// <summary>
    /// Kept for Progress; it is cleared once the model is built.
    /// </summary>
    private AssetBundleLoadAssetOperation m_LoadOperation;
    private Coroutine m_TwitchRoutine;

    public int CharacterIndex { get; private set; }

    public string CharacterName
    {
        get { return SingletonMonoBehaviour<CharacterManager>.Instance.CharacterNames[CharacterIndex]; }
    }

    public string ItemName
    {
        get { return m_CurrentItemName; }
    }

    /// <summary>
    /// 1 once loaded, otherwise the pending load's progress, or 0 when nothing is loading.
    /// </summary>
    public float Progress
    {
        get
        {
            if (m_Loaded) return 1;
            return m_LoadOperation == null ? 0 : m_LoadOperation.Progress();
        }
    }

    public void Awake()
    {
        // An AnimationManager assigned in the Inspector is kept; otherwise the one on this object
        // is used, or one is added, so CreateCharacter and the twitches have one to use.
        if (m_AnimationManager == null)
        {
            m_AnimationManager = gameObject.GetComponent<AnimationManager>();
            if (m_AnimationManager == null)
            {
                m_AnimationManager = gameObject.AddComponent<AnimationManager>();
            }
        }
    }

    /// <summary>
    /// A null callback keeps any earlier one pending; without any callback the model is built as soon
    /// as it loads. Asking for the item already loaded starts no new load.
    /// </summary>
    public void ChangeItem(string pItemName, CharacterCallback pCallback)
    {
        if (pCallback != null)
        {
            m_Callback = pCallback;
        }

        if (m_CurrentItemName == pItemName)
        {
            // For the same item, a waiting prefab or a built model answers the callback now; if
            // the load is still pending, OnCharacterLoadComplete answers it later.
            if (m_Loaded || m_LoadedPrefab != null)
            {
                DoCallback(true);
            }
            return;
        }

        m_CurrentItemName = pItemName;
        // The previous model stays in place until CreateCharacter replaces it.
        m_Loaded = false;
        CharacterIndex = FindCharacterIndex(pItemName);
        m_LoadOperation = SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadAssetAsync(pItemName, "character", typeof(GameObject), 1, OnCharacterLoadComplete);
    }

    private int FindCharacterIndex(string pItemName)
    {
        StoreItem lItem = StoreManager.Instance != null ? StoreManager.Instance.GetStoreItem(pItemName) : null;
        if (lItem != null)
        {
            eAvatar[] lAvatars = lItem.GetCharacters();
            if (lAvatars.Length > 0)
            {
                // The first avatar the store item lists decides CharacterIndex; with no store, no
                // item or no avatars, it is 0.
                return (int)lAvatars[0];
            }
        }
        return 0;
    }

    private void OnCharacterLoadComplete(AssetBundleLoadedArgs pArgs)
    {
        bool lSuccess = false;
        AssetBundleLoadAssetOperation lOperation = pArgs.operation as AssetBundleLoadAssetOperation;
        if (lOperation != null)
        {
            // An operation that arrives without a bundle counts as a failure and is logged with
            // the manager's download error for that bundle.
            if (pArgs.loadedBundle == null)
            {
                Debug.LogError("[CharacterHandler] Could not load " + m_CurrentItemName + ": " + SingletonMonoBehaviour<AssetBundleManager>.Instance.GetDownloadError(pArgs.bundleName));
            }
            else
            {
                lSuccess = true;
                m_LoadedPrefab = lOperation.GetAsset<GameObject>();
                // With no callback waiting, the model is built at once as a game character; when a
                // callback is waiting, the prefab is held for the caller.
                if (m_Callback == null)
                {
                    CreateCharacter(false);
                }
            }
        }

        DoCallback(lSuccess);
    }

    private void DoCallback(bool pSuccess)
    {
        if (m_Callback != null)
        {
            // Clearing before the call lets the callback call ChangeItem with a new callback
            // without having that new callback wiped afterwards.
            CharacterCallback lCallback = m_Callback;
            m_Callback = null;
            lCallback(this, pSuccess);
        }
    }

    /// <summary>
    /// Replaces the model with the loaded one. A UI character keeps its own layer; a game character
    /// takes this object's layer.
    /// </summary>
    public void CreateCharacter(bool pUI)
    {
        if (m_LoadedPrefab == null)
        {
            return;
        }

        if (m_Model != null)
        {
            Destroy(m_Model);
        }

        m_Model = Instantiate(m_LoadedPrefab) as GameObject;
        m_Model.SetActive(true);
        Generic.ObjectAttach(m_Model.transform, transform);
        if (!pUI)
        {
            // Only a game character takes this object's layer; a UI character keeps the layers it
            // has.
            Generic.ForceLayer(m_Model, gameObject.layer);
        }

        m_AnimationManager.PreLoadAnimation(m_Model.GetComponentInChildren<Animation>());
        // Dropping the prefab makes a second CreateCharacter call do nothing until another load
        // completes.
        m_LoadedPrefab = null;
        m_LoadOperation = null;
        m_Loaded = true;
        // The new model starts in the current track tint.
        CharacterTint(SingletonMonoBehaviour<TrackTintMgr>.Instance.CurrentTint);
    }

    public Transform GetBone(string pPath)
    {
        return m_Model != null ? m_Model.transform.Find(pPath) : null;
    }

    public void CharacterTint(Color pColor)
    {
        if (m_Model == null)
        {
            return;
        }

        Renderer[] lRenderers = m_Model.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < lRenderers.Length; ++i)
        {
            // Reading .material gives each renderer its own material instance, so the tint does
            // not reach other objects that share the material.
            lRenderers[i].material.color = pColor;
        }
    }

    public void Begin_Twitch(TwitchInfo pInfo)
    {
        // Any running twitch loop stops first, so at most one runs at a time; null or empty info
        // only stops twitching.
        End_Twitch();
        if (pInfo != null && pInfo.m_Animations != null && pInfo.m_Animations.Length > 0)
        {
            m_TwitchRoutine = StartCoroutine(TwitchRoutine(pInfo));
        }
    }

    public void End_Twitch()
    {
        if (m_TwitchRoutine != null)
        {
            StopCoroutine(m_TwitchRoutine);
            m_TwitchRoutine = null;
        }
    }

    private IEnumerator TwitchRoutine(TwitchInfo pInfo)
    {
        while (true)
        {
            // The float Random.Range includes both ends; the int form used for the animation pick
            // excludes its upper end, so every entry in the array can be chosen.
            yield return new WaitForSeconds(Random.Range(pInfo.m_MinInterval, pInfo.m_MaxInterval));

            m_AnimationManager.PlayAnimationInstant(pInfo.m_Animations[Random.Range(0, pInfo.m_Animations.Length)]);
            if (!string.IsNullOrEmpty(pInfo.m_IdleAnimation))
            {
                m_AnimationManager.PlayAnimationQueued(pInfo.m_IdleAnimation);
            }
        }
    }

    public void OnDestroy()
    {
        // The unload is skipped when no item was ever asked for or when no manager instance
        // exists.
        if (!string.IsNullOrEmpty(m_CurrentItemName) && SingletonMonoBehaviour<AssetBundleManager>.Instance != null)
        {
            SingletonMonoBehaviour<AssetBundleManager>.Instance.UnloadAssetBundle(m_CurrentItemName);
        }
    }
}
