using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using EvneDor;
using EvneDor.Store.Core;
using CurrencyPackage = EvneDor.MiderelTrollRace2.StoreItems.CurrencyPackage;
using BrivaRo.Store;
using BrivaRo.FFBundleManager;

//=============================================================================
//
//  Description : Handles character geneary Customisatons and modifers
//
//=============================================================================
public partial class Character : UISingletonScreen<Character>
{
    //-------------------------------------------------------------------------
    //	Members/Variable spaces
    //-------------------------------------------------------------------------

    private enum eCustomisationPanels
    {
        Trolley,
        Outfit,
        Boost,
        None
    }

    private enum eTransition
    {
        Wait,
        Opening,
        Open,
        Closeing,
        Close,
    }

    //-------------------------------------------------------------------------

    // Outfit
    [Header( "~ Outfit ~" )]
    public Vector2 m_OutfitFocalPosition    = Vector2.zero;
    public int m_OutfitCellWidth = 132;
    // Trolley
    [Header( "~ Trolley ~" )]
    public Vector2 m_TrolleyFocalPosition = Vector2.zero;
    public int m_TrolleyCellWidth = 132;

    // Items
    [Header( "~ Items ~" )]
    public Transform m_ItemGrid;
    public GameObject[] m_ItemPenels;

    // Outfit
    public float m_OutfitHeight;
    public float m_OutfitFocalRotation;
    public GameObject m_OutfitPlinth;
    public Transform m_OutfitPlinthTransform;
    public GameObject m_OutfitHilight;
    public TwitchInfo m_TwitchInfo;

    // Trolley
    public float m_TrolleyHeight;
    public GameObject m_TrolleyPlinth;
    public Transform m_TrolleyPlinthTransform;
    public GameObject m_TrolleyHilight;

    // Power
    public GameObject m_ScreenEffectControl;
    public UISlider m_ScreenEffectSlider;

    // Curtain
    [Header( "~ Curtain ~" )]
    public Material m_Curtain;
    public AnimationCurve m_CurtainTween;
    public float m_CurtainTime = 1f;
    // Boost
    [Header( "~ Boost ~" )]
    public GameObject m_BoostHilight;
    public UITable m_BoostTable;

    // Shader
    [Header( "~ Shader ~" )]
    public Shader m_ItemOwnedShader;
    public Shader m_ItemUnOwnedShader;

    // Audio
    [Header( "~ Audio ~" )]
    public AudioPoolClip m_CoinPurchase;
    public AudioPoolClip m_GemPurchase;
    public AudioPoolClip m_SpinAudio;
    public AudioPoolClip m_CurtainAudio;

	// Tokens
	[Header("~ Tokens ~")]
	[SerializeField]
	private TokenTutorial m_TokenTutorialPopup;

	private delegate void CurtainCallback();

    private StoreItem m_PreviousItem = null;
    private StoreItem m_CurrentItem = null;
    private Transform m_ThumbnailTransformOutfit = null;
    private Transform m_StartTransform = null;
    private Transform m_ThumbnailTransform = null;
	private bool m_TutorialPush = false;

    private float m_DragTime = 0;

    private eCustomisationPanels m_CurrentScreenType = eCustomisationPanels.None;
    private eCustomisationPanels m_ItemOverrideType = eCustomisationPanels.None;
    private string m_ItemOverride = String.Empty;

    private BoxCollider2D m_Collider;

    private string m_DefaultIdle = "FrontEnd_Idle";

    private Vector3 m_Rotation = Vector3.zero;
    private Vector3 m_OldRotation = Vector3.zero;
    private Vector3 m_RotationOffset = Vector3.zero;
    private Vector2 m_MaterialOffset = Vector2.zero;

    private TrolleyBase m_Trolley = null;
    private CharacterHandler m_Character = null;

    private float m_Clicker = 0;

    protected override string m_ScreenName { get { return "CharacterUpdate"; } }

    private float m_Magnitude = 0f;
    private bool m_Drag = false;
    private float m_CurtainTweenTime = 0;
    private eTransition m_Transition = eTransition.Wait;
    private CurtainCallback m_CurtainCallback = null;
    private GameObject m_OldCharacter = null;
    private int Debug_FunctionIndex;

