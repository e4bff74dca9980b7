/*
 * Keeps the game trolley and the shared trolley settings. BootTrolley makes the trolley from its
 * prefab under the runner's character anchor, then it and LoadTrolley load the trolley named in
 * the user's Outfit_Trolley setting. Tint changes from TrackTintMgr, subscribed to in Start, reach
 * the game trolley once it exists. InitUITrolley builds a separate trolley on each call.
 */
using System;
using UnityEngine;

/// <summary>
/// Owns the game trolley that rides under the runner's character and the preview trolleys of the
/// outfit screen, and the shared trolley settings.
/// </summary>
public class TrolleyManager : SingletonMonoBehaviour<TrolleyManager>
{
    [Serializable]
    public class RotationScriptDetail
    {
        public string m_Trolley;
        public string m_Path;
        public Vector3 m_RotateSpeed;
    }

    public AnimationCurve m_TrolleyHandleCurve = new AnimationCurve();
    public Texture EnviromentCubemap;
    public RotationScriptDetail[] RotationScriptDetails = new RotationScriptDetail[0];

    [SerializeField]
    private TrolleyGame m_TrolleyPrefab;
    [SerializeField]
    private string m_DefaultTrolley = "basic_cart";

    private TrolleyGame m_TrolleyHandler;

    public TrolleyGame TrolleyHandler
    {
        get { return m_TrolleyHandler; }
    }

    public string CurrentTrolleyName
    {
        get
        {
            string lName;
            // The default is used both when the setting is absent and when it is stored empty.
            if (!SingletonMonoBehaviour<User>.Instance.GetSetting("Outfit_Trolley", out lName) || string.IsNullOrEmpty(lName))
            {
                lName = m_DefaultTrolley;
            }
            return lName;
        }
    }

    public void Start()
    {
        // Tints raised before the game trolley exists are ignored, so the trolley gets only the
        // changes that come after it is made.
        SingletonMonoBehaviour<TrackTintMgr>.Instance.OnTintChanged += OnTintChanged;
    }

    private void OnTintChanged(Color pColor)
    {
        if (m_TrolleyHandler != null)
        {
            m_TrolleyHandler.TrolleyTint(pColor);
        }
    }

    /// <summary>
    /// Creates the game trolley under the runner's character anchor and loads the saved trolley.
    /// </summary>
    public void BootTrolley()
    {
        // A second call keeps the existing trolley and only reloads the saved one.
        if (m_TrolleyHandler == null)
        {
            m_TrolleyHandler = Instantiate(m_TrolleyPrefab) as TrolleyGame;
            Generic.ObjectAttach(m_TrolleyHandler.transform, SingletonMonoBehaviour<MiderelController>.Instance.m_CharacterAnchor);
            m_TrolleyHandler.gameObject.SetActive(true);
        }
        LoadTrolley(null);
    }

    public void LoadTrolley(TrolleyBase.TrolleyCallback pCallback)
    {
        if (m_TrolleyHandler != null)
        {
            m_TrolleyHandler.ChangeTrolley(CurrentTrolleyName, pCallback);
        }
    }

    public TrolleyBase InitUITrolley(string pName, TrolleyBase.TrolleyCallback pCallback)
    {
        // Each call makes a new object that the caller owns, and nothing here keeps or destroys
        // it.
        TrolleyBase lTrolley = new GameObject("UITrolley").AddComponent<TrolleyBase>();
        lTrolley.ChangeTrolley(pName, pCallback);
        return lTrolley;
    }
}
