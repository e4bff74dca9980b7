using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The UI root: finds its named panels, sprites and buttons, sets sprites from its atlases, keeps
/// the player values the HUD shows and runs the end-of-run pages.
/// </summary>
public class UI : SingletonMonoBehaviour<UI>
{
	public ScreenFade m_MainFade;

	public GameObject m_MainCameraGO;

	public UIAtlas[] m_Atlases;

	[SerializeField]
	private GameObject m_WaitCancelButton;

	[HideInInspector]
	public int m_BoostStarts;

	[HideInInspector]
	public int m_BoostsScore;

	/// <summary>
	/// The run's distance, as the HUD shows it.
	/// </summary>
	[HideInInspector]
	public float m_Distance;

	public bool DoubleGemIAP { get; private set; }

	public event Action OnWaitBackButtonPressed;

	public HUDEndlessPage GetHUDEndlessPage
	{
		get { return UISingletonScreen<HUDEndlessPage>.Instance; }
	}

	private Dictionary<string, Component> m_NamedComponents = new Dictionary<string, Component>();

	// End-of-run pages still to offer, in order; null while no end flow runs.
	private List<Func<bool>> m_EndFlowPages;

	/// <summary>
	/// Width and height of the UI in UI units.
	/// </summary>
	public Vector3 UIRootSize
	{
		get
		{
			UIRoot lRoot = NGUITools.FindInParents<UIRoot>(gameObject);
			float lHeight = lRoot != null ? lRoot.activeHeight : Screen.height;
			return new Vector3(lHeight * Screen.width / Screen.height, lHeight, 0f);
		}
	}

	/// <summary>
	/// Called once at start-up, before loading begins.
	/// </summary>
	public void BeginGame()
	{
		// Every state change clears the game's back button, so the top screen takes it again.
		SingletonMonoBehaviour<GameController>.Instance.OnDidBeginState -= OnGameStateBegun;
		SingletonMonoBehaviour<GameController>.Instance.OnDidBeginState += OnGameStateBegun;
		UpdateValues();
	}

	public void LoadingEndCallback()
	{
		ShowMainMenu();
	}

	public void CloudSyncingEndCallback()
	{
		ShowMainMenu();
	}

	/// <summary>
	/// Ends the run's screens and shows, one after another, the end pages that need showing; after
	/// the last one the game returns to the main menu.
	/// </summary>
	public void SetupEndGameFlow()
	{
		UIScreen.ClearStack();
		SingletonMonoBehaviour<GameController>.Instance.Result();
		m_EndFlowPages = new List<Func<bool>>
		{
			() => ShowIfNeeded(UISingletonScreen<GoalsEndScreen>.Instance),
			() => ShowIfNeeded(UISingletonScreen<HuntEndFlowPage>.Instance),
			() => ShowIfNeeded(UISingletonScreen<BossUnlockEndScreen>.Instance),
		};
		NextEndFlowPage();
	}

	private void Update()
	{
		MiderelController lRunner = SingletonMonoBehaviour<MiderelController>.Instance;
		if (lRunner != null)
		{
			m_Distance = lRunner.Distance;
		}

		// A page moves on once nothing is left on the stack, so screens a page opens on its way
		// out (the mystery box rewards) are seen first.
		if (m_EndFlowPages != null && UIScreen.TopScreen == null)
		{
			NextEndFlowPage();
		}
	}

	private void NextEndFlowPage()
	{
		while (m_EndFlowPages.Count > 0)
		{
			Func<bool> lPage = m_EndFlowPages[0];
			m_EndFlowPages.RemoveAt(0);
			if (lPage())
			{
				return;
			}
		}
		m_EndFlowPages = null;
		SingletonMonoBehaviour<GameController>.Instance.MainMenu(false);
		ShowMainMenu();
	}

	private static bool ShowIfNeeded<T>(EndFlowPage<T> pPage) where T : class
	{
		if (pPage != null && pPage.NeedToShow())
		{
			pPage.ShowMenu();
			return true;
		}
		return false;
	}

	private void ShowMainMenu()
	{
		MainMenuScreen lMainMenu = UISingletonScreen<MainMenuScreen>.Instance;
		if (lMainMenu != null && !UIScreen.IsScreenInStack(lMainMenu))
		{
			lMainMenu.ShowMenu();
		}
	}

	private void OnGameStateBegun(GameController.State pOldState, GameController.State pNewState)
	{
		UIScreen.InstallBackButton();
	}

	public UIPanel GetPanel(string pName)
	{
		return transform.FindNamed<UIPanel>(m_NamedComponents, pName);
	}

	public UISprite GetSprite(string pName)
	{
		return transform.FindNamed<UISprite>(m_NamedComponents, pName);
	}

	public UIButton GetButton(string pName)
	{
		return transform.FindNamed<UIButton>(m_NamedComponents, pName);
	}

	public void DisplayPanel(string pName, bool lVisible)
	{
		Transform lPanel = transform.FindInChildren(pName);
		if (lPanel == null)
		{
			MoonBug.LogWarning("[UI] No panel named " + pName);
			return;
		}
		lPanel.gameObject.SetActive(lVisible);
	}

	public void TutorialDisplay(string pName)
	{
		DisplayPanel(pName, true);
	}

	public void TutorialHide(string pName)
	{
		DisplayPanel(pName, false);
	}

	/// <summary>
	/// False, leaving the sprite as it was, when no atlas holds pSpriteName.
	/// </summary>
	public bool SetSprite(UISprite pSprite, string pSpriteName)
	{
		UIAtlas lAtlas = FindSpriteAtlas(pSpriteName);
		if (pSprite == null || lAtlas == null)
		{
			return false;
		}
		pSprite.atlas = lAtlas;
		pSprite.spriteName = pSpriteName;
		return true;
	}

	public UIAtlas FindSpriteAtlas(string pSpriteName)
	{
		if (string.IsNullOrEmpty(pSpriteName) || m_Atlases == null)
		{
			return null;
		}
		for (int i = 0; i < m_Atlases.Length; i++)
		{
			if (m_Atlases[i] != null && m_Atlases[i].GetSprite(pSpriteName) != null)
			{
				return m_Atlases[i];
			}
		}
		return null;
	}

	public void DestroyItemNGUI(GameObject pItem)
	{
		NGUITools.Destroy(pItem);
	}

	public void DisplayWaitPanelWithCancelButton(bool pShow)
	{
		DisplayPanel("Wait", pShow);
		if (m_WaitCancelButton != null)
		{
			m_WaitCancelButton.SetActive(pShow);
		}
	}

	// The wait panel's cancel button.
	public void WaitCancelButtonCallback()
	{
		if (OnWaitBackButtonPressed != null)
		{
			OnWaitBackButtonPressed();
		}
	}

	/// <summary>
	/// Reads the boost counts and the gem doubler from the player's settings.
	/// </summary>
	public void UpdateValues()
	{
		User lUser = SingletonMonoBehaviour<User>.Instance;
		lUser.GetSetting("Boost_BoostStart", out m_BoostStarts);
		lUser.GetSetting("Boost_BoostScore", out m_BoostsScore);
		bool lDoubleGems;
		lUser.GetSetting("DoubleGemIAP", out lDoubleGems);
		DoubleGemIAP = lDoubleGems;
	}

	public void DoDoubleGemIAP()
	{
		DoubleGemIAP = true;
		SingletonMonoBehaviour<User>.Instance.SetSettingCloud("DoubleGemIAP", true);
	}
}