    //-------------------------------------------------------------------------
    //	Member Methods
    //-------------------------------------------------------------------------

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public override void Start()
    {
        base.Start();

		// Allow all the token source keys to be set
		foreach (Tokens.eTokenSource eTokenType in System.Enum.GetValues(typeof(Tokens.eTokenSource)))
		{
			User.Instance.AddCloudKeyValidation(new FFCloudUser.CloudPref
			{
				m_DataType = typeof(bool),
				m_Key = "TutorialToken_" + eTokenType,
			});
		}
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public override void ShowMenu()
    {
        Init();

        base.ShowMenu();
        m_Collider = GetComponent<BoxCollider2D>();
        m_Collider.enabled = true;
        ResetCurtains( false );
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void Debug_ClearCache()
    {
        Caching.CleanCache();
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public override void ShowMenu_InvokeNextFrame()
    {
        SetupRadialMenus();

        // Delay our next grid item 
        Invoke( "Item_Invoke" , 0.4f );

    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public override void HideMenu()
    {
        CancelInvoke();
        Generic.DestroyChildren( m_ItemGrid );
        Generic.DestroyChildren( m_BoostTable.transform );

        MiderelController.Instance.m_MiderelTransform.localRotation = Quaternion.identity;
        m_OutfitPlinth.SetActive( false );
        m_TrolleyPlinth.SetActive( false );
        m_Collider.enabled = false;

        m_CurtainCallback = null;
        UiInstance.DisplayPanel( "DownloadDifficulty" , false );

        DisplayPower( null , false );

        base.HideMenu();

    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void ExitMenu()
    {
        CancelInvoke();
        SaveItem();
        
        AssetBundleManager.Instance.CancelAllInQueue( (int)LoadPriorityQueue.GameMenus );
        CharacterManager.Instance.ResetCharacter( null );
        TrolleyManager.Instance.LoadTrolley( null );
        CharacterManager.Instance.CreateOppositeCharacter( eAvatar.None, null );
        CharacterManager.Instance.StopDisplayWindow();

        DestroyOldCharacter();
        DestroyCharacter();
        DestroyTrolley();

        if ( string.IsNullOrEmpty( CutsceneManager.Instance.CurrentCutscene ) )
        {
            CutsceneManager.Instance.PlayCutscene( "Frontend" );
        }

        this.InvokeFrameFF( "HideMenu_Invoke" , 2 );
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void HideMenu_Invoke()
    {
        HideMenu();
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void Home_TabCallback()
    {
        ExitMenu();
    }

    // Back leaves the screen as the home tab does.
    protected override void BackButton()
    {
        ExitMenu();
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void ShowTrolleyScreen()
    {
        m_CurrentScreenType = eCustomisationPanels.Trolley;
        ShowMenu();
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void ShowOutfitScreen()
    {
        m_CurrentScreenType = eCustomisationPanels.Outfit;
        ShowMenu();
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void ShowBoostScreen()
    {
        m_CurrentScreenType = eCustomisationPanels.Boost;
        ShowMenu();
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void ShowTrolley_Callback()
    {
        ChangeTab( eCustomisationPanels.Trolley );
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void ShowOutfit_Callback()
    {
        ChangeTab( eCustomisationPanels.Outfit );
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void ShowBoost_Callback()
    {
        ChangeTab( eCustomisationPanels.Boost );
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : eCustomisationPanels lPanel
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void ChangeTab( eCustomisationPanels lPanel )
    {
        if ( m_CurrentScreenType != lPanel )
        {
            CancelInvoke();
            SaveItem();
            CharacterManager.Instance.StopDisplayWindow();

            DisplayPower( null , false );

            UiInstance.DisplayPanel( "DownloadDifficulty" , false );

            switch ( m_CurrentScreenType )
            {
                case eCustomisationPanels.Outfit:
                {
                    DestroyCharacter();
                }
                break;

                case eCustomisationPanels.Trolley:
                {
                    DestroyTrolley();
                }
                break;

                case eCustomisationPanels.Boost:
                {
                }
                break;
            }

            m_CurrentScreenType = lPanel;
            m_ScreenEffectControl.SetActive( false );

            switch ( m_CurrentScreenType )
            {
                case eCustomisationPanels.Outfit:
                {
                    ResetCurtains( false );
                }
                break;

                case eCustomisationPanels.Trolley:
                {
                    ResetCurtains( false );
                }
                break;

                case eCustomisationPanels.Boost:
                {
                }
                break;
            }
            this.InvokeFrameFF( "ShowMenu_InvokeNextFrame" , 1 );
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void DestroyCharacter()
    {
        if ( m_Character != null )
        {
            Destroy( m_Character.gameObject );
            m_Character = null;
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void DestroyTrolley()
    {
        if ( m_Trolley != null )
        {
            Destroy( m_Trolley.gameObject );
            m_Trolley = null;
        }
    }
   
    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void Item_Invoke()
    {
        // Somthing went wrong we do not have the correct items
        if ( m_CurrentScreenType != eCustomisationPanels.Boost
            && m_CurrentItem == null )
        {
            // Skip this frame
            this.InvokeFrameFF( "ShowMenu_InvokeNextFrame" , 1 );
            return;
        }

        m_DragTime = 0f;

        m_Rotation = Vector3.zero;

        switch ( m_CurrentScreenType )
        {
            case eCustomisationPanels.Outfit:
            {
                m_RotationOffset.y = 0;

                m_Character = CharacterManager.Instance.InitUICharacter( m_CurrentItem.Name , CharacterInitCallback );
                CharacterManager.Instance.SetupDisplayWindow( m_OutfitFocalPosition , m_Character.transform );
                m_OutfitPlinth.SetActive( true );
                m_OutfitPlinthTransform.localRotation = Quaternion.Euler( m_Rotation );
            }
            break;

            case eCustomisationPanels.Trolley:
            {
                m_RotationOffset.y = 0;

                m_Trolley = TrolleyManager.Instance.InitUITrolley( m_CurrentItem.Name , TrolleyInitCallback );
                CharacterManager.Instance.SetupDisplayWindow( m_TrolleyFocalPosition , m_Trolley.transform );
                m_TrolleyPlinth.SetActive( true );
                m_TrolleyPlinthTransform.localRotation = Quaternion.Euler( m_Rotation );
            }
            break;

            case eCustomisationPanels.Boost:
            {
            }
            break;
        }
    }

    //-------------------------------------------------------------------------
    //	Description : Update
    //              : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void Update()
    {
        if ( UIScreen.TopScreen == this )
        {
            User.Instance.HandleCloudAction();
        }
    }

    //-------------------------------------------------------------------------
    //	Description : Update
    //              : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void LateUpdate()
    {
        if ( IsScreenActive && CharacterManager.Instance.IsCameraWindowActive )
        {
            if ( m_DragTime >= 0f )
            {
                m_DragTime -= Time.deltaTime;
                if ( !m_Drag )
                {
                    m_OldRotation = m_Rotation;
                    m_Magnitude *= 0.8f;
                    m_Rotation.y += m_Magnitude;
                }

                RotationCLicker( m_Rotation.y , m_OldRotation.y );
                if ( m_DragTime <= 0f )
                {
                    m_Rotation.y %= 360;
                }
            }

            switch ( m_CurrentScreenType )
            {
                case eCustomisationPanels.Trolley:
                {
                    if ( m_DragTime <= 0f )
                    {
                        m_Rotation.y += 45.0f * Time.deltaTime;
                    }

                    m_TrolleyPlinthTransform.localRotation = Quaternion.Euler( m_Rotation );
                    TweenCurtain();
                }
                break;

                case eCustomisationPanels.Outfit:
                {
                    if ( m_DragTime <= 0f )
                    {
                        m_Rotation.y = m_Rotation.y * 0.9f;
                    }
                    m_OutfitPlinthTransform.localRotation = Quaternion.Euler( m_Rotation + m_RotationOffset );
                    TweenCurtain();
                }
                break;

                case eCustomisationPanels.Boost:
                {
                }
                break;
            }
        }

        m_Drag = false;
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void RotationCLicker( float lNew , float lOld )
    {
        m_Magnitude = lNew - lOld;
        m_Clicker += Mathf.Abs(m_Magnitude);
        if ( m_Clicker > 10f )
        {
            if ( m_Clicker > 20f )
            {
                m_Clicker = 0;
            }
            else
            {
                m_Clicker -= 10f;
            }
			m_SpinAudio.PlayClip();
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void Screen_PreviewItem( StoreItem lItem )
    {
        StoreFront storeFront = StoreManager.Instance.GetStoreFrontByItemId( lItem.ItemId );
        if ( storeFront != null )
        {
            m_ItemOverrideType = (eCustomisationPanels)Enum.Parse( typeof( eCustomisationPanels ), storeFront.Name, true );
            m_ItemOverride = lItem.Name;

            switch ( m_ItemOverrideType )
            {
                case eCustomisationPanels.Outfit:
                {
                }
                break;

                case eCustomisationPanels.Trolley:
                {
                }
                break;

                case eCustomisationPanels.Boost:
                {
                }
                break;
            }
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void Init()
    {
        if ( StoreManager.Instance.StoreFrontList == null )
        {
            UISingletonScreen<Message>.Instance.DisplaySimpleMessage( LocalisationManager.Instance.GetLocalisation( LocalisationEnum.Error_Title.ToString() ),
                                                                      LocalisationManager.Instance.GetLocalisation( LocalisationEnum.Error_NoStoreData.ToString() ) );
        }

        m_ItemOverrideType = eCustomisationPanels.None;
        m_ItemOverride = String.Empty;
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void SetupRadialMenus()
    {
        UILabel label;

        label = GetLabel( "ManagedLable GearName" );

        string lGearName = String.Empty;
        GetLabel( "ManagedLable GearSubName" ).text = lGearName;

        label.text = lGearName;

        m_OutfitHilight.SetActive( false );
        m_TrolleyHilight.SetActive( false );
        m_BoostHilight.SetActive( false );

        DisplayPanel( "BoostPanel" , false );
        DisplayPanel( "CustomisationPanel" , false );
        DisplayPanel( "Purchase" , false );
        DisplayPanel( "Download" , false );

        m_CurrentItem = null;

        switch ( m_CurrentScreenType )
        {
            case eCustomisationPanels.Outfit:
            {
                m_OutfitHilight.SetActive( true );
                DisplayPanel( "CustomisationPanel" , true );

                m_CurrentItem = SetupRadialMenu(   eCustomisationPanels.Outfit ,
                                                   "Outfit_Outfit" ,
                                                   m_CurrentScreenType.ToString(),
													"Thumbnails/{0}",
                                                   Item_OnFinishCallback ,
                                                   Item_OnCenterCallback ,
                                                   Item_OnDragStartedCallback ,
                                                   Item_OnDragFinisedCallback ,
                                                   m_OutfitCellWidth );
                break;
            }

            case eCustomisationPanels.Trolley:
            {
                m_TrolleyHilight.SetActive( true );
                DisplayPanel( "CustomisationPanel" , true );

                m_CurrentItem = SetupRadialMenu(    eCustomisationPanels.Trolley ,
                                                    "Outfit_Trolley" ,
                                                    m_CurrentScreenType.ToString(),
													"Thumbnails/{0}",
                                                    Item_OnFinishCallback ,
                                                    Item_OnCenterCallback ,
                                                    Item_OnDragStartedCallback ,
                                                    Item_OnDragFinisedCallback ,
                                                    m_TrolleyCellWidth );
                break;
            }

            case eCustomisationPanels.Boost:
            {
                m_BoostHilight.SetActive( true );
                DisplayPanel( "BoostPanel" , true );

                GetLabel( "ManagedLable GearName" ).text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.Boosts.ToString() );
                Generic.DestroyChildren( m_BoostTable.transform );
                ShopBaseSingleton<ShopMain>.Instance.PopulateBoostsTab( m_BoostTable );
                break;
            }
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : string lSettingsPrefix
    //  Returns     : void
    //-------------------------------------------------------------------------
    private StoreItem SetupRadialMenu(  eCustomisationPanels lType ,
                                        string lSettingsPrefix ,
                                        string lCatagory ,
										string lThumbnailPath ,
                                        SpringPanel.OnFinished lOnFinishedCallback ,
                                        UICenterOnChild.OnCenterCallback lOnCenterCallback ,
                                        UIScrollView.OnDragNotification OnDragStartedCallback ,
                                        UIScrollView.OnDragNotification OnDragFinishedCallback ,
                                        int lItemSize )
    {
        string lItemName = String.Empty;
        if ( m_ItemOverrideType == lType
            && !String.IsNullOrEmpty( m_ItemOverride ) )
        {
            lItemName = m_ItemOverride;
        }
        else
        {
            User.Instance.GetSetting( lSettingsPrefix , out lItemName );
        }

        FFGridWrap gridWrap = m_ItemGrid.GetComponent<FFGridWrap>();
        gridWrap.itemSize = lItemSize;

        StoreItem startItem = FillGrid( m_ItemGrid , StoreManager.Instance.GetStoreFront( lCatagory ) , lCatagory , m_ItemPenels[(int)lType], lThumbnailPath, lItemName );
        gridWrap.CenterOnChildCallback( lOnFinishedCallback , lOnCenterCallback );
        gridWrap.DragCallback( OnDragStartedCallback , OnDragFinishedCallback );

        return startItem;
    }

    //-------------------------------------------------------------------------
    //	Description : One panel per shown item of the front, named "<Catagory>_<ItemId>" (see GetStoreItem)
    //  Param       : Transform lGrid, StoreFront lStoreFront, string lCatagory, GameObject lPanelPrefab, string lThumbnailPath, string lItemName
    //  Returns     : StoreItem - the item named lItemName, else the first
    //-------------------------------------------------------------------------
    private StoreItem FillGrid( Transform lGrid , StoreFront lStoreFront , string lCatagory , GameObject lPanelPrefab , string lThumbnailPath , string lItemName )
    {
        Generic.DestroyChildren( lGrid );
        m_ThumbnailTransformOutfit = null;

        if ( lStoreFront == null )
        {
            return null;
        }

        StoreItem lStartItem = null;
        for ( int i = 0 ; i < lStoreFront.Items.Length ; ++i )
        {
            StoreItem lItem = lStoreFront.Items[i];
            if ( !lItem.ItemEnabled || lItem.IsHidden() || !lItem.CheckPerformance() )
            {
                continue;
            }

            GameObject lPanel = Instantiate( lPanelPrefab ) as GameObject;
            lPanel.name = string.Format( "{0}_{1}" , lCatagory , lItem.ItemId );
            Generic.ObjectAttach( lPanel.transform , lGrid );
            Generic.ForceLayer( lPanel , lGrid.gameObject.layer );
            lPanel.SetActive( true );

            // Item_OnCenterCallback clicks the centred panel's badge
            if ( lPanel.GetComponent<BadgeComponent>() == null )
            {
                lPanel.AddComponent<BadgeComponent>();
            }

            bool lOwned = CheckOwned( lItem );
            Transform lChild = lPanel.transform.FindChild( "Tick" );
            if ( lChild != null )
            {
                lChild.gameObject.SetActive( lOwned );
            }

            lChild = lPanel.transform.FindChild( "Label Discount" );
            if ( lChild != null )
            {
                lChild.gameObject.SetActive( !lOwned && lItem.IsDiscounted );
                lChild.GetComponent<UILabel>().text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.CharacterMenu_PercentageOff , Mathf.RoundToInt( lItem.DiscountValue * 100f ) );
            }

            lChild = lPanel.transform.FindChild( "Sprite DailyEvent" );
            if ( lChild != null )
            {
                lChild.gameObject.SetActive( false );
            }

            UITexture lTexture = lPanel.GetComponentInChildren<UITexture>();
            if ( lTexture != null )
            {
                lTexture.mainTexture = Resources.Load<Texture>( string.Format( lThumbnailPath , lItem.Name ) );
                lTexture.shader = lOwned ? m_ItemOwnedShader : m_ItemUnOwnedShader;
            }

            if ( lStartItem == null || lItem.Name == lItemName )
            {
                lStartItem = lItem;
                m_ThumbnailTransformOutfit = lPanel.transform;
            }
        }

        FFGridWrap lGridWrap = lGrid.GetComponent<FFGridWrap>();
        lGridWrap.Init();
        if ( m_ThumbnailTransformOutfit != null )
        {
            lGridWrap.CenterOnChild( m_ThumbnailTransformOutfit );
        }

        return lStartItem;
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private int GetUpgrade( StoreItem lItem )
    {
        if ( lItem.Rewards == null || lItem.Rewards.Length == 0 )
        {
            return 0;
        }

        for ( int i = 0 ; i < lItem.Rewards.Length ; ++i )
        {
            EvneDor.MiderelTrollRace2.StoreItems.GenericUpgrade upgrade
                = lItem.Rewards[i] as EvneDor.MiderelTrollRace2.StoreItems.GenericUpgrade;
            if ( upgrade != null )
            {
                return upgrade.decryptedLevel;
            }
        }

        return 0;
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void Item_OnCenterCallback( GameObject lGo )
    {
        if ( lGo != null 
            && ( m_CurrentScreenType == eCustomisationPanels.Outfit && m_Character != null
            || m_CurrentScreenType == eCustomisationPanels.Trolley && m_Trolley != null ) )
        {
            m_PreviousItem = m_CurrentItem;

            m_CurrentItem = GetStoreItem( lGo.name , m_CurrentScreenType.ToString() );

            //  If were not the same caracter lets update the Info Window
            if ( m_PreviousItem != m_CurrentItem )
            {
                m_ThumbnailTransformOutfit = lGo.transform;

                BadgeComponent numBadge = lGo.GetComponent<BadgeComponent>();
                numBadge.OnClick();

                m_DragTime = 0;
                Invoke( "ChangeItem_Invoke" , m_CurtainTime - m_CurtainTweenTime + 0.01f );
            }
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void Item_OnFinishCallback()
    {
    }

    //-------------------------------------------------------------------------
    //  Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void Item_OnDragStartedCallback()
    {
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void Item_OnDragFinisedCallback()
    {
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void ChangeItem_Invoke()
    {
        m_CurtainCallback = null;
        AssetBundleManager.Instance.CancelAllInQueue( (int)LoadPriorityQueue.GameMenus );
        UiInstance.DisplayPanel( "DownloadDifficulty" , false );

        CancelInvoke( "DownloadTestInvoke" );
        CancelInvoke( "ChangeItem_Invoke" );

        switch ( m_CurrentScreenType )
        {
            case eCustomisationPanels.Outfit:
            {
                bool lActionChange = true;

                // The change character function is not availible if the require pack is not loaded
                if ( AssetBundleManager.Instance.GetLoadedState( m_CurrentItem.Name ) == AssetBundleManager.LoadedState.NotLoaded )
                {
                    CurtainOpen( false );
                }

                // Check if a character animation clip is changing 
                // Optimisation: some models share the same animation clips; to save someone messing up the animation we will change own both idle animations at the same time
                if ( m_CurrentItem.Name.StartsWith( "hugolina" ) )
                {
                    if ( m_Character.CharacterIndex == (int)eAvatar.Miderel )
                    {
                        DestroyOldCharacter();
                        m_OldCharacter = m_Character.gameObject;

                        m_Character = null;
                        m_Character = CharacterManager.Instance.InitUICharacter( m_CurrentItem.Name , CharacterInitCallback );

                        SetupCharacter();
                        lActionChange = false;
                    }
                }
                else if ( m_Character.CharacterIndex == (int)eAvatar.Lina )
                {
                    DestroyOldCharacter();
                    m_OldCharacter = m_Character.gameObject;

                    m_Character = null;
                    m_Character = CharacterManager.Instance.InitUICharacter( m_CurrentItem.Name , CharacterInitCallback );

                    SetupCharacter();
                    lActionChange = false;
                }

                if ( lActionChange )
                {
                    m_Character.ChangeItem( m_CurrentItem.Name , CharacterChangeCallback );
                }

                Invoke( "DownloadTestInvoke" , 1.0f );
                break;
            }

            case eCustomisationPanels.Trolley:
            {
                if ( AssetBundleManager.Instance.GetLoadedState( m_CurrentItem.Name ) == AssetBundleManager.LoadedState.NotLoaded )
                {
                    CurtainOpen( false );
                }

                m_Trolley.ChangeTrolley( m_CurrentItem.Name , TrolleyChangeCallback );
                Invoke( "DownloadTestInvoke" , 1.0f );
                break;
            }
        }

        if ( m_CurrentScreenType != eCustomisationPanels.Boost )
        {
            Item_InfoWindowContent();
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void DownloadTestInvoke()
    {
        if ( m_Character != null && m_Character.Progress == 0 
            || m_Trolley != null && m_Trolley.Progress == 0 )
        {
            UiInstance.DisplayPanel( "DownloadDifficulty" , true );
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void SetupCharacter()
    {
        if ( m_Character != null )
        {
            m_Character.m_AnimationManager.PlayAnimationInstant( m_DefaultIdle );
            m_Character.Begin_Twitch( m_TwitchInfo );
            Generic.ForceLayer( m_Character.gameObject , 19 );
            Generic.ObjectAttach( m_Character.transform , m_OutfitPlinthTransform );

            m_Character.transform.localPosition = new Vector3( 0 , m_OutfitHeight , 0 );
            m_Character.transform.localRotation = Quaternion.Euler( 0 , m_OutfitFocalRotation , 0 );
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void CharacterInitCallback( CharacterHandler lCharacter , bool lSuccess )
    {
        if ( lSuccess )
        {
            if ( m_Character == null )
            {
                m_Character = lCharacter;
            }

            if ( m_Character != null )
            {
                SetupCharacter();
                CharacterCallbackFinish();
            }
        }
        else
        {
            // Our request was incorrect lets reset OR this is cancel error maybe we could do with an error state here
            this.InvokeFrameFF( "ChangeItem_Invoke" , 1 );
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void CharacterChangeCallback( CharacterHandler lCharacter , bool lSuccess )
    {
        if ( lSuccess )
        {
            if ( m_Character == null )
            {
                m_Character = lCharacter;
                SetupCharacter();
            }

            CharacterCallbackFinish();
        }
        else
        {
            // Our request was incorrect lets reset OR this is cancel error maybe we could do with an error state here
            this.InvokeFrameFF( "ChangeItem_Invoke" , 1 );
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void CharacterCallbackFinish()
    {
        if ( m_Transition == eTransition.Close || m_Transition == eTransition.Open )
        {
            CharacterCompleteCallback();
        }
        else
        {
            m_CurtainCallback = CharacterCompleteCallback;
        }

        UiInstance.DisplayPanel( "DownloadDifficulty" , false );
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void CharacterCompleteCallback()
    {
        if ( m_Character != null )
        {
            DestroyOldCharacter();
            m_Character.CreateCharacter( true );
            Item_InfoWindowContent();

            CurtainOpen( true );
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void DestroyOldCharacter()
    {
        if ( m_OldCharacter != null )
        {
            Destroy( m_OldCharacter );
            m_OldCharacter = null;
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void TrolleyInitCallback( TrolleyBase lTrolley , bool lSuccess )
    {
        if ( lSuccess )
        {
            if ( m_Trolley == null )
            {
                m_Trolley = lTrolley;
            }

            if ( m_Trolley != null )
            {
                Generic.ForceLayer( m_Trolley.gameObject , 19 );
                Generic.ObjectAttach( m_Trolley.transform , m_TrolleyPlinthTransform );
                m_Trolley.transform.localPosition = new Vector3( 0 , m_TrolleyHeight , 0 );
                TrolleyCallbackFinish();
            }
        }
        else
        {
            // Our request was incorrect lets reset OR this is cancel error maybe we could do with an error state here
            this.InvokeFrameFF( "ChangeItem_Invoke" , 1 );
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void TrolleyChangeCallback( TrolleyBase lTrolley , bool lSuccess )
    {
        if ( lSuccess )
        {
            if ( m_Trolley == null )
            {
                m_Trolley = lTrolley;
            }

            TrolleyCallbackFinish();
        }
        else
        {
            // Our request was incorrect lets reset OR this is cancel error maybe we could do with an error state here
            this.InvokeFrameFF( "ChangeItem_Invoke" , 1 );
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    void TrolleyCallbackFinish()
    {
        if ( m_Transition == eTransition.Close || m_Transition == eTransition.Open )
        {
            TrolleyCompleteCallback();
        }
        else
        {
            m_CurtainCallback = TrolleyCompleteCallback;
        }

        UiInstance.DisplayPanel( "DownloadDifficulty" , false );
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    void TrolleyCompleteCallback()
    {
        if ( m_Trolley != null )
        {
            m_Trolley.CreateTrolley();
            Item_InfoWindowContent();
            CurtainOpen( true );
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void Item_InfoWindowContent()
    {
        if ( m_CurrentScreenType != eCustomisationPanels.Boost )
        {
            Transform buyTransform = GetButton( "ManagedButton GearBuyUpgrade" ).transform;
            if ( buyTransform != null )
            {
                ClearBuyPannels( buyTransform.parent );

                GetLabel( "ManagedLable GearName" ).text = LocalisationManager.Instance.GetLocalisation( m_CurrentItem.Name );
                GetLabel( "ManagedLable GearSubName" ).text = LocalisationManager.Instance.GetLocalisation( m_CurrentItem.Name + "_sub" );

                // We don't have the require bundles so just show us the download panel
                if ( AssetBundleManager.Instance.GetLoadedState( m_CurrentItem.Name ) == AssetBundleManager.LoadedState.NotLoaded )
                {
                    DisplayPanel( "Download" , true );
                    DisplayPanel( "Purchase" , false );
                }
                else
                {
                    DisplayPanel( "Purchase" , true );
                    DisplayPanel( "Download" , false );

                    SetButtonDetails( buyTransform , m_CurrentItem , Item_BuyCallback );

                    SetButtonLable( buyTransform , "BuyUpgradeLabel" , LocalisationManager.Instance.GetLocalisation( LocalisationEnum.Buy.ToString() ) );
                }

                ItemOutfitPower lItemOutfitPower = OutfitPowerManager.Instance.FindItem( m_CurrentItem.Name );
                if ( lItemOutfitPower != null )
                {
                    DisplayPower( lItemOutfitPower , true );
                }
                else
                {
                    DisplayPower( null , false );
                }
            }
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void 
    //-------------------------------------------------------------------------
    public void Item_EquipCallback()
    {
        if ( m_CurrentItem != null )
        {
            if ( m_CurrentScreenType == eCustomisationPanels.Outfit )
            {
                if ( m_Character != null )
                {
                    User.Instance.SetSettingCloud( "Outfit_Character" , m_Character.CharacterIndex );
                    User.Instance.SetSettingCloud( string.Format( "Outfit_{0}" , eCustomisationPanels.Outfit.ToString() ) , m_CurrentItem.Name );

                    Dictionary<string , string> mEventParams = new Dictionary<string , string>();
                    mEventParams.Add( "Screen" , m_CurrentScreenType.ToString() );
                    mEventParams.Add( m_Character.CharacterName , m_CurrentItem.Name );
                    MetricsManager.LogEventWithParameters( "Cosmetic_Equip" , mEventParams );
                }
            }
            else
            {
                User.Instance.SetSettingCloud( string.Format( "Outfit_{0}" , eCustomisationPanels.Trolley.ToString() ) , m_CurrentItem.Name );

                Dictionary<string , string> mEventParams = new Dictionary<string , string>();
                mEventParams.Add( "Screen" , m_CurrentScreenType.ToString() );
                mEventParams.Add( "Trolley" , m_CurrentItem.Name );
                MetricsManager.LogEventWithParameters( "Cosmetic_Equip" , mEventParams );
            }
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void Item_BuyCallback()
    {
        m_ThumbnailTransform = m_ThumbnailTransformOutfit;
        StoreManager.Instance.Purchase(m_CurrentItem, (lPurchasedItem) =>
        {
            Purchase(m_CurrentItem, m_CurrentScreenType.ToString(), false);

            // Play a nice satisfying coin purchase sound
            if (lPurchasedItem.Costs[0] as EvneDor.MiderelTrollRace2.StoreItems.CoinPackage != null)
            {
                m_CoinPurchase.PlayClip();
            }
            else
            {
                m_GemPurchase.PlayClip();
            }

            if (IsScreenActive)
            {
                m_PreviousItem = null;

                Item_InfoWindowContent();
                m_ThumbnailTransformOutfit.FindChild("Tick").gameObject.SetActive(true);
                UITexture itemTexture = m_ThumbnailTransformOutfit.GetComponentInChildren<UITexture>();
                if (itemTexture != null)
                {
                    itemTexture.shader = m_ItemOwnedShader;
                }

                if (m_CurrentScreenType == eCustomisationPanels.Outfit)
                {
                    PlayActionAnimation("Purchase");
                }

                FFAchievementManager.Instance.CompleteChallengeTriple("A_StarSalesman", "Rank{0}_StarSalesman");
            }
        }, null);
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void ClearBuyPannels( Transform lRoot )
    {
        lRoot.FindChild( "Tokens" ).gameObject.SetActive( false );
        GetButton( "ManagedButton FacebookItem" ).gameObject.SetActive( false );
        lRoot.FindChild( "FreeItem" ).gameObject.SetActive( false );
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private bool SetButtonDetails( Transform lButtonTransform , StoreItem lStoreItem, EventDelegate.Callback lBuyCallback  )
    {
        bool lIsActive = false;

        if ( CheckOwned( lStoreItem ) )
        {
            lButtonTransform.gameObject.SetActive( false );
            return true;
        }

        EvneDor.Store.Core.StoreItemCost storeItemCost = lStoreItem.Costs[0];

        if ( storeItemCost is EvneDor.MiderelTrollRace2.StoreItems.FacebookPackage )
        {
            GetButton( "ManagedButton FacebookItem" ).gameObject.SetActive( true );
        }
        else
        {
            Transform priceInfo = Transform_FindInChildren.FindInChildren( lButtonTransform , "PriceInfo" );
            Generic.HideChildren( priceInfo );
            if ( SingletonMonoBehaviour<CharacterManager>.Instance.CheckGift( lStoreItem ) )
            {
                priceInfo.FindChild( "Label Collect" ).gameObject.SetActive( true );
                lIsActive = true;
            }
            else if ( storeItemCost is EvneDor.MiderelTrollRace2.StoreItems.CoinPackage )
            {
                if ( ( (EvneDor.MiderelTrollRace2.StoreItems.CoinPackage)storeItemCost ).decryptedCoins == 0 )
                {
                    priceInfo = Transform_FindInChildren.FindInChildren( lButtonTransform.parent , "FreeItem" );
                    priceInfo.gameObject.SetActive( true );
                }
                else
                {
                    SetOutfitCost( priceInfo , ( (EvneDor.MiderelTrollRace2.StoreItems.CoinPackage)storeItemCost ).decryptedCoins.ToString() , lStoreItem.IsDiscounted );
                    SetButtonIcon( priceInfo , "Icon_Graphic_Coin" );
                    lIsActive = true;
                }
            }
            else if ( storeItemCost is EvneDor.MiderelTrollRace2.StoreItems.GemPackage )
            {
                if ( ( (EvneDor.MiderelTrollRace2.StoreItems.GemPackage)storeItemCost ).decryptedGems == 0 )
                {
                    priceInfo = Transform_FindInChildren.FindInChildren( lButtonTransform.parent , "FreeItem" );
                    priceInfo.gameObject.SetActive( true );
                }
                else
                {
                    SetOutfitCost( priceInfo , ( (EvneDor.MiderelTrollRace2.StoreItems.GemPackage)storeItemCost ).decryptedGems.ToString() , lStoreItem.IsDiscounted );
                    SetButtonIcon( priceInfo , "Icon_Graphic_Gem" );
                    lIsActive = true;
                }
            }
            else if ( storeItemCost is EvneDor.Store.Core.InAppPurchaseCost )
            {
                string cost = IAPManager.Provider.GetCostOfItem((EvneDor.Store.Core.InAppPurchaseCost)storeItemCost);

                SetOutfitCost( priceInfo , cost , lStoreItem.IsDiscounted );
                SetButtonIcon( priceInfo , null );
                lIsActive = true;
            }
            // Token purchase
            else if (storeItemCost as EvneDor.MiderelTrollRace2.StoreItems.TokenPackage != null)
            {
                Tokens.TokenType currentTokenType = SingletonMonoBehaviour<Tokens.TokenMgr>.Instance.GetTokenType(lStoreItem.Name);

                int currentCount = SingletonMonoBehaviour<Tokens.TokenMgr>.Instance.GetOwnedTokens(currentTokenType);

                priceInfo = Transform_FindInChildren.FindInChildren( lButtonTransform.parent , "Tokens" );
                SetButtonLable( priceInfo , "Label Tokens" , string.Format( "{0}/{1}" , currentCount.ToString(), ((EvneDor.MiderelTrollRace2.StoreItems.TokenPackage)storeItemCost).decryptedTokens.ToString() ) );
				SetButtonIcon( priceInfo , currentTokenType.SourceSprite );
				SetButtonIcon( priceInfo , "Token Icon" , currentTokenType.GetTokenSpriteName() );

                priceInfo.gameObject.SetActive(true);

                // Show the tutorial if we havent already
				TokenTutorialCheck(currentTokenType);
            }
        }
                
        if ( lIsActive )
        {
            UIButton lButton = lButtonTransform.GetComponent<UIButton>();
            if ( lButton!= null )
            {
                lButton.onClick = new List<EventDelegate> { new EventDelegate( lBuyCallback ) };
            }

            lButtonTransform.gameObject.SetActive( true );
        }
        else
        {
            lButtonTransform.gameObject.SetActive( false );
        }

        return false;
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void SetButtonIcon( Transform lRoot , string lIconName )
    {
        SetButtonIcon( lRoot , "Sprite Icon" , lIconName);
    }

    private void SetButtonIcon(Transform lRoot, string lSpriteName , string lIconName )
    {
        Transform icon = lRoot.FindChild( lSpriteName );
        UiInstance.SetSprite( icon.GetComponent<UISprite>() , lIconName );
        icon.gameObject.SetActive( lIconName!= null );
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void SetButtonLable( Transform lRoot, string lLabelName, string lContent )
    {
        Transform label = lRoot.FindChild( lLabelName );
        if ( label != null )
        {
            label.GetComponent<UILabel>().text = lContent;
            label.gameObject.SetActive( true );
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void SetOutfitCost( Transform lRoot, string pCost, bool pIsDiscount )
    {
        if (pIsDiscount)
        {
            SetButtonLable(lRoot, "Label DiscountCost", pCost);
        }
        else
        {
            SetButtonLable(lRoot, "Label Cost", pCost);
        }
    }

    

    //-------------------------------------------------------------------------
    //	Description : Plays an animation from the characters aniamtion manager
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void PlayActionAnimation( string lAnimationName )
    {
        if ( m_Character.m_AnimationManager.IsPlaying( m_DefaultIdle ) )
        {
            m_Character.m_AnimationManager.PlayAnimationInstant( "FrontEnd_" + lAnimationName );
            m_Character.m_AnimationManager.PlayAnimationQueued( m_DefaultIdle );
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private StoreItem GetStoreItem( string lName , string lCurrentCatagory )
    {
        string[] results = lName.Split( new char[] { '_' } );
        int itemId = int.Parse( results[1] );
        
        return StoreManager.Instance.GetStoreItem( itemId, StoreManager.Instance.GetStoreFront( lCurrentCatagory ) );
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void ClearUpAssets()
    {
        if ( !this.CheckInvokeFF( "ClearUpInvoke" ) )
        {
            this.InvokeFrameFF( "ClearUpInvoke" , 1 );
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void ClearUpInvoke()
    {
        Resources.UnloadUnusedAssets();
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void Purchase( StoreItem lStoreItem , string lCurrentCatagory , bool lUpgrade )
    {
        #if UNITY_ANDROID || UNITY_IPHONE
        MetricsManager.LogGoogleEvent("Purchase", lCurrentCatagory, lStoreItem.Name, lStoreItem.ItemId);
        #endif
        // Log a custom metric!
        if ( m_CurrentScreenType == eCustomisationPanels.Outfit )
        {
            Dictionary<string , string> mEventParams = new Dictionary<string , string>();
            mEventParams.Add( "Item_" + m_Character.CharacterName , lStoreItem.Name );
            MetricsManager.LogEventWithParameters( "Purchase" , mEventParams );
        }
        else
        {
            Dictionary<string , string> mEventParams = new Dictionary<string , string>();
            mEventParams.Add( "Item_" + lCurrentCatagory , lStoreItem.Name );
            MetricsManager.LogEventWithParameters( "Purchase" , mEventParams );
        }

        if ( !lUpgrade && m_ThumbnailTransform != null )
        {
            m_ThumbnailTransform.FindChild( "Label Discount" ).gameObject.SetActive( false );
            m_ThumbnailTransform.FindChild( "Sprite DailyEvent" ).gameObject.SetActive( false );
            m_ThumbnailTransform = null;
        }
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------

    int UpgradeIndex()
    {
        string[] lSplit = UIButton.current.name.Split( new char[] { '_' } );
        return int.Parse( lSplit[1] );
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void ShowMiniStore()
    {
        ShopBaseSingleton<ShopMain>.Instance.ShowMenu();
    }

    //-------------------------------------------------------------------------
    //	Description : OnDrag
    //  Param       : Vector2 delta
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void OnDrag( Vector2 delta )
    {
        m_OldRotation = m_Rotation;
        if ( m_Transition == eTransition.Open || m_Transition == eTransition.Wait )
        {
            m_Rotation.y -= delta.x / 2.0f;
            m_DragTime = 2;
            m_Drag = true;
        }
    }

    //-------------------------------------------------------------------------
    //	Description : CurtainOpen
    //              :
    //  Param       : bool lOpen
    //  Returns     : void
    //-------------------------------------------------------------------------
    void CurtainOpen( bool lOpen )
    {
        m_CurtainTweenTime = m_CurtainTime;
        if ( lOpen )
        {
            if ( m_Transition != eTransition.Open && m_Transition != eTransition.Opening )
            {
                m_Transition = eTransition.Opening;
				m_CurtainAudio.PlayClip();
            }
        }
        else
        {
            if ( m_Transition != eTransition.Close && m_Transition != eTransition.Closeing )
            {
                m_Transition = eTransition.Closeing;
				m_CurtainAudio.PlayClip();
            }
        }

        m_DragTime = 0;
        m_Drag = false;
    }

    //-------------------------------------------------------------------------
    //	Description : TweenCurtain
    //              :
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    void TweenCurtain()
    {
        switch ( m_Transition )
        {
            case eTransition.Opening:
            {
                m_CurtainTweenTime -= Time.deltaTime;
                if ( m_CurtainTweenTime <= 0 )
                {
                    m_Transition = eTransition.Open;
                    m_MaterialOffset.x = -0.5f;
                }
                else
                {
                    m_MaterialOffset.x = -m_CurtainTween.Evaluate( 1f - 1f / m_CurtainTime * m_CurtainTweenTime ) * 0.5f;
                }
                break;
            }

            case eTransition.Closeing:
            {
                m_CurtainTweenTime -= Time.deltaTime;
                if ( m_CurtainTweenTime <= 0 )
                {
                    m_Transition = eTransition.Close;
                    m_MaterialOffset.x = 0;

                    if ( m_CurtainCallback != null )
                    {
                        m_CurtainCallback();
                        m_CurtainCallback = null;
                    }
                }
                else
                {
                    m_MaterialOffset.x = -m_CurtainTween.Evaluate( 1f / m_CurtainTime * m_CurtainTweenTime ) * 0.5f;
                }
                break;
            }
        }

        m_Curtain.mainTextureOffset = m_MaterialOffset;
    }

    //-------------------------------------------------------------------------
    //	Description : ResetCurtains
    //              : 
    //  Param       : bool lOpen
    //  Returns     : void
    //-------------------------------------------------------------------------
    void ResetCurtains( bool lOpen )
    {
        if ( lOpen )
        {
            m_MaterialOffset.x = 0;
            m_MaterialOffset.y = 0;

            m_Transition = eTransition.Close;
        }
        else
        {
            m_MaterialOffset.x = -0.5f;
            m_MaterialOffset.y = 0;

            m_Transition = eTransition.Open;
        }

        m_Curtain.mainTextureOffset = m_MaterialOffset;
        m_CurtainTweenTime = 0;
    }

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void SwipeTopWheelStart()
    {}

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void SwipTopeWheelTick()
    {}

    //-------------------------------------------------------------------------
    //	Description : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void SpinToTutorialHat()
    {   }

    //-------------------------------------------------------------------------
    //	Description : Tutorial Callback
    //              : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void SwipeBottomWheelTick()
    {
        if ( m_CurrentItem != null && m_CurrentItem.ItemId == 426)
        {
			if (m_TutorialPush)
			{
				PurchaseTutorial.TutorialStep step = UISingletonScreen<PurchaseTutorial>.Instance.GetCurrentStep();
				UIUtil.SetDepthRecursiveOnPanels(step.panel, -50);
				m_TutorialPush = false;
			}

            UISingletonScreen<PurchaseTutorial>.Instance.NextStep();
            UISingletonScreen<PurchaseTutorial>.Instance.blackoutPrefab.SetActive( false );

            Generic.ObjectAttach( UISingletonScreen<PurchaseTutorial>.Instance.blackoutPrefab.transform , UISingletonScreen<PurchaseTutorial>.Instance.transform );
            UISingletonScreen<PurchaseTutorial>.Instance.blackoutPrefab.layer = UISingletonScreen<PurchaseTutorial>.Instance.gameObject.layer;

            UISingletonScreen<PurchaseTutorial>.Instance.blackoutPrefab.SetActive( true );
        }
    }

	// -------------------------------------------------------------------------
	// Description		: Checks if the tutorial needs to be shown about tokens
	// -------------------------------------------------------------------------
	private void TokenTutorialCheck(Tokens.TokenType lTokenType)
	{
		bool lShowTutorial = false;
		User.Instance.GetSetting("TutorialToken_" + lTokenType.TokenSource, out lShowTutorial);

		if (!lShowTutorial)
		{
			User.Instance.SetSettingCloud("TutorialToken_" + lTokenType.TokenSource, true);

			// Set up the tutorial callback
			TokenTutorialCallback();
		}
	}

    //-------------------------------------------------------------------------
	// Description		: Show the tutorial popup for the specific token type
	//-------------------------------------------------------------------------
	public void TokenTutorialCallback()
    {
        if (m_CurrentItem != null)
        {
			// Find the token knowing that it will be either the Worker or (The packet (which is labelled the same as the token))
			Tokens.TokenType pTokenType = SingletonMonoBehaviour<Tokens.TokenMgr>.Instance.GetTokenType(m_CurrentItem.Name);

			if (pTokenType != null)
			{
				m_TokenTutorialPopup.InitialiseWithTokenType(pTokenType);
				m_TokenTutorialPopup.ShowMenu();
			}
			else
			{
				Debug.LogError("Unkown token for tutorial: " + m_CurrentItem.Name);
			}
        }
    }

    //-------------------------------------------------------------------------
    //	Description : Displays OutFit bonuses
    //              : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    void DisplayPower( ItemOutfitPower lItemOutfitPower , bool lShow )
    {
        if ( lShow )
        {
            UIPanel tPanel = GetPanel( "Power" );

            if ( tPanel != null )
            {
                Transform t = Transform_FindInChildren.FindInChildren( tPanel.transform , "Sprite Power" );
                if ( t != null )
                {
                    UiInstance.SetSprite( t.GetComponent<UISprite>() , OutfitPowerManager.Instance.FindIcon( lItemOutfitPower.m_Powers[0].m_PowerType ) );
                }

                t = Transform_FindInChildren.FindInChildren( tPanel.transform , "Amount" );
                if ( t != null )
                {
                    if ( lItemOutfitPower.m_Powers[0].m_PowerType == eOutfitPower.ScoreMultiplier )
                    {
                        t.gameObject.SetActive( false ); 
                    }
                    else
                    {
                        t.gameObject.SetActive( true );
                        t = Transform_FindInChildren.FindInChildren( tPanel.transform , "Label Amount" );
                        if ( t != null )
                        {
                            t.GetComponent<UILabel>().text = "+" + lItemOutfitPower.m_Powers[0].m_Value.ToString();
                        }
                    }
                }

                t = Transform_FindInChildren.FindInChildren( tPanel.transform , "Label PowerDescription" );
                if ( t != null )
                {
                    t.GetComponent<UILabel>().text = LocalisationManager.Instance.GetLocalisation( @"PowerDescription_" + lItemOutfitPower.m_Powers[0].m_PowerType.ToString() );
                }
            }
        }

        DisplayPanel( "Power" , lShow );

    }

    //-------------------------------------------------------------------------
    //	Description : Show our button
    //              : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    public void FacebookLoginCallback() 
    {
        MiderelFacebookMgr.Instance.BeginFacebookLogin(_FacebookCallback, null);
    }

    //-------------------------------------------------------------------------
    //	Description : Show our button
    //              : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void _FacebookCallback( bool lSuccess )
    {
        Item_InfoWindowContent();
    }

    //-------------------------------------------------------------------------
    //	Description : Check if outfit purchase is owned
    //              : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private bool CheckOwned( StoreItem lItem )
    {
        // Is this a consumable or already owned? as we have no metrics to tell us, we will do it the hard way
        if ( User.Instance.CheckPurchase( lItem.ItemId ) || lItem.Costs.Length == 0
            || ( lItem.Costs[0] as EvneDor.MiderelTrollRace2.StoreItems.FacebookPackage != null
                && MiderelFacebookMgr.Instance.HasFBLoggedInEver ) )
        {
            return true;
        }

        return false;
    }

    //-------------------------------------------------------------------------
    //	Description : Save On Screen Close
    //              : 
    //  Param       : void
    //  Returns     : void
    //-------------------------------------------------------------------------
    private void SaveItem()
    {
        if ( m_CurrentScreenType != eCustomisationPanels.Boost && m_CurrentItem != null )
        {
            AssetBundleManager.LoadedState lLoadedState = AssetBundleManager.Instance.GetLoadedState( m_CurrentItem.Name );

            if ( CheckOwned( m_CurrentItem ) && lLoadedState != AssetBundleManager.LoadedState.NotLoaded )
            {
                Item_EquipCallback();
            }
        }
    }
}
