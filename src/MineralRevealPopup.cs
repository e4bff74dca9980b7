/*
 * Reveals a purchase's rewards one at a time as spinning 3D models on the cutscene camera.
 * Initialise queues the rewards and sets the package sprite, and must run before ShowMenu.
 * ShowMenu swaps the main camera for the cutscene camera and schedules the first reveal after
 * m_InitialRevealDelay. Each OnTapPressed dequeues and shows one reward, and after the last one
 * the tap button gives way to Okay. HideMenu cancels any scheduled reveal, restores the main
 * camera and destroys the current model.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EvneDor.Store.Core;

public class MineralRevealPopup : UISingletonScreen<MineralRevealPopup>
{
    #region Public Variables
    [Header("UI")]
    [SerializeField]
    private UILabel m_MineralTitle;
    [SerializeField]    
    private UILabel m_MineralQuantity;
    [SerializeField]
    private UISprite m_PackageSprite;
    [SerializeField]
    private GameObject m_TapButton;
    [SerializeField]
    private GameObject m_OkayButton;
    [SerializeField]
    private AudioPoolClip m_DefaultOpenAudio;
    [Header("Debug")]
    [SerializeField]
    private BrivaRo.Crafting.CraftableInstance[] m_TestCraftables;
    #endregion

    #region Private Variables

    /// <summary>
    /// Root of the model now on show; each reveal replaces it and HideMenu destroys it.
    /// </summary>
    private GameObject m_ActiveIngredientRoot;
    private Queue<BrivaRo.Crafting.CraftableInstance> m_QueuedCraftables;

    [Header("3D Settings")]
    [SerializeField]
    private float m_ModelScale = 2;
    [SerializeField]
    private Vector3 m_ModelInitialRotation = new Vector3(0, 180f, 0);
    [SerializeField]
    private Vector3 m_ModelRotationSpeed = Vector3.zero;
    [SerializeField]
    private Vector2 m_CutsceneCameraFocalPosition = new Vector2(0,80f);
    [SerializeField]
    private float m_InitialRevealDelay = 1;

    #endregion

    #region Properties

    protected override string m_ScreenName
    {
        get { return base.name; }
    }

    private GameObject MysteryBoxRoot
    {
        get
        {
            return SingletonMonoBehaviour<MiderelController>.Instance.m_CutsceneMysteryBox;
        }
    }

    #endregion

    #region Public Methods

    public void Initialise(StoreItem lStoreItem, BrivaRo.Crafting.CraftableInstance[] lRewards)
    {
        Initialise(lRewards, lStoreItem.GetSpriteName(), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(lStoreItem.GetStoreNameId()));
    }

    public void Initialise(BrivaRo.Crafting.CraftableInstance[] lRewards, string lPackageSpriteName, string lPackageLocalisedName)
    {
        SingletonMonoBehaviour<UI>.Instance.SetSprite(m_PackageSprite, lPackageSpriteName);
        // The rewards are copied into a new queue. At least one is needed, since the first reveal
        // dequeues without checking.
        m_QueuedCraftables = new Queue<BrivaRo.Crafting.CraftableInstance>(lRewards);
    }

    public override void ShowMenu()
    {
        base.ShowMenu();
        // The main camera stays off while the popup shows, and HideMenu turns it back on.
        UiInstance.m_MainCameraGO.SetActive(false);       
        SingletonMonoBehaviour<CutsceneManager>.Instance.StopCutscene();
        SingletonMonoBehaviour<CutsceneManager>.Instance.CutsceneCameraGameObject = true;
        SingletonMonoBehaviour<CutsceneManager>.Instance.CutsceneCamera.depth = 15;
        SingletonMonoBehaviour<CutsceneManager>.Instance.CameraCenterFlocalPosition = m_CutsceneCameraFocalPosition;

        m_OkayButton.SetActive(false);
        m_MineralQuantity.gameObject.SetActive(false);
        m_MineralTitle.gameObject.SetActive(false);
        m_PackageSprite.gameObject.SetActive(true);
        m_TapButton.SetActive(false);
        // The first reveal is automatic, one second after opening with the default delay. With
        // three rewards, the first appears on its own, two taps show the second and third, and
        // then Okay appears.
        Invoke("OnTapPressed", m_InitialRevealDelay);
    }

    public override void HideMenu()
    {        
        // Cancelled so that a reveal scheduled by ShowMenu cannot fire after the popup closes.
        CancelInvoke("OnTapPressed");
        UiInstance.m_MainCameraGO.SetActive(true);
        MysteryBoxRoot.SetActive(false);
        DestroyIngredientRoot();
        base.HideMenu();
    }

    /// <summary>
    /// Back works like a tap while the tap button shows, and closes the popup once Okay shows.
    /// During the initial delay it does nothing.
    /// </summary>
    protected override void BackButton()
    {
        if(m_TapButton.gameObject.activeSelf)
        {
            OnTapPressed();
        }

        else if(m_OkayButton.gameObject.activeSelf)
        {
            HideMenu();
        }
    }

    public void OnTapPressed()
    {
        m_TapButton.SetActive(true);
        // Turning each object off and on again re-runs its components' OnDisable and OnEnable on
        // every reveal.
        MysteryBoxRoot.SetActive(false);
        MysteryBoxRoot.SetActive(true);
        m_MineralQuantity.gameObject.SetActive(false);
        m_MineralQuantity.gameObject.SetActive(true);        
        m_MineralTitle.gameObject.SetActive(false);
        m_MineralTitle.gameObject.SetActive(true);
        m_PackageSprite.gameObject.SetActive(false);
        m_PackageSprite.gameObject.SetActive(true);

        CreateCraftable(m_QueuedCraftables.Dequeue());        
        m_DefaultOpenAudio.PlayClip(null);

        // Once the queue is drained, the tap button is swapped for Okay and the package sprite is
        // hidden.
        if(m_QueuedCraftables.Count == 0)
        {
            m_TapButton.gameObject.SetActive(false);
            m_OkayButton.gameObject.SetActive(true);
            m_PackageSprite.gameObject.SetActive(false);
        }
    }

    private void DestroyIngredientRoot()
    {
        if(m_ActiveIngredientRoot != null)
        {
            Destroy(m_ActiveIngredientRoot);
            m_ActiveIngredientRoot = null;
        }            
    }

    public void CreateCraftable(BrivaRo.Crafting.CraftableInstance lInstance)
    {
        // Only one model exists at a time.
        DestroyIngredientRoot();
        
        m_ActiveIngredientRoot = new GameObject("MineralRevealScaleParent");            
        // The root carries the scale (2 by default) and a starting rotation (180 degrees about Y
        // by default) applied on top of the mystery box's rotation. It spins at
        // m_ModelRotationSpeed, which is zero by default.
        m_ActiveIngredientRoot.transform.localScale = Vector3.one * m_ModelScale;            
        m_ActiveIngredientRoot.transform.position = MysteryBoxRoot.transform.position;
        m_ActiveIngredientRoot.transform.rotation = MysteryBoxRoot.transform.rotation * Quaternion.Euler(m_ModelInitialRotation);
        m_ActiveIngredientRoot.AddComponent<Rotate>().rotateSpeed = m_ModelRotationSpeed;

        GameObject lIngredientModel = UnityEngine.Object.Instantiate<GameObject>(MiderelCraftingManager.Instance.LoadIngredientModel(lInstance.Type));
        lIngredientModel.transform.parent = m_ActiveIngredientRoot.transform;
        Generic.ObjectAttach(lIngredientModel.transform, m_ActiveIngredientRoot.transform);
        // The whole root is moved onto the mystery box's layer.
        m_ActiveIngredientRoot.ForceLayer(MysteryBoxRoot.layer);            

        // A quantity of 5 displays as "x5".
        m_MineralQuantity.text = "x" + lInstance.Quantity;
        m_MineralTitle.text = MiderelCraftingManager.Instance.GetCraftableNameLocalised(lInstance.Type);
    }

    #endregion
}
