/*
 * Generic singleton loading screen that shows a hint on start, borrows a splash texture while
 * visible, and drives a progress bar. Callers reset with ResetLoadingProgress, then feed values
 * through SetLoadingProgress, and Update pushes the stored value to the bar each frame while the
 * screen is active. The texture requested in ShowMenu is handed back in HideMenu, so the two calls
 * must stay paired.
 */
using UnityEngine;

public class LoadingScreenBase<T> : UISingletonScreen<T> where T : UIScreen
{
    [HeaderAttribute("-Setup-")]
    [SerializeField] ClippedProgressBar progressBar;

    [SerializeField] protected UILabel m_HintLabel;

    protected float m_LastLoadProgress;
    protected float m_CurrentLoadProgress;

    [SerializeField] protected UITexture m_SplashTexture;

    public override void Awake()
    {
        base.Awake();
    }


    public override void Start()
    {
        base.Start();

        if (m_HintLabel != null)
            m_HintLabel.text = SingletonMonoBehaviour<HintManager>.Instance.GetHint();
    }

    protected override void BackButton()
    {
        MoonBug.Log("Back Button disabled for loading screens", Application.isEditor);
    }

    public override void ShowMenu()
    {
        base.ShowMenu();
        m_SplashTexture.mainTexture = SplashTextureManager.Instance.RequestTexture();
    }

    public virtual void Update()
    {
        if (IsScreenActive)
        {
            progressBar.SetValue(m_CurrentLoadProgress, 0f);
        }

    }

    public override void HideMenu()
    {
        SplashTextureManager.Instance.ReturnTexture(m_SplashTexture.mainTexture);

        base.HideMenu();

        m_SplashTexture.mainTexture = null;
    }

    public void ResetLoadingProgress()
    {
        m_LastLoadProgress = 0f;
        m_CurrentLoadProgress = 0f;

        progressBar.SetValue(0f, 0f);
        progressBar.ForceAnimationEnd();
    }

    public void SetLoadingProgress(float value)
    {
        m_LastLoadProgress = value;
        // Keeps the bar from moving backwards: with the bar at 0.6 and an input of 0.4, the target
        // stays 0.6.
        m_CurrentLoadProgress = Mathf.Max(value, progressBar.value);
    }

    protected override string m_ScreenName { get { return name; } }
}
