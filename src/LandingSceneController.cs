/*
 * Entry scene logic: on start it either pre-allocates managed memory at once and loads the race
 * track scene, or, with the debug flag set, opens the pre-allocation window and waits for it to
 * close before saving the chosen size and loading. Awake caches the required PreAllocateComponent
 * so Start can use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

#pragma warning disable 219
#pragma warning disable 618


[RequireComponent(typeof(PreAllocateComponent))]
public class LandingSceneController : MonoBehaviour {

    [Header("-= Low-end Device Warning =-")]
    [SerializeField] int m_MaxPopupDisplayCount;
    [Tooltip("System ram won't be as big as the ram size on the spec sheet, because some is taken up with graphics memory")]
    [SerializeField] int m_MinimumRamRequired;
    [Header("~ Android Expansion OBB Setup~ ")]
    [Tooltip("List assets here that should be in the APK instead of the OBB. This can ensure the OBB is as small as possible. \nNOTE: No streaming assets allowed, they will stop it from building, this includes streaming audio.")]
    public UnityEngine.Object[] APKResources;
#pragma warning disable 414 // assigned but its value is never used
    public bool showDebugPreallocateMenu = false;
#pragma warning restore 414
    private PreAllocateComponent m_PreAllocate;
    public const string kPrefKey_PreAllocate = "PreAllocated.Megabytes";
    
    /// <summary>
    /// Build index handed to SceneManager.LoadScene; 1 means the second scene in the build list.
    /// </summary>
    public int raceTrackSceneIndex = 1;
    
    private void Awake()
    {
        m_PreAllocate = GetComponent<PreAllocateComponent>();
    }

	// Use this for initialization
	private void Start () { 
        if (showDebugPreallocateMenu)
        {
            // The scene load is deferred to the window's close callback, which runs only after
            // Close & Allocate succeeds.
            m_PreAllocate.ShowDebugWindow(() =>
            {
                Debug.Log("Pre-allocated megabytes: " + m_PreAllocate.m_PreallocMegabytes);
                PlayerPrefs.SetInt(kPrefKey_PreAllocate, m_PreAllocate.m_PreallocMegabytes);
                LoadNextLevel();
            });
          
        }else
        {
            m_PreAllocate.Preallocate(true);

            LoadNextLevel();
        }
    }

    void LoadNextLevel()
    {
        SceneManager.LoadScene(raceTrackSceneIndex);
    }
}
