using System.Collections.Generic;
using UnityEngine;

namespace MessageScreens
{
	/// <summary>
	/// Polls the message screens under the UI root while the main menu is the top screen, and shows
	/// the first one that is ready, one at a time. Each message shows at most once per visit to the
	/// main menu. Messages are named by their screen name.
	/// </summary>
	public class MessageManager : SingletonMonoBehaviour<MessageManager>
	{
		public class MessageData
		{
			public string messageName;
			public object messageData;
		}

		private List<UIScreen> m_Messages;

		// Requested through CreateMessage; tried before the polled messages.
		private List<MessageData> m_Requested = new List<MessageData>();

		private List<UIScreen> m_ShownThisVisit = new List<UIScreen>();

		private IMessage m_Active;

		private bool m_TutorialComplete;

		public void SetTutorialComplete(bool pComplete)
		{
			m_TutorialComplete = pComplete;
		}

		/// <summary>
		/// Asks for the named message: it takes its test data and shows when next possible.
		/// </summary>
		public void CreateMessage(string pMessageName)
		{
			UIScreen lScreen = FindMessage(pMessageName);
			if (lScreen == null)
			{
				MoonBug.LogWarning("[MessageManager] No message screen named " + pMessageName);
				return;
			}
			object lData;
			((IMessage)lScreen).OnTestMessage(out lData);
			m_Requested.Add(new MessageData { messageName = pMessageName, messageData = lData });
		}

		private void Update()
		{
			GameController lGame = SingletonMonoBehaviour<GameController>.Instance;
			if (lGame == null || lGame.isLoading || lGame.state != GameController.State.MainMenu)
			{
				m_ShownThisVisit.Clear();
				return;
			}
			if (!m_TutorialComplete || (m_Active != null && m_Active.IsScreenActive))
			{
				return;
			}
			m_Active = null;
			MainMenuScreen lMainMenu = UISingletonScreen<MainMenuScreen>.Instance;
			if (lMainMenu == null || UIScreen.TopScreen != lMainMenu)
			{
				return;
			}

			for (int i = 0; i < m_Requested.Count; i++)
			{
				UIScreen lScreen = FindMessage(m_Requested[i].messageName);
				if (lScreen == null)
				{
					m_Requested.RemoveAt(i--);
					continue;
				}
				// Set up first: the test data may be what makes it ready.
				((IMessage)lScreen).MessageSetup(m_Requested[i]);
				if (((IMessage)lScreen).ReadyToDisplayMessage())
				{
					m_Requested.RemoveAt(i);
					Show(lScreen);
					return;
				}
			}

			if (m_Messages == null || m_Messages.Count == 0)
			{
				CollectMessages();
			}
			for (int i = 0; i < m_Messages.Count; i++)
			{
				UIScreen lScreen = m_Messages[i];
				if (lScreen != null && !m_ShownThisVisit.Contains(lScreen) && ((IMessage)lScreen).ReadyToDisplayMessage())
				{
					((IMessage)lScreen).MessageSetup(new MessageData { messageName = lScreen.ScreenName });
					Show(lScreen);
					return;
				}
			}
		}

		private void Show(UIScreen pScreen)
		{
			m_Active = (IMessage)pScreen;
			m_ShownThisVisit.Add(pScreen);
			m_Active.OnMessageManagerWillShow();
			pScreen.ShowMenu();
		}

		private UIScreen FindMessage(string pMessageName)
		{
			if (m_Messages == null || !m_Messages.Exists(lScreen => lScreen != null && lScreen.ScreenName == pMessageName))
			{
				CollectMessages();
			}
			return m_Messages.Find(lScreen => lScreen != null && lScreen.ScreenName == pMessageName);
		}

		private void CollectMessages()
		{
			m_Messages = new List<UIScreen>();
			UI lUI = SingletonMonoBehaviour<UI>.Instance;
			if (lUI == null)
			{
				return;
			}
			// Searched from the UI root's parent, as the shop singletons are.
			Transform lRoot = lUI.transform.parent != null ? lUI.transform.parent : lUI.transform;
			UIScreen[] lScreens = lRoot.GetComponentsInChildren<UIScreen>(true);
			for (int i = 0; i < lScreens.Length; i++)
			{
				if (lScreens[i] is IMessage)
				{
					m_Messages.Add(lScreens[i]);
				}
			}
		}
	}
}
