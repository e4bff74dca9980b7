using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every screen. Shown screens form a stack; the last one shown is the top screen, and the
/// back button goes to it. A screen is active from ShowMenu to HideMenu, whether or not another
/// screen covers it.
/// </summary>
public class UIScreen : MonoBehaviour
{
	private static List<UIScreen> s_Stack = new List<UIScreen>();

	/// <summary>
	/// Marks a screen opened over the current one rather than in its place; the screens below stay
	/// active either way.
	/// </summary>
	public bool m_Popup;

	private bool m_IsScreenActive;

	private Dictionary<string, Component> m_NamedComponents = new Dictionary<string, Component>();

	protected virtual string m_ScreenName { get { return name; } }

	public string ScreenName { get { return m_ScreenName; } }

	public bool IsScreenActive { get { return m_IsScreenActive; } }

	protected UI UiInstance { get { return SingletonMonoBehaviour<UI>.Instance; } }

	/// <summary>
	/// The shown screens, bottom first.
	/// </summary>
	public static UIScreen[] Stack
	{
		get
		{
			PruneStack();
			return s_Stack.ToArray();
		}
	}

	public static UIScreen TopScreen
	{
		get
		{
			PruneStack();
			return s_Stack.Count > 0 ? s_Stack[s_Stack.Count - 1] : null;
		}
	}

	public static bool IsScreenInStack(UIScreen pScreen)
	{
		PruneStack();
		return pScreen != null && s_Stack.Contains(pScreen);
	}

	/// <summary>
	/// Hides every screen in the stack, the top one first.
	/// </summary>
	public static void ClearStack()
	{
		PruneStack();
		List<UIScreen> lScreens = new List<UIScreen>(s_Stack);
		for (int i = lScreens.Count - 1; i >= 0; i--)
		{
			if (s_Stack.Contains(lScreens[i]))
			{
				lScreens[i].HideMenu();
				s_Stack.Remove(lScreens[i]);
			}
		}
	}

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
	}

	/// <summary>
	/// Puts the screen on top of the stack (moving it there if it is already in it) and activates
	/// it; ShowMenu_InvokeNextFrame follows one frame later.
	/// </summary>
	public virtual void ShowMenu()
	{
		UIScreen lPreviousTop = TopScreen;
		s_Stack.Remove(this);
		s_Stack.Add(this);
		m_IsScreenActive = true;
		gameObject.SetActive(true);

		if (lPreviousTop != null && lPreviousTop != this)
		{
			lPreviousTop.ViewChange(false);
		}

		this.CancelInvokeFF("ShowMenu_InvokeNextFrame");
		this.InvokeFrameFF("ShowMenu_InvokeNextFrame", 1);
		InstallBackButton();
	}

	/// <summary>
	/// Runs one frame after ShowMenu, once the screen's objects have started.
	/// </summary>
	public virtual void ShowMenu_InvokeNextFrame()
	{
	}

	public virtual void HideMenu()
	{
		bool lWasTop = TopScreen == this;
		s_Stack.Remove(this);
		m_IsScreenActive = false;
		this.CancelInvokeFF("ShowMenu_InvokeNextFrame");
		gameObject.SetActive(false);

		if (lWasTop)
		{
			UIScreen lTop = TopScreen;
			if (lTop != null)
			{
				lTop.ViewChange(true);
			}
		}
		InstallBackButton();
	}

	public void CloseMenu()
	{
		HideMenu();
	}

	/// <summary>
	/// lStatus is false when another screen is shown over this one and true when it is the top
	/// screen again.
	/// </summary>
	public virtual void ViewChange(bool lStatus)
	{
	}

	protected virtual void BackButton()
	{
		HideMenu();
	}

	public UILabel GetLabel(string pName)
	{
		return transform.FindNamed<UILabel>(m_NamedComponents, pName);
	}

	public UIButton GetButton(string pName)
	{
		return transform.FindNamed<UIButton>(m_NamedComponents, pName);
	}

	public UIPanel GetPanel(string pName)
	{
		return transform.FindNamed<UIPanel>(m_NamedComponents, pName);
	}

	public void DisplayPanel(string pName, bool lVisible)
	{
		Transform lPanel = transform.FindInChildren(pName);
		if (lPanel == null)
		{
			MoonBug.LogWarning(string.Format("[UI] {0} has no panel {1}", ScreenName, pName));
			return;
		}
		lPanel.gameObject.SetActive(lVisible);
	}

	/// <summary>
	/// Points the game's back button at the top screen; while the game exits it has none.
	/// </summary>
	internal static void InstallBackButton()
	{
		GameController lController = SingletonMonoBehaviour<GameController>.Instance;
		if (lController != null && lController.state != GameController.State.ExitGame)
		{
			lController.BackButtonFN = TopScreenBackButton;
		}
	}

	private static void TopScreenBackButton()
	{
		UIScreen lTop = TopScreen;
		if (lTop != null)
		{
			lTop.BackButton();
		}
	}

	// Screens destroyed with their scene leave the stack.
	private static void PruneStack()
	{
		s_Stack.RemoveAll(lScreen => lScreen == null);
	}
}
