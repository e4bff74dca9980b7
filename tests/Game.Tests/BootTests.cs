/*
 * Drives the game's boot frame by frame through m_Commands, then checks the game state, the text
 * logged to m_Out and private fields read with Field. The first test steps until the main menu is
 * reached or 600 frames pass, sampling the loading screen's progress on each frame spent in
 * Loading. The second turns on the landing scene's debug preallocation menu, clicks its button,
 * and checks what PlayerPrefs kept and which scene became active.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Scene 0 preallocates and loads scene 1, which loads the game into the main menu.
/// </summary>
public class BootTests : StartTest
{
    [Fact]
    public void BootReachesMainMenuThroughLoading()
    {
        m_Commands.Boot();
        float lLastProgress = -1f;
        bool lSawLoading = false;
        // Stops at the main menu or after 600 frames. If the menu never came, the asserts after
        // the loop fail.
        for (int i = 0; i < 600 && (GameController.Instance == null || GameController.Instance.state != GameController.State.MainMenu); i++)
        {
            m_Commands.Step(1);
            if (GameController.Instance != null && GameController.Instance.state == GameController.State.Loading)
            {
                lSawLoading = true;
                float lProgress = Field<float>(UISingletonScreen<LoadingScreen>.Instance, "m_CurrentLoadProgress");
                Assert.True(lProgress >= lLastProgress, "loading progress went back");
                lLastProgress = lProgress;
            }
        }
        Assert.Contains("Pre-allocating 0", m_Out.ToString());
        Assert.True(lSawLoading);
        Assert.Equal(GameController.State.MainMenu, GameController.Instance.state);
        // Only Loading frames are sampled, so the bar must reach exactly 1 before the state leaves
        // Loading.
        Assert.Equal(1f, lLastProgress);
        Assert.Same(UISingletonScreen<MainMenuScreen>.Instance, UIScreen.TopScreen);
        Assert.NotNull(GameController.Instance.endlessTrackController);
        Assert.NotNull(SingletonMonoBehaviour<Scylla>.Instance.TrackController);
        Assert.NotNull(SingletonMonoBehaviour<TrolleyManager>.Instance.TrolleyHandler);
        Assert.Contains("screens: MainMenuScreen", Screen());
        // The loading screen showed a hint's text and its bar's fill followed the load
        LoadingScreen lLoading = UISingletonScreen<LoadingScreen>.Instance;
        string lHint = Field<UILabel>(lLoading, "m_HintLabel").text;
        Assert.True(!string.IsNullOrEmpty(lHint) && !lHint.StartsWith("Hint_") && Field<UISprite>(Field<ClippedProgressBar>(lLoading, "progressBar"), "m_Fill").fillAmount > 0f, lHint);
    }

    [Fact]
    public void DebugPreallocateMenuStoresTheChosenMegabytes()
    {
        m_Commands.Boot();
        LandingSceneController lLanding = Object.FindObjectOfType<LandingSceneController>();
        lLanding.showDebugPreallocateMenu = true;
        lLanding.GetComponent<PreAllocateComponent>().m_PreallocMegabytes = 3;
        m_Commands.Step(1);
        // Scene 1 is not loaded while the debug menu is open; the switch to it comes only after
        // the click.
        Assert.Equal(0, SceneManager_ActiveIndex());
        GUILayout.SimulateClick("Close & Allocate");
        m_Commands.Step(2);
        Assert.Equal(3, PlayerPrefs.GetInt(LandingSceneController.kPrefKey_PreAllocate));
        Assert.Equal(1, SceneManager_ActiveIndex());
    }

    static int SceneManager_ActiveIndex()
    {
        return UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;
    }
}
