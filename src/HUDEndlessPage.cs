/*
 * Runs the endless-run HUD. It keeps the run's score, coins and boost coins and mirrors them onto
 * labels. It also shows pooled pickup timer bars, a distance popup, a friend-chase widget and boss
 * segments. Initialise builds the two bar pools and registers OnPickupStateChanged with the
 * PickupManager, so it must run before pickup events arrive. Coins reach the score through
 * AddCoins and then AddScoreMultiplier, which applies the controller's current multiplier, while
 * AddScore adds raw points. Both paths feed metrics and missions. Visibility of the main columns
 * is gated by m_ShowMainHud, which stays false from intro start until a delayed invoke sets it.
 */
using UnityEngine;
using EvneDor.MiderelTrollRace2;
using System.Collections.Generic;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class HUDEndlessPage : UISingletonScreen<HUDEndlessPage>
{
    [SerializeField]
    public CraftedPickupHud m_CraftingHud;
    public UIGrid m_leftGrid;
    public UIGrid m_rightGrid;

    public Transform m_leftUI;
    public Transform m_rightUI;
    public Transform m_centerUI;

    public Transform m_assetPool;
    public PickupBar m_pickupBar;
    public PickupBar m_StartPickupBar;
    public GameObject m_distancePopup;

    public GameObject m_friendChasePrefab;

    public GameObject m_tokenHUDRef;

    public GameObject m_FriendChaseAnchor;
    public GameObject m_GemsAnchor;
    public int tempAnimTest = 0;

    public GameObject m_ScoreUI;
    public GameObject m_ScoreUIBoost;
    public GameObject m_CoinUI;
    public GameObject m_CoinUIMultiplier;

    [HideInInspector]
    public FriendChaser _friendChaser;
    GameObject _friendChaseInstance;

    private UILabel _scoreMultiplier;

    private AssetPool m_PickupBarPool;
    private AssetPool m_StartPickupBarPool;
    private int m_PickupBarCounter = 0;

    protected UIUtil.TimedIntScoreUpdate _scoreMultiplierUpdater = new UIUtil.TimedIntScoreUpdate(3.0f, 0);
    /// <summary>
    /// Per-coin score factor: AddCoins multiplies the raw coin count (not the doubled one) by this
    /// before handing it to AddScoreMultiplier.
    /// </summary>
    public int m_CoinScore = 1;

    /// <summary>
    /// Boost display flags that ShowMenu re-applies, so the boosted or plain score and coin widgets
    /// survive a hide and show; Reset clears them.
    /// </summary>
    bool m_ScoreMultiplier = false;
    bool m_CoinMultiplier = false;

    /// <summary>
    /// Created by ResetMetrics; AddCoins, AddScore and AddScoreMultiplier call Increment on them
    /// unchecked, so ResetMetrics must run before any score or coin is added, while SendMetrics
    /// tolerates null.
    /// </summary>
    MetricStatInt m_MetricCoins;
    MetricStatInt m_MetricScore;

    [SerializeField]
    float m_ShowMainHudDelay = 2f;
    /// <summary>
    /// False from ShowMenuIntroStart until OnIntroCompleteDelayInvoke runs; while false,
    /// ShowHideHUDElements hides all three HUD columns.
    /// </summary>
    bool m_ShowMainHud;

    int m_RandLast = -1;

    /// <summary>
    /// One bar per pickup type; the key lets PickupBarOutComplete find the pool token to return and
    /// stops a second bar being made for the same pickup.
    /// </summary>
    Dictionary<ePickups, AssetToken> m_ActivePickupBars = new Dictionary<ePickups, AssetToken>();

    public int noSkateboardUpsellTimeWindow = 10;
    public int noSkateboardUpsellDoubleTapCount = 2;

    [Header("Boss")]
    public Transform m_BossSegmentTransfrom;

    [Header("Audio")]
    public AudioPoolClip m_distanceIn;
    public AudioPoolClip m_distanceOut;

    bool m_EndlessHudEnabled = true;

    /// <summary>
    /// Run totals held as ObscuredInt from the anti-cheat library; Reset sets all three to zero.
    /// </summary>
    ObscuredInt m_BoostCoins = 0;
    ObscuredInt m_Score = 0;
    ObscuredInt m_Coins = 0;

    public ObscuredInt   BoostCoins
    {
        get { return m_BoostCoins; }
        set { m_BoostCoins = value; }
    }

    public int Score
    {
        get { return m_Score; }
    }

    public int Coins
    {
        get { return m_Coins; }
    }

    protected override string m_ScreenName
    {
        get { return "HUDInternal"; }
    }

    /// <summary>
    /// Returns the chaser's displayable score difference, or -1 when no chaser is set.
    /// </summary>
    public int m_FriendScore
    {
        get
        {
            if (_friendChaser != null)
            {
                return _friendChaser.DisplayableScoreDifference;
            }

            return -1;
        }
    }

    /// <summary>
    /// Clearing m_ShowMainHud before ShowMenu makes ShowHideHUDElements hide the left, center and
    /// right columns during the intro.
    /// </summary>
    public void ShowMenuIntroStart()
    {
        m_ShowMainHud = false;
        m_CraftingHud.OnGameStart();
        ShowMenu();
    }

    /// <summary>
    /// The main HUD appears m_ShowMainHudDelay seconds later (2 by default) through a string-named
    /// Invoke, which HideMenu cancels by the same name.
    /// </summary>
    public void OnIntroCompleted()
    {
        Invoke("OnIntroCompleteDelayInvoke", m_ShowMainHudDelay);
        m_CraftingHud.OnIntroEnd();
    }

    public void OnIntroCompleteDelayInvoke()
    {
        m_ShowMainHud = true;
        ShowHideHUDElements();
    }


    /// <summary>
    /// Rewrites every label and boost widget from stored state before deciding column visibility,
    /// so a re-shown HUD matches the current run; the gems popup is always hidden on show.
    /// </summary>
    public override void ShowMenu()
    {
        base.ShowMenu();
        UpdateScoreMultiplier();
        ScoreBoostUI(m_ScoreMultiplier);
        CoinBoostUI(m_CoinMultiplier);
        UpdateScore();
        UpdateCoins();
        m_GemsAnchor.SetActive(false);

        ShowHideHUDElements();
    }

    /// <summary>
    /// Once the screen has left the stack, the pending intro invoke is cancelled so it can't reveal
    /// the columns later, and a following ShowMenu without ShowMenuIntroStart shows them at once.
    /// </summary>
    public override void HideMenu()
    {
        base.HideMenu();
        FriendChaseHideDone();

        if (UIScreen.IsScreenInStack(this) == false)
        {
            CancelInvoke("OnIntroCompleteDelayInvoke");
            m_ShowMainHud = true;      // by default, this HUD is used after intro cinematic to launch game
        }
    }

    public override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Clears run totals and boost flags and returns all pooled bars; metrics and the multiplier
    /// label are left as they are.
    /// </summary>
    public void Reset()
    {
        m_BoostCoins = 0;
        m_Score = 0;
        m_Coins = 0;
        m_ScoreMultiplier = false;
        m_CoinMultiplier = false;
        ReturnAllPickupBars();
    }

    public void Initialise()
    {
        // Ten regular bars and six start-pickup bars, parked under m_assetPool.
        m_PickupBarPool = new AssetPool(m_pickupBar.gameObject, 10, m_assetPool, false);
        m_StartPickupBarPool = new AssetPool(m_StartPickupBar.gameObject, 6, m_assetPool, false);   // might need to make this a batch asset... not sure if it needs to be completely unique

        m_PickupBarPool.UpdateInstanceCountImmediately();
        m_StartPickupBarPool.UpdateInstanceCountImmediately();
        // Pickup events only reach OnPickupStateChanged after this, and the pools it draws from
        // are built just above, so this order matters.
        SingletonMonoBehaviour<PickupManager>.Instance.AddPickupEventDelegate(OnPickupStateChanged);
    }

    /// <summary>
    /// Detaches the reused distance popup and cancels its pending out sound so it doesn't play
    /// after the run; HideMenu then also hides the friend-chase widget.
    /// </summary>
    internal void EndGame()
    {
        if (_distanceInstance != null)
        {
            CancelInvoke("DistanceOut");
            _distanceInstance.SetActive(false);
            _distanceInstance.transform.parent = null;
        }

        _scoreMultiplierUpdater.Reset();

        HideMenu();
    }

    /// <summary>
    /// While active, each frame feeds the current score, coins and distance to the chaser and the
    /// score to the on-screen chase widget.
    /// </summary>
    public void Update()
    {
        if (IsScreenActive == true)
        {
            if (_friendChaser != null)
            {
                _friendChaser.UpdateProgress(UISingletonScreen<HUDEndlessPage>.Instance.Score, UISingletonScreen<HUDEndlessPage>.Instance.Coins, UiInstance.m_Distance);
            }

            if (_friendChaseInstance != null)
            {
                _friendChaseInstance.GetComponent<FriendChaserController>().SetProgress(UISingletonScreen<HUDEndlessPage>.Instance.Score);
            }
        }
    }

    /// <summary>
    /// With the main HUD allowed, a finished tutorial shows all three columns and builds a new
    /// friend chaser; before that only the right column shows.
    /// </summary>
    private void ShowHideHUDElements()
    {
        if(!m_ShowMainHud)  //Initailly hide
        {
            m_leftUI.gameObject.SetActive(false);
            m_centerUI.gameObject.SetActive(false);
            m_rightUI.gameObject.SetActive(false);
        }
        else
        {
            if (SingletonMonoBehaviour<GameController>.Instance.tutorialComplete)
            {
                m_leftUI.gameObject.SetActive(true);
                m_centerUI.gameObject.SetActive(true);
                m_rightUI.gameObject.SetActive(true);
                // Each call builds a fresh chaser; SetFriendChaser unhooks the previous one.
                InitFriendChaser();
            }
            else
            {
                m_leftUI.gameObject.SetActive(false);
                m_centerUI.gameObject.SetActive(false);
                m_rightUI.gameObject.SetActive(true);
            }
        }
    }

    internal void UpdatePickups()
    {
        m_leftGrid.repositionNow = true;
    }

    /// <summary>
    /// Only enable events act here; bars leave through the PickupBarOutComplete callback given to
    /// each bar. Coin types and BoostStart get no bar, nor does any pickup whose m_Collect is set.
    /// </summary>
    private void OnPickupStateChanged(ePickups pPickup, bool pEnabled)
    {
        if (pEnabled)
        {
            switch (pPickup)
            {
                case ePickups.BoostStart:
                case ePickups.Coin:
                case ePickups.CoinBag:
                case ePickups.CointRing:
                    break;              // do nothing for these... we don't want UI for them
                default:
                    if (SingletonMonoBehaviour<PickupManager>.Instance.GetPickup(pPickup).m_Collect == false)
                    CreatePickupBar(pPickup);  // create a pick up icon on the HUD indicating the status of it
                    break;
            }
        }
    }

    /// <summary>
    /// Returns the existing bar if this pickup already has one, so repeated enable events don't
    /// stack bars. An active handler is needed to drive the bar's timer; without one it logs and
    /// returns null. Handlers whose Tag starts with "Pickup_Start_" draw from the start-bar pool,
    /// all others from the regular pool.
    /// </summary>
    PickupBar CreatePickupBar(ePickups lPickup)
    {
        AssetToken lToken = null;

        // check if we already have the pickup bar... which we shouldn't need to but for some reason we do
        if (m_ActivePickupBars.TryGetValue(lPickup, out lToken))
        {
            return lToken.GetCachedComponent<PickupBar>();
        }

        PickupManager.PickupHandler lPickupHandler = SingletonMonoBehaviour<PickupManager>.Instance.GetActivePickupHandler(lPickup); // get the active pickup handler so we can see what type it is to setup it's timer
        if (lPickupHandler == null)
        {
            MoonBug.LogError("Expected PickupHandler to be active for pickup:" + lPickup, UnityEngine.Application.isEditor);
            return null;
        }

        if (lPickupHandler.Tag.StartsWith("Pickup_Start_"))
        {
            lToken = m_StartPickupBarPool.Take();          // this sucks... but we need it until unity integrates multiple resources into batches... then we don't need it
        }
        else
        {
            lToken = m_PickupBarPool.Take();
        }

        m_ActivePickupBars.Add(lPickup, lToken);
        PickupBar lPickupBar = lToken.GetCachedComponent<PickupBar>();

        lPickupBar.Initialise(lPickupHandler, PickupBarOutComplete);
        // Gives each bar a unique zero-padded name in creation order; the thirteenth bar created
        // is named "0012".
        lPickupBar.name = (m_PickupBarCounter++).ToString("D4");

        // Parented under the left grid and flagged for reposition before activation, so it appears
        // already in place.
        Generic.ObjectAttach(lToken.assetGameObject.transform, m_leftGrid.transform);
        m_leftGrid.repositionNow = true;

        lToken.assetGameObject.SetActive(true);
        return lPickupBar;
    }

    /// <summary>
    /// Called when a bar's exit finishes: returns its token to the pool and frees the pickup slot
    /// so a later enable can create a new bar; a missing entry is only logged.
    /// </summary>
    public void PickupBarOutComplete(PickupBar lPickupBar)
    {
        AssetToken lToken;
        if (m_ActivePickupBars.TryGetValue(lPickupBar.Pickup, out lToken))
        {
            lToken.Return();
            m_ActivePickupBars.Remove(lPickupBar.Pickup);
            m_leftGrid.repositionNow = true;
        }
        else
        {
            MoonBug.LogError("Expected finished pickupbar to not have already returned its asset token:" + lPickupBar.Pickup, UnityEngine.Application.isEditor);
        }
    }

    /// <summary>
    /// Tokens are returned inside the loop and the map is cleared afterwards, because a dictionary
    /// can't be modified while it is being enumerated.
    /// </summary>
    public void ReturnAllPickupBars()
    {
        foreach (var lActiveBar in m_ActivePickupBars)
        {
            lActiveBar.Value.Return();
        }
        m_ActivePickupBars.Clear();
        m_leftGrid.repositionNow = true;
    }

    GameObject _distanceInstance;
    /// <summary>
    /// Reuses one popup instance across calls. The text uses the localised "X_Metres" format with
    /// the distance truncated to whole metres, so 512.8 becomes 512.
    /// </summary>
    internal void ShowDistance(float lDistance)
    {
        // only should every happen during played... not for distance pickup !!
        if (_distanceInstance == null)
        {
            _distanceInstance = Instantiate(m_distancePopup) as GameObject;
        }

        UILabel lMetresText = _distanceInstance.transform.FindInChildren("Label").GetComponent<UILabel>();
        lMetresText.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("X_Metres"), (int)lDistance);

        TweenPosition[] lTweenAnims = _distanceInstance.transform.GetChild(0).GetComponents<TweenPosition>();
        // Hooks the last TweenPosition on the first child, so the popup hides and detaches when
        // its final tween ends.
        lTweenAnims[lTweenAnims.Length - 1].AddOnFinished(DistanceAnimFinished);

        Generic.ObjectAttach(_distanceInstance.transform, m_rightGrid.transform);

        _distanceInstance.SetActive(true);
        m_rightGrid.repositionNow = true;

        m_distanceIn.PlayClip(null);

        // The out sound plays 2 seconds after the in sound; EndGame cancels it by this name.
        Invoke("DistanceOut", 2.0f);
    }

    void DistanceOut()
    {
        m_distanceOut.PlayClip(null);
    }


    void DistanceAnimFinished()
    {
        _distanceInstance.SetActive(false);
        _distanceInstance.transform.parent = null;
    }

    // Friend Chaser Logic
    void InitFriendChaser()
    {    
        // Uses a challenge-specific chaser when a friend challenge is active, otherwise a plain
        // one, then primes it with zero score, coins and distance.
        FriendChaser lDefaultChaser = null;

        if (SingletonMonoBehaviour<ChallengeManager>.Instance.ActiveFriendChallenge != null)
        {
            lDefaultChaser = new FriendChallengeChaser(SingletonMonoBehaviour<ChallengeManager>.Instance.ActiveFriendChallenge);
        }
        else
        {
            lDefaultChaser = new FriendChaser();
        }

        SetFriendChaser(lDefaultChaser);
        _friendChaser.UpdateProgress(0, 0, 0);
    }
 
    /// <summary>
    /// Moves the show and hide subscriptions from the old chaser to the new one, so only the
    /// current chaser drives the widget; passing null just detaches.
    /// </summary>
    public void SetFriendChaser(FriendChaser lNewChaser)
    {
        if (_friendChaser != null)
        {
            _friendChaser.OnShouldHideFriendChase -= FriendChaseHideCallback;
            _friendChaser.OnShouldShowFriendChase -= FriendChaseShowCallback;
            _friendChaser = null;
        }

        _friendChaser = lNewChaser;

        if (_friendChaser != null)
        {
            _friendChaser.OnShouldHideFriendChase += FriendChaseHideCallback;
            _friendChaser.OnShouldShowFriendChase += FriendChaseShowCallback;
        }
    }

    /// <summary>
    /// Replaces any existing widget with a fresh inactive instance initialised with the friend's
    /// score and ours. It is attached and shown only when the profile picture load calls
    /// FriendChaseShowReadyCallback.
    /// </summary>
    public void FriendChaseShowCallback(EvneDor.MiderelTrollRace2.FriendChase.FriendChaseScore lFriendChaseScore)
    {
        MoonBug.Log("TEST - FriendChaseShowCallback", false);

        if (_friendChaseInstance != null)
        {
            DestroyImmediate(_friendChaseInstance);
            _friendChaseInstance = null;
        }

        _friendChaseInstance = Instantiate(m_friendChasePrefab) as GameObject;
        FriendChaserController _controller = _friendChaseInstance.GetComponent<FriendChaserController>();
        _friendChaseInstance.gameObject.SetActive(false);
        _controller.Init(lFriendChaseScore.Score, (int)m_Score);

        StartCoroutine(FacebookLoginManager.LoadSocialNetworkProfilePictureAsync(lFriendChaseScore.ImageUrl, _controller.texture, FriendChaseShowReadyCallback, "HUDEndlessPage"));
    }

    /// <summary>
    /// Relies on the instance that FriendChaseShowCallback created before starting the picture
    /// load.
    /// </summary>
    public void FriendChaseShowReadyCallback()
    {
        MoonBug.Log("TEST - FriendChaseShowReadyCallback", false);
        Generic.ObjectAttach(_friendChaseInstance.transform, m_FriendChaseAnchor.transform);
        _friendChaseInstance.gameObject.SetActive(true);
    }

    /// <summary>
    /// Plays the slide-in tween backwards and finishes in FriendChaseHideDone; does nothing when no
    /// widget exists.
    /// </summary>
    public void FriendChaseHideCallback()
    {
        if (_friendChaseInstance == null)
        {
            return;
        }

        Transform trans = _friendChaseInstance.transform.FindChild("Transform");
        TweenPosition tweenAnim = trans.GetComponent<TweenPosition>();

        tweenAnim.PlayReverse();
        tweenAnim.AddOnFinished(FriendChaseHideDone);
    }

    /// <summary>
    /// Also called from HideMenu. It deactivates and detaches the widget and unhooks itself from
    /// the tween so later plays don't re-trigger it. It also deletes the loaded profile texture;
    /// the instance itself is kept until the next show destroys it.
    /// </summary>
    private void FriendChaseHideDone()
    {
        if (_friendChaseInstance != null)
        {
            _friendChaseInstance.gameObject.SetActive(false);
            _friendChaseInstance.transform.parent = null;

            Transform trans = _friendChaseInstance.transform.FindChild("Transform");
            TweenPosition tweenAnim = trans.GetComponent<TweenPosition>();
            tweenAnim.RemoveOnFinished(new EventDelegate(FriendChaseHideDone));

            FriendChaserController _controller = _friendChaseInstance.GetComponent<FriendChaserController>();
            if(_controller != null)
            {
                FacebookLoginManager.DeleteProfielPicture(_controller.texture);
            }
        }
    }

    public void TutorialComplete()
    {
        ShowHideHUDElements();
    }

    /// <summary>
    /// Looks the label up once and caches it, then shows the controller's current multiplier
    /// prefixed with "x", for example "x3".
    /// </summary>
    public void UpdateScoreMultiplier()
    {
        if (_scoreMultiplier == null)
        {
            _scoreMultiplier = GetLabel("ManagedLabel ScoreMultiplier");
        }

        _scoreMultiplier.text = "x" + SingletonMonoBehaviour<MiderelController>.Instance.CurrentScoreMultiplier;
    }

    /// <summary>
    /// Zero or negative amounts are ignored, so the multiplier can't be lowered here.
    /// </summary>
    public void AddToScoreMultiplier(int lScoreMultiplier)
    {
        if (lScoreMultiplier > 0)
        {
            SingletonMonoBehaviour<MiderelController>.Instance.IncrementSessionScoreMultiplier(lScoreMultiplier);
            UpdateScoreMultiplier();
        }
    }

    public void ButtonPause()
    {
        UISingletonScreen<PauseMenu>.Instance.ShowMenu();
    }

    protected override void BackButton()
    {
        ButtonPause();
    }

    /// <summary>
    /// With the double-gem purchase the amount is doubled (5 becomes 10) before it is added to the
    /// stored currency; the label shows the new total returned by that increment.
    /// </summary>
    public void AddGems(int lGems)
    {
        if (UiInstance.DoubleGemIAP == true)
            lGems += lGems;

        GetLabel("ManagedLabel HUDDiamonds").text = SingletonMonoBehaviour<User>.Instance.IncrementSettingCloud("Currency_Gems", lGems).ToString();
        m_GemsAnchor.SetActive(true);
    }

    public void GemsEnd_Callback()
    {
        m_GemsAnchor.SetActive(false);
    }

    /// <summary>
    /// lCoinValue is 2 under the coin-multiplier pickup, else 1. For 3 coins with the multiplier, 6
    /// goes to m_Coins, to boost coins under Trollcopter and to the coin metric, but 3 goes to the
    /// coin missions. The score gets 3 × m_CoinScore, which AddScoreMultiplier multiplies again.
    /// </summary>
    public void AddCoins(int lCoins)
    {
        int lCoinValue = 1;

        if (SingletonMonoBehaviour<PickupManager>.Instance.CoinMultipler == true) lCoinValue++;

        // Checked before adding, so it fires on the run's first coin pickup, while m_Coins is
        // still 0.
        if (m_Coins == 0)
        {
            SingletonMonoBehaviour<MissionManager>.Instance.FailNoGoldRun();
        }

        m_Coins += lCoins * lCoinValue;

        if (SingletonMonoBehaviour<PickupManager>.Instance.Trollcopter == true)
        {
            m_BoostCoins += lCoins * lCoinValue;
        }

        SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_collectCoins, lCoins);

        // check if mission has a magnet coin requirement
        if (SingletonMonoBehaviour<PickupManager>.Instance.Magnet == true)
        {
            SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_coinMagnet, lCoins);
        }

        m_MetricCoins.Increment(lCoins * lCoinValue);

        int lMultiplier = 1;
        lCoins *= m_CoinScore;
        AddScoreMultiplier(lCoins * lMultiplier);

        UpdateCoins();
    }

    /// <summary>
    /// Clamped at zero; metrics, missions and boost coins are unchanged.
    /// </summary>
    public void RemoveCoins(int lCoins)
    {
        m_Coins -= lCoins;

        if(m_Coins < 0)
        {
            m_Coins = 0;
        }

        UpdateCoins();
    }

    /// <summary>
    /// Applies the controller's current multiplier: 10 points at x3 adds 30 to the score, metrics
    /// and missions. AddScore below adds points unmultiplied.
    /// </summary>
    public void AddScoreMultiplier(int lScore)
    {
        int lMultiplier = SingletonMonoBehaviour<MiderelController>.Instance.CurrentScoreMultiplier;

        lScore *= lMultiplier;

        m_Score += lScore;

        m_MetricScore.Increment(lScore);

        SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_collectPoints, lScore);

        UpdateScore();
    }

    public void AddScore(int lScore)
    {
        m_Score += lScore;

        m_MetricScore.Increment(lScore);

        // update mission score
        SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_collectPoints, lScore);

        UpdateScore();
    }

    /// <summary>
    /// Writes both the plain and the boost labels, so whichever widget ScoreBoostUI shows is
    /// current.
    /// </summary>
    void UpdateScore()
    {
        GetLabel("ManagedLabel HUDScore").text = m_Score.ToString();
        GetLabel("ManagedLabel HUDScoreBoost").text = m_Score.ToString();
    }

    void UpdateCoins()
    {
        GetLabel("ManagedLabel HUDCoins").text = m_Coins.ToString();
        GetLabel("ManagedLabel HUDCoinsBooster").text = m_Coins.ToString();
    }

    /// <summary>
    /// Spreads the first lSegmentCount children evenly around a circle in negative Z steps: with 4
    /// segments they sit at 0, -90, -180 and -270 degrees. Extra children are hidden. A count of 0
    /// makes the offset infinite, but then no child is shown.
    /// </summary>
    public void BossUISegments(int lSegmentCount)
    {
        Transform lSegment = null;

        float lOffset = 360.0f / lSegmentCount;
        float lZangle = 0;
        for (int i = 0; i < m_BossSegmentTransfrom.childCount; i++)
        {
            lSegment = m_BossSegmentTransfrom.GetChild(i);

            if (i < lSegmentCount)
            {
                lSegment.localRotation = Quaternion.Euler(0, 0, lZangle);
                lZangle -= lOffset;
                lSegment.gameObject.SetActive(true);
            }
            else
            {
                lSegment.gameObject.SetActive(false);
            }
        }
    }

    public void BossUI(bool lActive)
    {
        UI.Instance.DisplayPanel("Boss", lActive);
    }

    public void PickupUI(bool lActive)
    {
        m_leftGrid.gameObject.SetActive(lActive);
        if (lActive) UpdatePickups();
    }

    public void FriendChaseUI(bool lActive)
    {
        m_FriendChaseAnchor.SetActive(lActive);
    }

    /// <summary>
    /// The boosted and plain widgets are kept mutually exclusive.
    /// </summary>
    public void ScoreBoostUI(bool lState)
    {
        m_ScoreUIBoost.SetActive(lState);
        m_ScoreUI.SetActive(!lState);
    }

    public void CoinBoostUI(bool lState)
    {
        m_CoinUIMultiplier.SetActive(lState);
        m_CoinUI.SetActive(!lState);
    }

    /// <summary>
    /// Adds 2 to the session score multiplier and switches to the boosted score widget; each call
    /// adds 2 again.
    /// </summary>
    public void ActivateScoreBoost()
    {
        AddToScoreMultiplier(2);
        m_ScoreMultiplier = true;
        ScoreBoostUI(m_ScoreMultiplier);
    }

    public void ActivateCoinMultiplier(bool lState)
    {
        m_CoinMultiplier = lState;
        CoinBoostUI(m_CoinMultiplier);
    }

    /// <summary>
    /// Fresh counters for a run; SendMetrics later writes them into the caller's dictionary.
    /// </summary>
    public void ResetMetrics()
    {
        m_MetricCoins = new MetricStatInt("Coins");
        m_MetricScore = new MetricStatInt("Score");
    }

    public void SendMetrics(Dictionary<string, string> lMetrics)
    {
        if (m_MetricCoins != null)
        {
            m_MetricCoins.Metric(lMetrics);
        }

        if (m_MetricScore != null)
        {
            m_MetricScore.Metric(lMetrics);
        }
    }

    /// <summary>
    /// Disables player control before setting up the purchase tutorial UI.
    /// </summary>
    public void LockControls()
    {
        SingletonMonoBehaviour<MiderelController>.Instance.ControlState = MiderelController.EMiderelControlState.Disabled;
        UISingletonScreen<PurchaseTutorial>.Instance.SetupTutorialUI();
    }
}
